namespace ELLARIO.Services.Tool
{
    /// <summary>
    /// 计算机硬件
    /// </summary>
    public class ComputerHelp
    {
    }
}

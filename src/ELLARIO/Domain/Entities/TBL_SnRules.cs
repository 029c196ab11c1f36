namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// SN规则
    /// </summary>
    public class TBL_SnRules
    {
        public int ID { get; set; }
    }
}

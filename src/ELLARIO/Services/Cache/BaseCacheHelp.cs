namespace ELLARIO.Services.Cache
{
    /// <summary>
    /// 默认缓存（Redis）
    /// </summary>
    public class BaseCacheHelp : BaseCacheHelpRedis
    {
    }
}

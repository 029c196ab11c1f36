/*
 * Declared in namespace System, so ToInt applies to any object wherever System is imported; for
 * example "42" gives 42, while "4.5" or null gives 0.
 */
namespace System
{
    static public class ObjectExtensions
    {
        /// <summary>
        /// 转为整数，不是整数时为 0
        /// </summary>
        public static int ToInt(this object value)
        {
            int result;
            return value != null && int.TryParse(value.ToString(), out result) ? result : 0;
        }
    }
}

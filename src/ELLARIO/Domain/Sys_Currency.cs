/*
 * Three strings describing a currency: its name, code and symbol.
 */
namespace ELLARIO.Domain
{
    /// <summary>
    /// 币种
    /// </summary>
    public class Sys_Currency
    {
        public string CurrencyName { get; set; }
        public string Currency { get; set; }
        public string CurrencySymbol { get; set; }
    }
}

/*
 * Holds only an integer ID and has no behaviour.
 */
namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 产线
    /// </summary>
    public class TBL_ProductionLine
    {
        public int ID { get; set; }
    }
}

/*
 * Plain row holder with its own ID, an OrderID and an InternalNo string.
 */
namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 内部订单
    /// </summary>
    public class TBL_OrderInternal
    {
        public int ID { get; set; }
        public int OrderID { get; set; }
        public string InternalNo { get; set; }
    }
}

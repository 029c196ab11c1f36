/*
 * Order row with its own identifiers, product and company ids, a quantity, an int status and two
 * timestamps.
 */
using System;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 订单
    /// </summary>
    public class TBL_Orders
    {
        public int OrderID { get; set; }
        public string OrderNo { get; set; }
        public int ProductID { get; set; }
        public int CompanyID { get; set; }
        public int OrderCount { get; set; }
        public int OrderStatus { get; set; }
        /// <summary>
        /// Both times are non-nullable, so a value that was never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
        public DateTime DeliveryTime { get; set; }
    }
}

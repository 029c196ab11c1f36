/*
 * Production plan row tying an order, an internal order and a station to a date and to target
 * yields.
 */
using System;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 生产计划
    /// </summary>
    public class TBL_ProductionPlan
    {
        public int ID { get; set; }
        public int OrderID { get; set; }
        public int OrderInternalID { get; set; }
        public int StationID { get; set; }
        public DateTime ProductionTime { get; set; }
        /// <summary>
        /// ObjectiveYield and ObjectiveYieldTotal are stored separately; nothing here derives one
        /// from the other.
        /// </summary>
        public int ObjectiveYield { get; set; }
        public int ObjectiveYieldTotal { get; set; }
    }
}

/*
 * View of an internal order's plan that combines order, project, customer and station data.
 */
using System;
using System.Collections.Generic;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 内部订单计划
    /// </summary>
    public class VM_TBL_PPlanInternalDetails
    {
        public int ID { get; set; }
        public string OrderNo { get; set; }
        public string InternalNo { get; set; }
        public int ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string CustomerAbbr { get; set; }
        public DateTime DeliveryTime { get; set; }
        /// <summary>
        /// DeliveryTimeStr is kept next to DeliveryTime as text; nothing in this class keeps the
        /// two in step.
        /// </summary>
        public string DeliveryTimeStr { get; set; }
        public string StationText { get; set; }
        /// <summary>
        /// PPlanList holds typed plan lines, while rows holds loosely typed name-to-value rows;
        /// both start out null.
        /// </summary>
        public List<VM_TBL_PPlan> PPlanList { get; set; }
        public List<Dictionary<string, object>> rows { get; set; }
    }
}

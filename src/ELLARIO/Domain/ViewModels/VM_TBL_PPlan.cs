/*
 * Plan line with a StationID, a ProductionTime and two targets, ObjectiveYield and
 * ObjectiveYieldTotal.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 计划行
    /// </summary>
    public class VM_TBL_PPlan
    {
        public int StationID { get; set; }
        public DateTime ProductionTime { get; set; }
        public int ObjectiveYield { get; set; }
        public int ObjectiveYieldTotal { get; set; }
    }
}

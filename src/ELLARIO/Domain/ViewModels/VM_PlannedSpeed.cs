/*
 * A StartTime paired with an integer Total, one per day.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 每日通过数
    /// </summary>
    public class VM_PlannedSpeed
    {
        public DateTime StartTime { get; set; }
        public int Total { get; set; }
    }
}

/*
 * Test record reduced to its time, its pass flag and its DUT_SN.
 */
using System;

namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 今日产出的测试记录
    /// </summary>
    public class VM_TBL_CapacityEveryDay
    {
        public DateTime StartTime { get; set; }
        public bool TestResult { get; set; }
        public string DUT_SN { get; set; }
    }
}

/*
 * A QA test record: who ran it, when, on which DUT_SN, pass or fail, and two free-text QA fields.
 */
using System;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// QA站测试记录
    /// </summary>
    public class TBL_QA_TestLog
    {
        public int UserID { get; set; }
        public DateTime StartTime { get; set; }
        public string DUT_SN { get; set; }
        public bool TestResult { get; set; }
        public string QA_FlowLog { get; set; }
        public string QA_CheckResult { get; set; }
    }
}

/*
 * QA conclusion holding ProductNumbers, a pass flag, CheckProc text, and the project and QA
 * station ids.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA检查结论
    /// </summary>
    public class QAResultVM
    {
        public string ProductNumbers { get; set; }
        public bool TestResult { get; set; }
        public string CheckProc { get; set; }
        public int ProjectID { get; set; }
        public int QAStationID { get; set; }
    }
}

/*
 * QA submission request: project and station ids, a NumberSubmit string, a pass flag, check text
 * and free remarks.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA提交请求
    /// </summary>
    public class RequestQASubmit
    {
        public int QA_ProjectID { get; set; }
        public int QA_QAStationID { get; set; }
        public string NumberSubmit { get; set; }
        public bool QA_TestResultSubmit { get; set; }
        public string QA_CheckProcSubmit { get; set; }
        public string QARemarks { get; set; }
    }
}

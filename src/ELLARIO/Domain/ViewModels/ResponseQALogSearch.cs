/*
 * QA log row; StartTime is text, so it is formatted before it is set.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA记录行
    /// </summary>
    public class ResponseQALogSearch
    {
        public string StartTime { get; set; }
        public string QA_CheckResult { get; set; }
        public string DUT_SN { get; set; }
    }
}

/*
 * QA submission counts: an overall Total and a TotalToday.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA提交结果
    /// </summary>
    public class ResponseQASubmit
    {
        public int Total { get; set; }
        public int TotalToday { get; set; }
    }
}

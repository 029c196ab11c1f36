/*
 * QA check request made of a ProjectID and a Number string.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA检查请求
    /// </summary>
    public class RequestQAAjaxSearch
    {
        public int ProjectID { get; set; }
        public string Number { get; set; }
    }
}

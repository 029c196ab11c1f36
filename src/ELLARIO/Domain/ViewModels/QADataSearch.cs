/*
 * Station row from a QA check, with StartTime carried as text.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// QA检查的站位记录
    /// </summary>
    public class QADataSearch
    {
        public int StationID { get; set; }
        public string StartTime { get; set; }
        public bool TestResult { get; set; }
        public string StationName { get; set; }
    }
}

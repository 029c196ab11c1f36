/*
 * One test-record row for display; because StartTime is a string, it is set already formatted.
 */
namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 测试记录行
    /// </summary>
    public class DataQuerySearch
    {
        public int ID { get; set; }
        public string StartTime { get; set; }
        public bool TestResult { get; set; }
        public string StationName { get; set; }
        public int StationID { get; set; }
        public int ProjectID { get; set; }
        public string DUT_SN { get; set; }
    }
}

/*
 * Drives the Capacity manager's test-log, QA and daily-output queries after Make() runs. It checks
 * both the shaped results and the Chinese messages returned for bad input. Every query also
 * receives the project and station lists from CacheHelp, so those cached lists must match the
 * database the rows live in. Search, ByDate, Check and QALog each build one request object and
 * pass the cached lists, which keeps each assertion on one line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Manager;
using Xunit;
using static ELLARIO.Tests.ReportData;

namespace ELLARIO.Tests
{
    public class CapacityTests
    {
        private static ReturnResult<object> Search(int project, string where, string word)
        {
            return Capacity.GetTestLogList(new RequestTestLogSearch { ProjectID = project, KeyWhere = where, KeyWord = word }, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBStationList());
        }

        private static ReturnResult<object> ByDate(int project, System.DateTime? start, System.DateTime? end)
        {
            // Paging is fixed at page 1 with two rows. A range matching three logs therefore
            // reports TotalCount 3 but returns only two rows in DataList.
            return Capacity.GetTestLogDateList(new RequestTestLogDateSearch { ProjectID = project, StartDate = start, EndDate = end, page = 1, pagesize = 2 }, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBStationList());
        }

        [Fact]
        public void FindsTestLogsByNumberLogIDAndDate()
        {
            Make();
            // Across project 10's station tables, the largest test-log ID is expected to be 3.
            Assert.Equal(3, Capacity.GerOnProjectMaxID(10, CacheHelp.GetUserDBStationList(), HttpContext.Current));

            // A product-number search returns the whole linked number set, "SN1,PCB1". It then
            // lists station rows for either number, so T1 appears twice, once for each of its PCB1
            // logs.
            var byNumber = (ResponseDataquerySearch)Search(10, "number", "PCB1").Data;
            Assert.Equal("SN1,PCB1", byNumber.ProductNumbers);
            Assert.Equal(new[] { "AS:SN1", "T1:PCB1", "T1:PCB1", "T2:SN1" }, byNumber.DataQuerySearchList.Select(r => r.StationName + ":" + r.DUT_SN));
            var byID = (ResponseDataquerySearch)Search(10, "testLogID", "2").Data;
            Assert.Equal("SN2,PCB2", byID.ProductNumbers);
            // Searching by log ID 2 resolves to that log's numbers and then lists rows by those
            // numbers. That is why rows with ID 3 appear next to ID 2.
            Assert.Equal(new[] { 2, 3, 3, 2 }, byID.DataQuerySearchList.Select(r => r.ID));
            // An unknown project (12), an unaccepted KeyWhere ("sn"), an empty keyword and an
            // unknown ID (99) each return only a message.
            Assert.Equal("无效或不存在的机型", Search(12, "number", "PCB1").Message);
            Assert.Equal("无效查询类型", Search(10, "sn", "PCB1").Message);
            Assert.Equal("请输入查询关键词", Search(10, "number", "").Message);
            Assert.Equal("该序号暂无数据", Search(10, "testLogID", "99").Message);

            // Detail fields come back as strings, so TestResult is "True" and OrderID is "100".
            var details = (List<Dictionary<string, object>>)Capacity.GetTestLogDetails(10, 2, 2).Data;
            Assert.Equal(("PCB1", "True", "100"), (details.Single()["DUT_SN"], details.Single()["TestResult"], details.Single()["OrderID"]));

            // Day1 through Today matches three logs. The two-row page holds IDs 3 and 2, in that
            // order.
            var range = (ResponseEveryDate)ByDate(10, Day1, Today).Data;
            Assert.Equal(3, range.TotalCount);
            Assert.Equal(new[] { 3, 2 }, range.DataList.Select(r => r.ID));
            // A range open on either side is still accepted; only a search with both dates missing
            // is refused.
            Assert.Equal(1, ((ResponseEveryDate)ByDate(10, Day1, null).Data).TotalCount);
            Assert.Equal(2, ((ResponseEveryDate)ByDate(10, null, Today).Data).TotalCount);
            Assert.Equal("请选择日期", ByDate(10, null, null).Message);
            Assert.Equal("无效或不存在的机型", ByDate(12, Day1, null).Message);
        }

        private static ReturnResult<object> Check(int project, string number)
        {
            return Capacity.QualityAssuranceAjax(new RequestQAAjaxSearch { ProjectID = project, Number = number }, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBStationList());
        }

        private static ReturnResult<object> QALog(System.DateTime? start, System.DateTime? end)
        {
            return Capacity.QALogSearch(new RequestQALogSearch { ProjectID = 10, StartDate = start, EndDate = end }, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBStationList());
        }

        [Fact]
        public void ChecksSubmitsAndSearchesQA()
        {
            Make();
            // Spaces around the barcode do not stop the lookup. A passing unit reports QA station
            // 4 and a check procedure of three <br>-separated parts.
            var pass = ((ResponseQAAjaxSearch)Check(10, " PCB1 ").Data).qaResultVM;
            Assert.Equal(("SN1,PCB1", true, 4, 3), (pass.ProductNumbers, pass.TestResult, pass.QAStationID, pass.CheckProc.Split(new[] { "<br>" }, System.StringSplitOptions.None).Length));
            // PCB2 fails the check, and the station list shows why: T2 holds a False result.
            var fail = (ResponseQAAjaxSearch)Check(10, "PCB2").Data;
            Assert.False(fail.qaResultVM.TestResult);
            Assert.Equal(new[] { "AS:True", "T1:True", "T2:False" }, fail.QADataSearchList.Select(r => r.StationName + ":" + r.TestResult));
            // An unknown barcode is not an error; it comes back as a failed check.
            Assert.False(((ResponseQAAjaxSearch)Check(10, "SN9").Data).qaResultVM.TestResult);
            Assert.Equal("无效或不存在的机型", Check(12, "PCB1").Message);
            // Project 11 exists but has no QA station, and that case has its own message.
            Assert.Equal("该机型暂无QA站", Check(11, "PCB1").Message);
            Assert.Equal("请输入条码号", Check(10, "").Message);

            // Both submits, made for user 7, go into TBL_10_4_TestLog. Total is 1 after the first
            // submit and 2 after the second, and TotalToday is 1 after the first.
            var ok = Capacity.QualityAssuranceSubmit(new RequestQASubmit { QA_ProjectID = 10, QA_QAStationID = 4, NumberSubmit = "SN1,PCB1", QA_TestResultSubmit = true, QA_CheckProcSubmit = pass.CheckProc, QARemarks = "fine" }, 7);
            Assert.Equal((200, 1, 1), (ok.Status, ((ResponseQASubmit)ok.Data).Total, ((ResponseQASubmit)ok.Data).TotalToday));
            var ng = Capacity.QualityAssuranceSubmit(new RequestQASubmit { QA_ProjectID = 10, QA_QAStationID = 4, NumberSubmit = "SN2,PCB2", QA_TestResultSubmit = false }, 7);
            Assert.Equal(2, ((ResponseQASubmit)ng.Data).Total);
            // QA_CheckResult stores "OK:" plus the remark for a pass, and a bare "NG" for a
            // failure sent without remarks.
            Assert.Equal(new[] { "OK:fine", "NG" }, Support.DbRows(Support.Customer, "SELECT QA_CheckResult FROM TBL_10_4_TestLog WHERE UserID=7 ORDER BY ID"));

            // Today to Today finds both submissions. One-sided and fully open ranges also find
            // both, a past range finds none, and an end date before the start returns a message.
            Assert.Equal(new[] { "SN1,PCB1:OK:fine", "SN2,PCB2:NG" }, ((List<ResponseQALogSearch>)QALog(Today, Today).Data).Select(r => r.DUT_SN + ":" + r.QA_CheckResult));
            Assert.Equal(2, ((List<ResponseQALogSearch>)QALog(Today, null).Data).Count);
            Assert.Equal(2, ((List<ResponseQALogSearch>)QALog(null, Today).Data).Count);
            Assert.Empty((List<ResponseQALogSearch>)QALog(Day1, Day2).Data);
            Assert.Equal(2, ((List<ResponseQALogSearch>)QALog(null, null).Data).Count);
            Assert.Equal("结束时间必须早于开始时间", QALog(Today, Day1).Message);
        }

        [Fact]
        public void AMissingTestLogTableFailsTheQACheck()
        {
            Make();
            // With one station table dropped, the QA check fails with a message naming that table
            // instead of skipping the station.
            Support.Scalar(Support.Customer, "DROP TABLE TBL_10_3_TestLog");
            var check = Check(10, "PCB1");
            Assert.NotEqual(200, check.Status);
            Assert.Contains("TBL_10_3_TestLog", check.Message);
        }

        [Fact]
        public void CountsEachDaysOutputPerStation()
        {
            Make();
            // The daily output for project 10, order 100, is a pivot: one row per station and
            // measure, one column per day. A cell is blank on a day when that station has no logs.
            var result = Capacity.EveryDaySearch(10, 100, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBStationList(), CacheHelp.GetUserDBOrderList(), Users.GerOnUserCofin());
            var table = (ResponseEveryDaySearch)result.Data;
            Assert.Equal(("P10", "O-100", 50, Day(Day1, "yyyy/MM/dd")), (table.ProjectName, table.OrderNo, table.OrderCount, table.CreateTime));
            var rows = table.Rows.Select(r => string.Join(",", r.Values)).ToList();
            string d1 = Day(Day1, "yyyy/MM/dd"), d2 = Day(Day2, "yyyy/MM/dd"), d3 = Day(Today, "yyyy/MM/dd");
            // The first row's keys fix the column order: station, measure, then Day1, Day2 and
            // Today.
            Assert.Equal(new[] { "测试站", "数据", d1, d2, d3 }, table.Rows[0].Keys);
            // Total can exceed the other measures. For AS on the last day, total is 2 while valid
            // and PASS are each 1.
            Assert.Equal(new[]
            {
                "AS,总数,1,,2", "AS,有效,1,,1", "AS,PASS,1,,1", "AS,FALL,0,,0",
                "T1,总数,2,1,", "T1,有效,1,1,", "T1,PASS,1,1,", "T1,FALL,0,0,",
                "T2,总数,1,,1", "T2,有效,1,,1", "T2,PASS,1,,0", "T2,FALL,0,,1",
            }, rows);
            // An empty order list makes order 101 unknown, and the call returns only a message.
            Assert.Equal("无效或不存在的订单", Capacity.EveryDaySearch(10, 101, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBStationList(), new List<ELLARIO.Domain.Entities.TBL_Orders>(), Users.GerOnUserCofin()).Message);
        }
    }
}

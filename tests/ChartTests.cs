/*
 * Checks EllarioChart's order statistics, its per-station planned-speed report and its
 * plan-versus-test details against rows from Make, plus the job that writes each database's order
 * list to Redis. Rows asserts a 200 status before casting Data. A failed call therefore shows up
 * as a status mismatch instead of a cast error. Day columns are keyed by strings from Day, so
 * assertions look up keys built the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Manager;
using ELLARIO.Services.Tool;
using Xunit;
using static ELLARIO.Tests.ReportData;

namespace ELLARIO.Tests
{
    public class ChartTests
    {
        private static List<Dictionary<string, object>> Rows(ReturnResult<object> result)
        {
            Assert.Equal(200, result.Status);
            return (List<Dictionary<string, object>>)result.Data;
        }

        private static ReturnResult<object> Stats(RequestOrderStats request)
        {
            return EllarioChart.GetOrderStats(request, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList());
        }

        [Fact]
        public void OrderStatsCountTheLastTestStation()
        {
            Make();
            // With IsOrder, the single order row shows 1 finished unit. Day cells hold an empty
            // string on days with nothing counted.
            var order = Rows(Stats(new RequestOrderStats { IsOrder = true })).Single();
            Assert.Equal(("100", "O-100", "P10", "ACME", "50", "1"), (order["ID"], order["单号"], order["机型"], order["客户"], order["数量"], order["已完成"]));
            Assert.Equal(("", "1", ""), (order[Day(Day1)], order[Day(Day2)], order[Day(Today)]));

            // Limiting the range to Day2 leaves only that day's column after the six fixed
            // columns.
            var byProject = Rows(Stats(new RequestOrderStats { ProjectID = 10, StartDate = Day2, EndDate = Day2 })).Single();
            Assert.Equal(new[] { "ID", "单号", "机型", "客户", "数量", "已完成", Day(Day2) }, byProject.Keys);
            Assert.Equal(("1", "1"), (byProject[Day(Day2)], byProject["已完成"]));
            // With only a start of Day1, the call returns null Data rather than an empty list.
            Assert.Null(Stats(new RequestOrderStats { ProjectID = 10, StartDate = Day1 }).Data);
            Assert.Equal("无效或不存在的机型", Stats(new RequestOrderStats { ProjectID = 12, StartDate = Day1 }).Message);
            // A request with a project but no start date returns only a message.
            Assert.Equal("请输入起始时间", Stats(new RequestOrderStats { ProjectID = 10 }).Message);
        }

        [Fact]
        public void PlannedSpeedAndStatsDetailsPerStation()
        {
            Make();
            // Each station gets a daily row and a running-total row, one column per day. A
            // running-total cell stays blank on days without output, as for AS: 1, blank, 2.
            var speed = Rows(EllarioChart.GetOrdersPlannedSpeedDetails(new RequestOrdersPlanned { id = 100, IsOrder = true }, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList(), Users.GerOnUserCofin()));
            Assert.Equal(new[] { "AS,当日,1,,1", "AS,累计,1,,2", "T1,当日,1,1,", "T1,累计,1,2,", "T2,当日,,1,", "T2,累计,,1," },
                speed.Select(r => string.Join(",", r.Values)));

            var details = EllarioChart.GetOrdersStatsDetails(new RequestOrdersRealTime { Order = 100 }, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList(), Users.GerOnUserCofin());
            string d1 = Day(Day1, "yyyy/MM/dd"), d2 = Day(Day2, "yyyy/MM/dd");
            // Plan rows accumulate across days. In the two filled columns the plan of 5 becomes 10
            // and the plan of 3 becomes 7, and test rows accumulate the same way.
            Assert.Equal(new[]
            {
                "plan," + d1 + ",计划,5,3,", "plantotal," + d1 + ",累计计划,5,3,", "test," + d1 + ",当日,1,1,", "testtotal," + d1 + ",累计当日,1,1,",
                "plan," + d2 + ",计划,5,4,", "plantotal," + d2 + ",累计计划,10,7,", "test," + d2 + ",当日,,1,1", "testtotal," + d2 + ",累计当日,,2,1",
            }, Rows(details).Select(r => string.Join(",", r.Values)));
            // Order 9 is not in the order list. The call returns its message even though the
            // project, customer and station lists are null.
            Assert.Equal("无订单或无效订单", EllarioChart.GetOrdersStatsDetails(new RequestOrdersRealTime { Order = 9 }, null, CacheHelp.GetUserDBOrderList(), null, null, Users.GerOnUserCofin()).Message);
        }

        [Fact]
        public void ChartsCountOnlyTheDaysOfTheirColumns()
        {
            Make();
            // Adds one log today for order 100 and one older log for order 99, to show that
            // reports count only their own days and their own order.
            Support.Scalar(Support.Customer, "INSERT INTO TBL_10_3_TestLog (StartTime, TestResult, DUT_SN, OrderID, DateTime_2nd) VALUES (@0, 1, 'SN3', 100, @0), (@1, 1, 'OLD', 99, @1)",
                Today.AddHours(11), Day1.AddDays(-3));
            var order = Rows(Stats(new RequestOrderStats { IsOrder = true, EndDate = Day2 })).Single();
            // With EndDate Day2 the finished count stays 1, so today's extra log is not counted.
            Assert.Equal(("1", "1"), (order[Day(Day2)], order["已完成"]));

            Func<RequestOrdersPlanned, IEnumerable<string>> speed = request => Rows(EllarioChart.GetOrdersPlannedSpeedDetails(request, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList(), Users.GerOnUserCofin()))
                .Select(r => string.Join(",", r.Values)).Where(r => r.StartsWith("T2"));
            // Without IsOrder, a Today column appears and T2's running total reaches 2. With
            // EndDate Day2, the row stops at the Day2 column.
            Assert.Equal(new[] { "T2,当日,,1,1", "T2,累计,,1,2" }, speed(new RequestOrdersPlanned { id = 100 }));
            Assert.Equal(new[] { "T2,当日,,1", "T2,累计,,1" }, speed(new RequestOrdersPlanned { id = 100, IsOrder = true, EndDate = Day2 }));
        }

        [Fact]
        public void ScheduleFillsEachDatabasesOrderList()
        {
            Make();
            // A second database name in the manage list makes the job fill a second Redis key, and
            // each key holds two orders.
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DBList (DatabaseName) VALUES ('uts_other')");
            EllarioChart.UpdateOrderProductionSchedule();
            Assert.Equal(2, RedisHelper.StringGet<List<ELLARIO.Domain.Entities.TBL_Orders>>("uts_customer_OrderList").Count);
            Assert.Equal(2, RedisHelper.StringGet<List<ELLARIO.Domain.Entities.TBL_Orders>>("uts_other_OrderList").Count);
        }
    }
}

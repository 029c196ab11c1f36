/*
 * Checks the production plan reports for one internal order against a small customer database.
 * Orders logs a user in with that database selected and seeds a customer, a project, an order with
 * two internal orders, two stations and five plan rows, all of them for the first internal order.
 * Each report takes the project, internal order, order, customer and station lists from CacheHelp.
 * The second internal order has no plans and shows how each report behaves when empty.
 */
using System.Collections.Generic;
using System.Linq;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Manager;
using Xunit;

namespace ELLARIO.Tests
{
    public class PPlansTests
    {
        private static void Orders()
        {
            Support.LoginWithCustomerDatabase();
            // Station 5, coded S1, comes before station 3, coded S2, in every report although its
            // ID is higher. ObjectiveYieldTotal holds each station's running total, 10, 30, 60 and
            // 5, 12. Station 5 has no plan on the middle day.
            Support.Scalar(Support.Customer, @"INSERT INTO TBL_Customer VALUES (1, 'ACME');
                INSERT INTO TBL_Project VALUES (10, 'P10');
                INSERT INTO TBL_Orders VALUES (100, 'O-100', 10, 1, 50, 5, '2026-01-01', '2026-02-01');
                INSERT INTO TBL_OrderInternal VALUES (1000, 100, 'I-1'), (1001, 100, 'I-2');
                INSERT INTO TBL_StationList VALUES (3, 10, 'S2', 'Test', 'two', 2), (5, 10, 'S1', 'Assem', 'one', 1);
                INSERT INTO TBL_ProductionPlan (OrderID, OrderInternalID, StationID, ProductionTime, ObjectiveYield, ObjectiveYieldTotal) VALUES
                  (100, 1000, 3, '2026-01-05', 10, 10), (100, 1000, 3, '2026-01-06', 20, 30), (100, 1000, 3, '2026-01-07', 30, 60),
                  (100, 1000, 5, '2026-01-05', 5, 5), (100, 1000, 5, '2026-01-07', 7, 12);");
        }

        /// <summary>
        /// Renders rows as comma-separated cells joined by " | ". A null cell prints empty, and a
        /// column a row lacks throws KeyNotFoundException.
        /// </summary>
        private static string Cells(List<Dictionary<string, object>> rows, params string[] columns)
        {
            return string.Join(" | ", rows.Select(r => string.Join(",", columns.Select(c => r[c]))));
        }

        [Fact]
        public void PlanDetailsPerStationAndDate()
        {
            Orders();
            var details = PPlans.GetPPlanInternalDetails(1000, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderInternalList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList());
            Assert.Equal(("O-100", "I-1", "P10", "ACME", 2026), (details.OrderNo, details.InternalNo, details.ProjectName, details.CustomerAbbr, details.DeliveryTime.Year));
            Assert.Equal(5, details.PPlanList.Count);
            // The plan rows of both stations add up: 10 + 20 + 30 + 5 + 7 = 72.
            Assert.Equal(72, details.PPlanList.Sum(p => p.ObjectiveYield));

            var result = PPlans.GetPPlanInternalDetails_New(1000, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderInternalList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList());
            var rows = ((VM_TBL_PPlanInternalDetails)result.Data).rows;
            // There is one row pair per station, target first and running total second, with one
            // column per planned date. S1's middle cell is empty in both rows because it has no
            // plan that day.
            Assert.Equal("S1,目标,5,,7 | S1,累计,5,,12 | S2,目标,10,20,30 | S2,累计,10,30,60",
                Cells(rows, "站", "数据", "2026/01/05", "2026/01/06", "2026/01/07"));

            var none = PPlans.GetPPlanInternalDetails_New(1001, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderInternalList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList());
            // With no plans the call still succeeds with status 200 but carries no data.
            Assert.Equal(200, none.Status);
            Assert.Null(none.Data);
        }

        [Fact]
        public void PlanTableWithDayAndRunningTotalRows()
        {
            Orders();
            var result = PPlans.GetPPlanInternalTable(1000, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderInternalList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList());
            var table = (VM_TBL_PPlanInternalDetails)result.Data;
            // StationText lists each station as code-name followed by an em-space entity, in the
            // same S1-first order.
            Assert.Equal((10, "2026/02/01", "S1-one&emsp;S2-two&emsp;"), (table.ProjectID, table.DeliveryTimeStr, table.StationText));
            // Here the rows run per date instead. Each date has a ToDay row of station targets and
            // a Total row of running totals, whose Date cell holds a weekday label, and S1's
            // blanks repeat in both rows of the middle day.
            Assert.Equal("ToDay,2026/01/05,5,10 | Total,星期一,5,10 | ToDay,2026/01/06,,20 | Total,星期二,,30 | ToDay,2026/01/07,7,30 | Total,星期三,12,60",
                Cells(table.rows, "Type", "Date", "S1", "S2"));

            var none = PPlans.GetPPlanInternalTable(1001, CacheHelp.GetUserDBProjectList(), CacheHelp.GetUserDBOrderInternalList(), CacheHelp.GetUserDBOrderList(), CacheHelp.GetUserDBCustomerList(), CacheHelp.GetUserDBStationList());
            var header = (VM_TBL_PPlanInternalDetails)none.Data;
            // With no plans the header is still filled from the cached lists, and only rows stays
            // null.
            Assert.Equal(("I-2", null), (header.InternalNo, header.rows));
        }
    }
}

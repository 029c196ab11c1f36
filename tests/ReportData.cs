/*
 * Seeds the customer database shared by the report tests, with every time relative to the day the
 * tests run. Make first logs a user in with the customer database selected, then inserts the
 * master rows with positional parameters. It then creates one test log table per station and adds
 * log rows through Log. Day formats a date, by default as two-digit year, month and day.
 */
using System;
using ELLARIO.Services.Cache;

namespace ELLARIO.Tests
{
    /// <summary>
    /// Project 10 with an Assem, a Test, a Test2 and a QA station, an order in production from
    /// two days ago with plans on its first two days, and test logs on those days and today.
    /// </summary>
    public static class ReportData
    {
        /// <summary>
        /// These are read once per test run, so a run that crosses midnight keeps the earlier days.
        /// </summary>
        public static readonly DateTime Day1 = DateTime.Today.AddDays(-2), Day2 = DateTime.Today.AddDays(-1), Today = DateTime.Today;

        public static void Make()
        {
            Support.LoginWithCustomerDatabase();
            // The parameters in order are the order time at 08:00 on Day1, a delivery ten days
            // ahead, and then Day1 and Day2 for the plans. Each running total adds the day's
            // target: 5 + 5 = 10 and 3 + 4 = 7.
            Support.Scalar(Support.Customer, @"INSERT INTO TBL_Customer VALUES (1, 'ACME');
                INSERT INTO TBL_Project VALUES (10, 'P10'), (11, 'P11');
                INSERT INTO TBL_Orders VALUES (100, 'O-100', 10, 1, 50, 5, @0, @1), (101, 'O-101', 10, 1, 9, 4, @0, @1);
                INSERT INTO TBL_OrderInternal VALUES (1000, 100, 'I-1');
                INSERT INTO TBL_StationList VALUES (4, 10, 'QA', 'QA', '', 4), (3, 10, 'T2', 'Test2', '', 3), (2, 10, 'T1', 'Test', '', 2), (1, 10, 'AS', 'Assem', '', 1);
                INSERT INTO TBL_ProductionPlan (OrderID, OrderInternalID, StationID, ProductionTime, ObjectiveYield, ObjectiveYieldTotal) VALUES
                  (100, 1000, 1, @2, 5, 5), (100, 1000, 1, @3, 5, 10), (100, 1000, 2, @2, 3, 3), (100, 1000, 2, @3, 4, 7);",
                Day1.AddHours(8), Today.AddDays(10), Day1, Day2);
            for (int station = 1; station <= 4; station++)
                Support.TestLogTable(10, station);
            // Station 1 rows carry an assembly list pairing each serial with a board serial, and
            // station 2 logs the board serials with a failure before a pass on Day1. Station 3's
            // first row has a second time on Day2, and station 4 gets no logs.
            Log(1, "SN1", "SN1,PCB1", true, Day1.AddHours(9));
            Log(1, "SN2", "SN2,PCB2", false, Today.AddHours(9));
            Log(1, "SN2", "SN2,PCB2", true, Today.AddHours(15));
            Log(2, "PCB1", null, false, Day1.AddHours(10));
            Log(2, "PCB1", null, true, Day1.AddHours(16));
            Log(2, "PCB2", null, true, Day2.AddHours(11));
            Log(3, "SN1", null, true, Day1.AddHours(12), Day2.AddHours(13));
            Log(3, "SN2", null, false, Today.AddHours(10), Today.AddHours(10));
        }

        /// <summary>
        /// The table name is built from project 10 and the station, and every row belongs to order
        /// 100.
        /// </summary>
        private static void Log(int station, string sn, string assembly, bool pass, DateTime start, DateTime? second = null)
        {
            Support.Scalar(Support.Customer, "INSERT INTO TBL_10_" + station + "_TestLog (StartTime, TestResult, DUT_SN, AssemblySn, OrderID, DateTime_2nd) VALUES (@0, @1, @2, @3, 100, @4)",
                start, pass, sn, assembly, second);
        }

        public static string Day(DateTime day, string format = "yy/MM/dd")
        {
            return day.ToString(format);
        }
    }
}

/*
 * Builds day-by-day production reports for orders by counting passing test records (TestResult=1)
 * in per-station MySQL test-log tables. Each report method picks orders or stations from the
 * cached project, order, customer and station lists. It then opens one connection and, for each
 * order or station, formats a table name from TestLogTbName and runs a count of passing records
 * grouped by day. The counts fill a DataTable keyed by formatted dates, which
 * ModelHelper.TableToRow turns into Data with Status 200. A MySQL error returns its own message,
 * any other exception returns a generic busy message, and both are logged; a separate method walks
 * the system database list and selects each database's orders in planning or production.
 */
using ELLARIO.Domain.Entities;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.Cache;
using ELLARIO.Services.DBUtility;
using ELLARIO.Services.DBUtility.Custom;
using ELLARIO.Services.Enums;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Tool;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELLARIO.Services.Manager
{
    /// <summary>
    /// A class of static methods with no per-instance state; the only shared member is the test-log
    /// table-name pattern.
    /// </summary>
    public class EllarioChart
    {
        /// <summary>
        /// The first placeholder takes the order's ProductID or station's ProjectID and the second
        /// the StationID; every query wraps the result in backticks.
        /// </summary>
        private static string TestLogTbName = "TBL_{0}_{1}_TestLog";
        
        /// <summary>
        /// Returns one row per in-production order, with a column per calendar day holding that
        /// day's passing count at the project's last test station, plus a finished total.
        /// </summary>
        public static ReturnResult<object> GetOrderStats(RequestOrderStats reqModel, List<TBL_Project> cacheUserProject, List<TBL_Orders> cacheUserOrder, List<TBL_Customer> cacheUserCustomer, List<TBL_StationList> cacheUserStationList)
        {
            var details = new ReturnResult<object>();

            try
            {
                // SingleOrDefault gives null when the ID is not cached and throws when two cached
                // projects share it; in order mode a null project just means no project filter.
                var project = cacheUserProject.SingleOrDefault(x => x.ProjectID == reqModel.ProjectID);
                // Outside order mode both a known project and a start date are required; these
                // early returns set only Message.
                if (!reqModel.IsOrder)
                {
                    if (project == null)
                    {
                        details.Message = "无效或不存在的机型";
                        return details;
                    }

                    if (reqModel.StartDate == null)
                    {
                        details.Message = "请输入起始时间";
                        return details;
                    }
                }

                // Only orders in production are reported.
                var cacheOrderList = cacheUserOrder.Where(x => x.OrderStatus == (int)OrderStatus.InProduction);

                // Falls back to the current time; in order mode it may be replaced below by the
                // earliest order creation time.
                DateTime minTime = reqModel.StartDate ?? DateTime.Now;
                if (project != null) { 
                    cacheOrderList = cacheOrderList.Where(x => x.ProductID == project.ProjectID);
                }

                if (!reqModel.IsOrder)
                {
                    // Keeps orders active on the start date: created the 1st with delivery the
                    // 10th and a start of the 5th passes, but a start of the 11th drops it.
                    cacheOrderList = cacheOrderList.Where(x => x.CreateTime <= minTime && x.DeliveryTime >= minTime);
                }
                else
                {
                    // Without a start date the day columns begin at the earliest CreateTime so
                    // they cover every listed order; Count() re-runs the deferred LINQ chain.
                    if (reqModel.StartDate == null && cacheOrderList.Count() > 0)
                    {
                        minTime = cacheOrderList.Min(m => m.CreateTime);
                    }
                }

                // No matching orders returns Status 200 with no Data, so an empty report still
                // reads as success.
                if (cacheOrderList.Count() == 0)
                {
                    details.Status = 200;
                    return details;
                }

                DateTime maxTime = reqModel.EndDate ?? DateTime.Now;

                // Formatting to a date-only string and parsing it back drops the time of day, so
                // the span below counts whole calendar days.
                minTime = Convert.ToDateTime(minTime.ToString("yyyy/MM/dd"));
                maxTime = Convert.ToDateTime(maxTime.ToString("yyyy/MM/dd"));

                TimeSpan span = maxTime.Subtract(minTime);

                // The +1 includes both ends: min on the 3rd and max on the 5th give span.Days 2
                // and 3 columns; an end before the start gives 0 or less and no day columns.
                int days = span.Days + 1;

                DataTable dt = new DataTable("Datas");
                dt.Columns.Add("ID", Type.GetType("System.String"));
                dt.Columns.Add("单号", Type.GetType("System.String"));
                dt.Columns.Add("机型", Type.GetType("System.String"));
                dt.Columns.Add("客户", Type.GetType("System.String"));
                dt.Columns.Add("数量", Type.GetType("System.String"));
                dt.Columns.Add("已完成", Type.GetType("System.String"));

                for (int i = 0; i < days; i++)
                {
                    // Day columns are named yy/MM/dd, the same format used to write counts below;
                    // a result day with no matching column makes the row indexer throw, ending in
                    // the generic message.
                    dt.Columns.Add(minTime.AddDays(i).ToString("yy/MM/dd"), Type.GetType("System.String"));
                }

                string tableName = "";
                int FinishedCount = 0;

                var dALHelper = new DALHelperCustom<VM_PlannedSpeed>();
                var models = new List<VM_PlannedSpeed>();
                string connectionString = Users.GerOnUserCofin();
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {

                    // One DataSet is reused for every order; Fill appends to its "ds" table, so
                    // the Clear at the top of each pass stops earlier orders' rows being read
                    // again.
                    DataSet ds = new DataSet();
                    conn.Open();
                    MySqlDataAdapter sda = new MySqlDataAdapter();
                    string sql = "";
                    foreach (var item in cacheOrderList)
                    {
                        sql = "";
                        ds.Clear();
                        FinishedCount = 0;

                        DataRow drSub = dt.NewRow();
                        drSub["ID"] = item.OrderID;
                        drSub["单号"] = item.OrderNo;
                        // Single throws when the project or customer is absent from the cache,
                        // which aborts the whole report with the generic message.
                        drSub["机型"] = cacheUserProject.Single(x => x.ProjectID == item.ProductID).ProjectName;
                        drSub["客户"] = cacheUserCustomer.Single(x => x.CompanyID == item.CompanyID).CustomerAbbr;
                        drSub["数量"] = item.OrderCount;

                        // Picks the project's Test or Test2 station with the highest ArtworkOrder,
                        // matching StationType against the enum descriptions.
                        var testStation = cacheUserStationList.Where(x => x.ProjectID == item.ProductID 
                                            && (x.StationType == StationType.Test.GetEnumDesc() || x.StationType == StationType.Test2.GetEnumDesc()))
                                                .OrderByDescending(o => o.ArtworkOrder).FirstOrDefault();
                        // Without a test station the order is listed with nothing finished.
                        if (testStation == null)
                        {
                            drSub["已完成"] = FinishedCount;
                            dt.Rows.Add(drSub);
                            continue;
                        }

                        tableName = string.Format(TestLogTbName, item.ProductID, testStation.StationID);

                        // {0} is filled later with the station's timestamp column; the query
                        // groups passing records by day, and the StartTime alias returns a
                        // timestamp from that group for the column key.
                        sql = "select {0} StartTime,DATE_FORMAT({0},'%Y%m%d') DAYS,COUNT(*) Total from `" + tableName + "` Where TestResult=1";

                        // Bounds compare zero-padded DATE_FORMAT strings, whose text order equals
                        // time order; MinTime at 00:00:00 and MaxTime at 23:59:59 make both days
                        // inclusive.
                        if (reqModel.StartDate != null)
                        {
                            sql += " AND (DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') >=@MinTime)";
                        }
                        // The upper bound applies whenever an end date is given. @MaxTime is
                        // still added below and is unused otherwise.
                        if (reqModel.EndDate != null)
                        {
                            sql += " AND (DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') <=@MaxTime)";
                        }
                        // Outside order mode there is no OrderID filter, so the count covers every
                        // passing record in the table within the bounds, and orders sharing a
                        // project and station get the same figures.
                        if (reqModel.IsOrder)
                        {
                            sql += " AND OrderID=@OrderID";
                        }
                        sql += " GROUP BY DAYS;";

                        // Test2 stations are timed by DateTime_2nd, all others by StartTime.
                        if (testStation.StationType == StationType.Test2.GetEnumDesc())
                        {
                            sql = string.Format(sql, "DateTime_2nd");
                        }
                        else
                        {
                            sql = string.Format(sql, "StartTime");
                        }

                        sda = new MySqlDataAdapter(sql, conn);
                        // All three parameters are always added, whether or not the built SQL
                        // references them.
                        sda.SelectCommand.Parameters.AddWithValue("@MinTime", minTime.ToString("yyyy-MM-dd 00:00:00"));
                        sda.SelectCommand.Parameters.AddWithValue("@MaxTime", maxTime.ToString("yyyy-MM-dd 23:59:59"));
                        sda.SelectCommand.Parameters.AddWithValue("@OrderID", item.OrderID);
                        sda.Fill(ds, "ds");

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Each mapped model supplies the day (from StartTime) and that day's
                            // Total.
                            models = dALHelper.DataRowToModels(ds.Tables[0]);

                            foreach (var itemPlan in models)
                            {
                                drSub[itemPlan.StartTime.ToString("yy/MM/dd")] = itemPlan.Total;
                                // Sums the daily totals, e.g. 40 and 25 give 65 in the finished
                                // column.
                                FinishedCount += itemPlan.Total;
                            }
                        }

                        drSub["已完成"] = FinishedCount;

                        dt.Rows.Add(drSub);
                    }
                }
                var dts = ModelHelper.TableToRow(dt);

                details.Data = dts;
                details.Status = 200;
            }
            catch (MySqlException my)
            {
                // A database error returns MySQL's own message; Status is not set to 200 on either
                // error path.
                details.Message = my.Message;
                Logs.WriteErrorLog(my);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing cache entry or date column, returns a fixed
                // busy message.
                details.Message = "网络系统繁忙，请稍候再试!";
                LogHelp.WriteExceptionLog(ex, "", "");
            }

            return details;
        }
        
        /// <summary>
        /// For one order, returns two rows per non-QA station of its project: daily passing counts
        /// and their running total, with a column per calendar day.
        /// </summary>
        public static ReturnResult<object> GetOrdersPlannedSpeedDetails(RequestOrdersPlanned reqModel, List<TBL_Project> cacheUserProject, List<TBL_Orders> cacheUserOrder, List<TBL_Customer> cacheUserCustomer, List<TBL_StationList> cacheUserStationList, string connectionString)
        {
            var details = new ReturnResult<object>();

            try
            {
                var orderID = reqModel.id;
                // Single throws when the id is not in the cached orders, which is reported as the
                // generic message.
                var order = cacheUserOrder.Single(x => x.OrderID == orderID);

                var stationList = cacheUserStationList.Where(x => x.StationType != StationType.QA.GetEnumDesc() && x.ProjectID == order.ProductID);

                // Day columns start at the start date or, without one, at the order's creation
                // time, and end at the end date or now.
                DateTime minTime = reqModel.StartDate ?? order.CreateTime;
                DateTime maxTime = reqModel.EndDate ?? DateTime.Now;

                minTime = Convert.ToDateTime(minTime.ToString("yyyy/MM/dd"));
                maxTime = Convert.ToDateTime(maxTime.ToString("yyyy/MM/dd"));

                TimeSpan span = maxTime.Subtract(minTime);

                int days = span.Days + 1;

                DataTable dt = new DataTable("Datas");
                dt.Columns.Add("测试站", Type.GetType("System.String"));
                dt.Columns.Add("数量", Type.GetType("System.String"));

                for (int i = 0; i < days; i++)
                {
                    dt.Columns.Add(minTime.AddDays(i).ToString("yy/MM/dd"), Type.GetType("System.String"));
                }

                string tableName = "";
                string sql = "";
                int testTotal = 0;

                var dALHelper = new DALHelperCustom<VM_PlannedSpeed>();

                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    DataSet ds = new DataSet();

                    MySqlDataAdapter sda = new MySqlDataAdapter();

                    conn.Open();

                    // Each station yields its daily row followed by its running-total row, so rows
                    // come in pairs in station order.
                    foreach (var item in stationList)
                    {
                        sql = "";
                        testTotal = 0;

                        ds.Clear();

                        DataRow drSub = dt.NewRow();
                        drSub["测试站"] = item.StationName;
                        // The 当日 row holds each day's count and the 累计 row the running total up to
                        // that day.
                        drSub["数量"] = "当日";

                        DataRow drSubTotal = dt.NewRow();
                        drSubTotal["测试站"] = item.StationName;
                        drSubTotal["数量"] = "累计";

                        tableName = string.Format(TestLogTbName, item.ProjectID, item.StationID);
                        // OrderID limits results only in order mode; the lower bound rule is
                        // described below.
                        sql = "select {0} StartTime,DATE_FORMAT({0},'%Y%m%d') DAYS,COUNT(*) Total from `" + tableName + "` Where TestResult=1";

                        if (reqModel.IsOrder)
                        {
                            sql += " AND OrderID=@OrderID";
                        }

                        // Outside order mode the first date column, the order's creation day
                        // without a start date, is also the lower bound.
                        if (reqModel.StartDate != null || !reqModel.IsOrder)
                        {
                            sql += " AND (DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') >=@MinTime)";
                        }
                        if (reqModel.EndDate != null)
                        {
                            sql += " AND (DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') <=@MaxTime)";
                        }

                        sql += " GROUP BY DAYS;";

                        if (item.StationType == StationType.Test2.GetEnumDesc())
                        {
                            sql = string.Format(sql, "DateTime_2nd");
                        }
                        else
                        {
                            sql = string.Format(sql, "StartTime");
                        }

                        sda = new MySqlDataAdapter(sql, conn);
                        // @OrderID is bound to the requested order for every station and is used
                        // only when the order filter was added.
                        sda.SelectCommand.Parameters.AddWithValue("@OrderID", orderID);
                        sda.SelectCommand.Parameters.AddWithValue("@MinTime", minTime.ToString("yyyy-MM-dd 00:00:00"));
                        sda.SelectCommand.Parameters.AddWithValue("@MaxTime", maxTime.ToString("yyyy-MM-dd 23:59:59"));
                        sda.Fill(ds, "ds");

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Sorting by StartTime makes the running total grow in date order:
                            // daily 10, none, 15 give cumulative cells 10, empty, 25, since days
                            // without records are skipped in both rows.
                            var dataRows =dALHelper.DataRowToModels(ds.Tables[0]).OrderBy(x=>x.StartTime);

                            foreach (var itemPlan in dataRows)
                            {
                                drSub[itemPlan.StartTime.ToString("yy/MM/dd")] = itemPlan.Total;

                                testTotal += itemPlan.Total;

                                drSubTotal[itemPlan.StartTime.ToString("yy/MM/dd")] = testTotal;
                            }
                        }

                        dt.Rows.Add(drSub);
                        dt.Rows.Add(drSubTotal);
                    }
                }

                var dts = ModelHelper.TableToRow(dt);

                details.Data = dts;
                details.Status = 200;
            }
            catch (MySqlException my)
            {
                details.Message = my.Message;
                Logs.WriteErrorLog(my);
            }
            catch (Exception ex)
            {
                details.Message = "网络系统繁忙，请稍候再试!";
                LogHelp.WriteExceptionLog(ex, "", "");
            }

            return details;
        }

        /// <summary>
        /// For one order, lays out four rows per planned production date (plan, cumulative plan,
        /// test, cumulative test) against one column per non-QA station of its project.
        /// </summary>
        public static ReturnResult<object> GetOrdersStatsDetails(RequestOrdersRealTime reqModel, List<TBL_Project> cacheUserProject, List<TBL_Orders> cacheUserOrder, List<TBL_Customer> cacheUserCustomer, List<TBL_StationList> cacheUserStationList, string connectionString)
        {
            var details = new ReturnResult<object>();

            try
            {
                var OrderID = reqModel.Order;

                // An unknown order returns a message without Status 200 and without touching the
                // database.
                var order = cacheUserOrder.SingleOrDefault(x => x.OrderID == OrderID);

                if (order == null)
                {
                    details.Message = "无订单或无效订单";
                    return details;
                }
                TBL_Project project = cacheUserProject.Single(x => x.ProjectID == order.ProductID);
                TBL_Customer customer = cacheUserCustomer.Single(x => x.CompanyID == order.CompanyID);

                // Ordering by ArtworkOrder sets the left-to-right order of the station columns
                // added below.
                var stationList = cacheUserStationList.Where(x => x.StationType != StationType.QA.GetEnumDesc() && x.ProjectID == order.ProductID)
                                                .OrderBy(o => o.ArtworkOrder);

                DataTable dt = new DataTable("Datas");
                dt.Columns.Add("DataType", Type.GetType("System.String"));
                dt.Columns.Add("日期", Type.GetType("System.String"));
                dt.Columns.Add("数据类型", Type.GetType("System.String"));

                string sql = "";
                string tableName = "";
                string timeStr = "";               

                // Keyed by station name, holding each station's running plan and actual totals;
                // Add throws if two stations share a name.
                Dictionary<string, TbTotalDic> dicTotal = new Dictionary<string, TbTotalDic>();

                int objNum = 0;
                int actualNum = 0;

                // j is the 1-based position of the plan date being filled, used to find its block
                // of four rows.
                int j = 1;
                int itemRows = 0;

                TBL_ProductionPlan plan = new TBL_ProductionPlan();
                OrderTestLogData data = new OrderTestLogData();

                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    DataSet ds = new DataSet();

                    MySqlDataAdapter sda = new MySqlDataAdapter();

                    conn.Open();

                    // Loads every production plan row for the order; each row carries a date, a
                    // station and an objective yield.
                    sql = "SELECT * FROM `TBL_ProductionPlan` WHERE OrderID=@OrderID;";

                    sda = new MySqlDataAdapter(sql, conn);
                    sda.SelectCommand.Parameters.AddWithValue("@OrderID", order.OrderID);
                    sda.Fill(ds, "ds");

                    var dALHelper = new DALHelperCustom<TBL_ProductionPlan>();
                    var dALHelperTestLog = new DALHelperCustom<OrderTestLogData>();
                    List<OrderTestLogData> lstTestLog = new List<OrderTestLogData>();

                    var modelplan = dALHelper.DataRowToModels(ds.Tables[0]);
                    
                    // Groups plan rows by their ProductionTime value, ascending, so each group is
                    // one report date in order.
                    var listOrderPlan = modelplan.GroupBy(g=>g.ProductionTime).OrderBy(x => x.Key);

                    // With no plan rows the table keeps only its three label columns and no rows,
                    // and still returns Status 200.
                    if (listOrderPlan.Count() > 0)
                    {
                        foreach (var item in listOrderPlan)
                        {
                            timeStr = item.Key.ToString("yyyy/MM/dd");

                            // The four rows are added in a fixed order per date; the index
                            // arithmetic below depends on it.
                            DataRow drSub = dt.NewRow();

                            drSub["DataType"] = "plan";
                            drSub["日期"] = timeStr;
                            drSub["数据类型"] = "计划";
                            dt.Rows.Add(drSub);

                            DataRow drSubTotal = dt.NewRow();

                            drSubTotal["DataType"] = "plantotal";
                            drSubTotal["日期"] = timeStr;
                            drSubTotal["数据类型"] = "累计计划";
                            dt.Rows.Add(drSubTotal);

                            DataRow drSubTest = dt.NewRow();

                            drSubTest["DataType"] = "test";
                            drSubTest["日期"] = timeStr;
                            drSubTest["数据类型"] = "当日";
                            dt.Rows.Add(drSubTest);

                            DataRow drSubTestTotal = dt.NewRow();

                            drSubTestTotal["DataType"] = "testtotal";
                            drSubTestTotal["日期"] = timeStr;
                            drSubTestTotal["数据类型"] = "累计当日";
                            dt.Rows.Add(drSubTestTotal);
                        }

                        // The test-log query spans the earliest to latest plan date as whole days.
                        var MinTimeStr = modelplan.Min(m=>m.ProductionTime).ToString("yyyy-MM-dd 00:00:00");
                        var MaxTimeStr = modelplan.Max(m => m.ProductionTime).ToString("yyyy-MM-dd 23:59:59");

                        var where = " AND(DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') >= @MinTime) AND (DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') <=@MaxTime)";

                        foreach (var itemStation in stationList)
                        {
                            dt.Columns.Add(itemStation.StationName, Type.GetType("System.String"));

                            dicTotal.Add(itemStation.StationName, new TbTotalDic());

                            ds.Clear();

                            tableName = string.Format(TestLogTbName, order.ProductID, itemStation.StationID);
                            // DAYS uses '%Y/%m/%d', matching the yyyy/MM/dd timeStr, so a day's
                            // count is found by string equality.
                            sql = "select {0} StartTime,DATE_FORMAT({0},'%Y/%m/%d') DAYS,COUNT(*) Total from `" + tableName + "` Where TestResult=1";
                            sql += where;

                            if (itemStation.StationType == StationType.Test2.GetEnumDesc())
                            {
                                sql = string.Format(sql, "DateTime_2nd");
                            }
                            else {
                                sql = string.Format(sql, "StartTime");
                            }

                            sql += " GROUP BY DAYS;";

                            sda = new MySqlDataAdapter(sql, conn);
                            sda.SelectCommand.Parameters.AddWithValue("@MinTime", MinTimeStr);
                            sda.SelectCommand.Parameters.AddWithValue("@MaxTime", MaxTimeStr);
                            sda.Fill(ds, "ds");
                            
                            lstTestLog = dALHelperTestLog.DataRowToModels(ds.Tables[0]);

                            j = 1;

                            foreach (var itemplanTime in listOrderPlan)
                            {
                                // Date j owns rows 4j-4 to 4j-1: for j=2, itemRows is 8 and the
                                // plan, plantotal, test and testtotal rows are 4, 5, 6 and 7.
                                itemRows = j*4;

                                plan = null;
                                data = null;

                                if (itemplanTime.ToList().Count > 0)
                                {
                                    // SingleOrDefault throws if the plan has two rows for the same
                                    // station on the same date.
                                    plan = itemplanTime.ToList().SingleOrDefault(x => x.StationID == itemStation.StationID);
                                }

                                timeStr = itemplanTime.Key.ToString("yyyy/MM/dd");

                                // GROUP BY DAYS gives at most one row per day, so this finds one
                                // entry or null.
                                data = lstTestLog.SingleOrDefault(x => x.DAYS == timeStr);

                                objNum = plan == null ? 0 : plan.ObjectiveYield;
                                
                                dicTotal[itemStation.StationName].PlanTotal += objNum;

                                // Zero leaves both cells empty while totals still accumulate:
                                // plans 100, 0, 50 give plan cells 100, empty, 50 and cumulative
                                // 100, empty, 150.
                                if (objNum > 0)
                                {
                                    dt.Rows[itemRows - 4][itemStation.StationName] = objNum;
                                    dt.Rows[itemRows - 3][itemStation.StationName] = dicTotal[itemStation.StationName].PlanTotal;
                                }                                

                                // Only plan dates have rows, so test counts on days without a plan
                                // row never appear.
                                actualNum = data == null ? 0 : data.Total;

                                dicTotal[itemStation.StationName].ActualTotal += actualNum;

                                if (actualNum > 0)
                                {
                                    dt.Rows[itemRows - 2][itemStation.StationName] = actualNum;
                                    dt.Rows[itemRows - 1][itemStation.StationName] = dicTotal[itemStation.StationName].ActualTotal;
                                }

                                j++;
                            }
                        }
                    }
                }
                var dts = ModelHelper.TableToRow(dt);

                details.Data = dts;
                details.Status = 200;
            }
            catch (MySqlException my)
            {
                details.Message = my.Message;
                Logs.WriteErrorLog(my);
            }
            catch (Exception ex)
            {
                details.Message = "网络系统繁忙，请稍候再试!";
                LogHelp.WriteExceptionLog(ex, "", "");
            }

            return details;
        }

        /// <summary>
        /// 统计订单进度
        /// </summary>
        public static void UpdateOrderProductionSchedule()
        {
            // Returns the list of system databases whose orders are read from the per-database
            // cache.
            var sysDBList = CacheHelp.GetSysDBList();

            // A null or empty database list means there is nothing to do.
            if (sysDBList != null && sysDBList.Count > 0)
            {
                IEnumerable<TBL_Orders> orders = null;

                foreach (var db in sysDBList)
                {
                    // Keeps orders whose status is ProductionPlan or InProduction from the cached
                    // order list of the database named by DatabaseName.
                    orders = CacheHelp.GetUserDBOrderList(db.DatabaseName).Where(x => x.OrderStatus == (int)OrderStatus.ProductionPlan || x.OrderStatus == (int)OrderStatus.InProduction);
                }
            }
        }
    }
}

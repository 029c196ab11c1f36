/*
 * Looks up and summarises test records kept in per-station MySQL tables, whose names come from a
 * project ID and a station ID through the TestLogTbName format. Most methods check the requested
 * project against a cached project list passed in by the caller, take that project's stations from
 * a cached station list ordered by ArtworkOrder, and then query each station's table in turn over
 * one connection opened per call. Serial lookups run in two stages. First the assembly stations
 * are searched for a row whose comma-separated AssemblySn contains the input, and that AssemblySn
 * value becomes the search term. Then DUT_SN is matched against that term across the stations.
 * Other methods page date-filtered logs, record a QA verdict row and report counts, and build a
 * per-day output grid for one order, all wrapped in ReturnResult with Status 200 set only on the
 * success path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using ELLARIO.Domain;
using ELLARIO.Domain.Entities;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.DBUtility.Custom;
using ELLARIO.Services.Enums;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Tool;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ELLARIO.Services.Manager
{
    /// <summary>
    /// Holds no per-instance state: every member is static and the only field is the table-name
    /// format, so the methods have no required call order.
    /// </summary>
    public class Capacity
    {
        /// <summary>
        /// {0} is the project ID and {1} the station ID; for example, project 5 and station 12 give
        /// TBL_5_12_TestLog. Every table this class reads or writes is named through this format.
        /// </summary>
        private static string TestLogTbName = "TBL_{0}_{1}_TestLog";
        /// <summary>
        /// 获取当前机型所在机型最大值
        /// </summary>
        /// <param name="ProjectID"></param>
        /// <param name="cacheUserStation"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static int GerOnProjectMaxID(int ProjectID, List<TBL_StationList> cacheUserStation, HttpContext context)
        {
            // Uses the lowest StationID among the cached stations of the project. If the cache
            // holds no station for it, Min on an empty int sequence throws
            // InvalidOperationException, which the MySqlException catch below does not handle.
            int AStationID = cacheUserStation.Where(x => x.ProjectID == ProjectID).Min(m => m.StationID);
            string tableName = string.Format(TestLogTbName, ProjectID, AStationID);
            StringBuilder strSql = new StringBuilder();
            // max(ID) returns NULL on an empty table, and that case is turned into 0 further down.
            strSql.Append("select max(ID) from " + tableName);
            //获取连接串
            string connectionString = Users.GerOnUserCofin(context);
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(strSql.ToString(), connection))
                {
                    try
                    {
                        connection.Open();
                        object obj = cmd.ExecuteScalar();
                        // NULL covers an empty table, so the method returns 0 instead of failing
                        // in int.Parse.
                        if (Object.Equals(obj, null) || Object.Equals(obj, DBNull.Value))
                        {
                            return 0;
                        }
                        else
                        {
                            // The value is parsed through its string form. An ID outside the int
                            // range throws OverflowException, which propagates because only
                            // MySqlException is caught here.
                            return int.Parse(obj.ToString());
                        }

                    }
                    catch (MySqlException ex)
                    {
                        // MySQL errors are passed on to the caller. The using blocks still dispose
                        // the command and the connection.
                        connection.Close();
                        throw ex;
                    }
                }
            }
        }

        #region 产能：查询栏目
        /// <summary>
        /// 获取测试：查询栏目
        /// </summary>
        /// <param name="reqModel"></param>
        /// <param name="cacheUserProject"></param>
        /// <param name="cacheUserStation"></param>
        /// <returns></returns>
        public static ReturnResult<object> GetTestLogList(RequestTestLogSearch reqModel, List<TBL_Project> cacheUserProject, List<TBL_StationList> cacheUserStation)
        {
            ReturnResult<object> returnResult = new ReturnResult<object>();
            try
            {
                // SingleOrDefault throws if two cached projects share the ID. That exception
                // reaches the generic catch at the end and yields the busy message.
                TBL_Project project = cacheUserProject.SingleOrDefault(x => x.ProjectID == reqModel.ProjectID);
                if (project == null)
                {
                    returnResult.Message = "无效或不存在的机型";
                    return returnResult;
                }
                // Only the keys "number" (a serial) and "testLogID" (a row ID) are accepted. Any
                // other value returns a message with no Status set.
                if (reqModel.KeyWhere != "number" && reqModel.KeyWhere != "testLogID")
                {
                    returnResult.Message = "无效查询类型";
                    return returnResult;
                }
                if (string.IsNullOrEmpty(reqModel.KeyWord))
                {
                    returnResult.Message = "请输入查询关键词";
                    return returnResult;
                }
                StringBuilder strSql = new StringBuilder();
                ResponseDataquerySearch qaResponseDataquery = new ResponseDataquerySearch();
                List<DataQuerySearch> DataQuerySearchList = new List<DataQuerySearch>();
                List<DataQuerySearch> testLogList = new List<DataQuerySearch>();
                // Copies every station of the project into TBL_Station in ascending ArtworkOrder,
                // including stations of every type. This order fixes the order of the returned log
                // list.
                List<TBL_Station> Allstationlist = cacheUserStation.Where(x => x.ProjectID == reqModel.ProjectID).
                    OrderBy(o => o.ArtworkOrder).Select(s => new TBL_Station
                    {
                        StationID = s.StationID,
                        StationName = s.StationName,
                        StationType = s.StationType,
                        ArtworkOrder = s.ArtworkOrder
                    }).ToList();
                string number = "";
                // Assembly stations are taken in descending ArtworkOrder, so the station with the
                // highest ArtworkOrder is searched first for a matching AssemblySn.
                List<TBL_Station> stationlist = Allstationlist.Where(x => x.StationType == StationType.Assem.GetEnumDesc()).OrderByDescending(x => x.ArtworkOrder).ToList();
                //获取连接串
                string connectionString = Users.GerOnUserCofin();
                using (MySqlConnection connection = new MySqlConnection(connectionString))
                {
                    DataSet ds = new DataSet();
                    try
                    {
                        String sqlnumber = "";
                        connection.Open();
                        MySqlDataAdapter comm = new MySqlDataAdapter();
                        // For a row ID, the serial is read from DUT_SN in the table of the station
                        // with the lowest StationID, the same table GerOnProjectMaxID uses.
                        if (reqModel.KeyWhere == "testLogID")
                        {
                            // With no cached stations, Min throws InvalidOperationException. The
                            // outer generic catch turns that into the busy message.
                            string tableName = string.Format(TestLogTbName, reqModel.ProjectID, Allstationlist.Min(m => m.StationID));
                            sqlnumber = "SELECT DUT_SN FROM `" + tableName + "` WHERE ID=" + reqModel.KeyWord.ToInt();
                            comm = new MySqlDataAdapter(sqlnumber, connection);
                            comm.Fill(ds, "ds");
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                number = ds.Tables[0].Rows[0]["DUT_SN"].ToString();
                            }
                            else
                            {
                                // An unknown row ID returns early with a message and no Status.
                                returnResult.Message = "该序号暂无数据";
                                return returnResult;
                            }
                        }
                        else if (reqModel.KeyWhere == "number")
                        {
                            number = reqModel.KeyWord;
                        }
                        foreach (TBL_Station station in stationlist)
                        {
                            // Clear empties the rows but keeps the "ds" table, so each Fill below
                            // refills Tables[0] rather than adding a second table.
                            ds.Clear();
                            string tableName = string.Format(TestLogTbName, reqModel.ProjectID, station.StationID);
                            // Matches when the serial is one whole item of the comma list. For
                            // example, AssemblySn "A1,B2,C3" and serial "B2" give locate(",B2,",
                            // ",A1,B2,C3,") = 4, which counts as true. Serial "B" does not match,
                            // because ",B," is not found.
                            sqlnumber = "select AssemblySn from " + tableName + " Where locate(CONCAT(',',@number,','),CONCAT(',',AssemblySn,','))";
                            comm = new MySqlDataAdapter(sqlnumber, connection);
                            comm.SelectCommand.Parameters.AddWithValue("@number", number);
                            comm.Fill(ds, "ds");
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // The first matching row's whole AssemblySn list replaces the
                                // serial, and the loop stops. If no station matches, the serial is
                                // kept as typed.
                                number = ds.Tables[0].Rows[0]["AssemblySn"].ToString();
                                break;//匹配量测站
                            }
                        }
                        DALHelperCustom<DataQuerySearch> dal = new DALHelperCustom<DataQuerySearch>();
                        // Searches in the opposite direction to the loop above: a row matches when
                        // its DUT_SN is one item of the number list. So after "A1,B2,C3" is
                        // resolved, rows with DUT_SN "A1", "B2" or "C3" at every station are
                        // returned.
                        foreach (TBL_Station station in Allstationlist)
                        {
                            ds.Clear();
                            DataQuerySearchList = null;
                            // Empties the shared builder so each station's query starts fresh.
                            strSql.Remove(0, strSql.Length);
                            string tableName = string.Format(TestLogTbName, reqModel.ProjectID, station.StationID);
                            strSql.Append("SELECT ID,StartTime,TestResult,DUT_SN FROM " + tableName);
                            strSql.Append(" WHERE locate(CONCAT(',',DUT_SN,','),CONCAT(',',@number,','))");
                            comm = new MySqlDataAdapter(strSql.ToString(), connection);
                            comm.SelectCommand.Parameters.AddWithValue("@number", number);
                            comm.Fill(ds, "ds");
                            // Turns the filled rows into DataQuerySearch objects. An empty table
                            // gives no entries for that station.
                            DataQuerySearchList = dal.DataRowToModels(ds.Tables[0]);
                            foreach (DataQuerySearch item in DataQuerySearchList)
                            {
                                // Each hit is tagged with its station and project so the flat list
                                // can be grouped by station. A null StartTime becomes an empty
                                // string.
                                testLogList.Add(new DataQuerySearch
                                {
                                    ID = item.ID,
                                    StartTime = item.StartTime == null ? "" : item.StartTime,
                                    TestResult = item.TestResult,
                                    StationName = station.StationName,
                                    StationID = station.StationID,
                                    ProjectID = reqModel.ProjectID,
                                    DUT_SN = item.DUT_SN
                                });
                            }
                        }
                    }
                    catch (MySqlException ex)
                    {
                        // A MySQL error returns its own message with no Status. Results gathered
                        // from earlier stations are dropped.
                        returnResult.Message = ex.Message;
                        return returnResult;
                    }
                }
                // ProductNumbers holds the resolved term: the matched AssemblySn list when one was
                // found, otherwise the serial from the keyword or the row ID.
                qaResponseDataquery.ProductNumbers = number;
                qaResponseDataquery.DataQuerySearchList = testLogList;
                returnResult.Data = qaResponseDataquery;
                returnResult.Status = 200;
            }
            catch (CustomException ex)
            {
                // CustomException messages are passed through unchanged. Any other exception gets
                // the generic message and is logged.
                returnResult.Message = ex.Message;
            }
            catch (Exception ex)
            {
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            return returnResult;
        }
        #endregion

        /// <summary>
        /// 量测细目
        /// </summary>
        /// <param name="projectID">机型Id</param>
        /// <param name="stationID">站别Id</param>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public static ReturnResult<object> GetTestLogDetails(int projectID, int stationID, int id)
        {
            ReturnResult<object> returnResult = new ReturnResult<object>();
            //获取连接串
            string connectionString = Users.GerOnUserCofin();
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                DataSet ds = new DataSet();
                try
                {
                    connection.Open();
                    MySqlDataAdapter comm = new MySqlDataAdapter();
                    string tableName = string.Format(TestLogTbName, projectID, stationID);
                    // Reads every column of the one row with this ID from the chosen station's
                    // table. No project or station cache check is made here.
                    string strSql = "SELECT * FROM `" + tableName + "` WHERE ID=" + id;
                    comm = new MySqlDataAdapter(strSql, connection);
                    comm.Fill(ds, "ds");
                    List<Dictionary<string, object>> DictionaryList = new List<Dictionary<string, object>>();
                    //循环返回数据集
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // Each row becomes a column-name to value map, so the columns can differ
                        // from station to station. Values are stored as strings, and
                        // DBNull.ToString gives "", so NULL columns appear as empty strings.
                        Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                        for (int i = 0; i < row.ItemArray.Length; i++)
                        {
                            keyValuePairs.Add(ds.Tables[0].Columns[i].ColumnName, row[i].ToString());
                        }
                        DictionaryList.Add(keyValuePairs);
                    }
                    // An ID that is not found gives an empty list, and Status is still 200.
                    returnResult.Data = DictionaryList;
                    returnResult.Status = 200;
                }
                catch (MySqlException ex)
                {
                    // Only MySqlException is handled here. Other exceptions propagate to the
                    // caller because this method has no general catch.
                    returnResult.Message = ex.Message;
                    Logs.WriteErrorLog(ex);
                }
            }
            return returnResult;
        }
        public static ReturnResult<object> GetTestLogDateList(RequestTestLogDateSearch reqModel, List<TBL_Project> cacheUserProject, List<TBL_StationList> cacheUserStation)
        {
            ReturnResult<object> returnResult = new ReturnResult<object>();
            try
            {
                // At least one of StartDate and EndDate must be given. Which one is present
                // decides the filter built below.
                if (reqModel.StartDate == null && reqModel.EndDate == null)
                {
                    returnResult.Message = "请选择日期";
                    return returnResult;
                }
                TBL_Project project = cacheUserProject.SingleOrDefault(x => x.ProjectID == reqModel.ProjectID);
                if (project == null)
                {
                    returnResult.Message = "无效或不存在的机型";
                    return returnResult;
                }
                // Only the station with the lowest ArtworkOrder is queried, so the listing
                // reflects that one station's table.
                TBL_StationList station = cacheUserStation.Where(x => x.ProjectID == reqModel.ProjectID).
                   OrderBy(o => o.ArtworkOrder).FirstOrDefault();
                if (station == null)
                {
                    returnResult.Message = "当前机型无测试站";
                    return returnResult;
                }
                ResponseEveryDate responseEveryDate = new ResponseEveryDate();
                List<DataQuerySearch> DataQuerySearchList = new List<DataQuerySearch>();
                int count = 0;
                int page = reqModel.page;
                int pagesize = reqModel.pagesize;
                string tableName = string.Format(TestLogTbName, reqModel.ProjectID, station.StationID);
                // The DateTime.Now fallbacks are used only in branches where the matching date is
                // non-null, so they never reach the SQL in practice.
                DateTime StartDate = reqModel.StartDate ?? DateTime.Now;
                string S_Date = StartDate.ToString("yyyy-MM-dd 00:00:00");
                // EndDate is moved forward one day so that a midnight value in E_Date closes the
                // range just after the whole end day.
                DateTime EndDate = reqModel.EndDate ?? DateTime.Now; EndDate = EndDate.AddDays(1);
                string E_Date = EndDate.ToString("yyyy-MM-dd 00:00:00");
                string strwhere = "";
                // With both dates the range is half-open: from 00:00:00 on the start day up to,
                // but not including, 00:00:00 the day after the end day. The DATE_FORMAT strings
                // are zero-padded with the year first, so comparing them as text follows time
                // order.
                if (reqModel.StartDate != null && reqModel.EndDate != null)
                {
                    strwhere += string.Format(" (DATE_FORMAT(StartTime, '%Y-%m-%d %H:%i:%s') >='{0}')", S_Date);
                    strwhere += string.Format(" AND (DATE_FORMAT(StartTime, '%Y-%m-%d %H:%i:%s') <'{0}')", E_Date);
                }
                else if (reqModel.StartDate != null)
                {
                    // With only a start date, TO_DAYS equality keeps the rows of that one calendar
                    // day.
                    strwhere += string.Format("TO_DAYS('{0}')=TO_DAYS(StartTime)", S_Date);
                }
                else
                {
                    // With only an end date, the original EndDate is used, not the shifted one, so
                    // the rows of exactly that day are kept.
                    strwhere += string.Format("TO_DAYS('{0}')=TO_DAYS(StartTime)", reqModel.EndDate.Value.ToString("yyyy-MM-dd 00:00:00"));
                }
                //获取连接串
                string connectionString = Users.GerOnUserCofin();
                DALHelperCustom<DataQuerySearch> dal = new DALHelperCustom<DataQuerySearch>();
                using (MySqlConnection connection = new MySqlConnection(connectionString))
                {
                    DataSet ds = new DataSet();
                    connection.Open();
                    using (MySqlCommand command = new MySqlCommand())
                    {
                        command.Connection = connection;
                        // Counts with the same filter as the page query, so TotalCount is the size
                        // of the full result before paging.
                        command.CommandText = "select count(*) from `" + tableName + "` WHERE " + strwhere + ";";
                        object obj = command.ExecuteScalar();
                        if (!object.Equals(obj, null) && !object.Equals(obj, DBNull.Value))
                        {
                            count = int.Parse(obj.ToString());
                        }
                    }
                    MySqlDataAdapter comm = new MySqlDataAdapter();
                    // The offset is (page - 1) * pagesize: page 3 with pagesize 20 gives LIMIT
                    // 40,20, which is rows 41 to 60 with the highest ID first. A page below 1
                    // gives a negative offset that MySQL rejects, ending in the generic busy
                    // message.
                    string strSql = "SELECT ID,StartTime,TestResult,DUT_SN FROM " + tableName + " WHERE "
                        + strwhere + " order by ID desc LIMIT " + (page - 1) * pagesize + "," + pagesize + ";";
                    comm = new MySqlDataAdapter(strSql, connection);
                    comm.Fill(ds, "ds");
                    var loglist = dal.DataRowToModels(ds.Tables[0]);
                    foreach (DataQuerySearch item in loglist)
                    {
                        // Each row is tagged with the single queried station and the project, in
                        // the same shape GetTestLogList returns.
                        DataQuerySearchList.Add(new DataQuerySearch
                        {
                            ID = item.ID,
                            StartTime = item.StartTime == null ? "" : item.StartTime,
                            TestResult = item.TestResult,
                            StationName = station.StationName,
                            StationID = station.StationID,
                            ProjectID = reqModel.ProjectID,
                            DUT_SN = item.DUT_SN
                        });
                    }

                    responseEveryDate.DataList = DataQuerySearchList;
                    responseEveryDate.TotalCount = count;
                    returnResult.Data = responseEveryDate;
                }
                // Status 200 is set even when the filter matches nothing, with an empty DataList
                // and a TotalCount of 0.
                returnResult.Status = 200;
            }
            catch (CustomException ex)
            {
                returnResult.Message = ex.Message;
            }
            catch (Exception ex)
            {
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            return returnResult;
        }

        #region QualityAssuranceAjax

        /// <summary>
        /// 品质确认Ajax搜素方法
        /// </summary>
        /// <param name="reqModel">请求实体</param>
        /// <returns></returns>
        public static ReturnResult<object> QualityAssuranceAjax(RequestQAAjaxSearch reqModel, List<TBL_Project> cacheUserProject, List<TBL_StationList> cacheUserStation)
        {
            ReturnResult<object> returnResult = new ReturnResult<object>();
            try
            {
                TBL_Project project = cacheUserProject.SingleOrDefault(x => x.ProjectID == reqModel.ProjectID);
                if (project == null)
                {
                    returnResult.Message = "无效或不存在的机型";
                    return returnResult;
                }

                // Takes the first QA-type station of the project in cache order. Its ID is
                // returned for the later verdict insert, and QA stations are left out of the
                // checks below.
                TBL_StationList qastation = cacheUserStation.Where(x => x.ProjectID == reqModel.ProjectID
                        && x.StationType == StationType.QA.GetEnumDesc()).FirstOrDefault();
                if (qastation == null)
                {
                    returnResult.Message = "该机型暂无QA站";
                    return returnResult;
                }
                // The serial is checked only after the project and the QA station, so a missing
                // serial for a project without a QA station reports the missing station first.
                if (string.IsNullOrEmpty(reqModel.Number))
                {
                    returnResult.Message = "请输入条码号";
                    return returnResult;
                }

                // The verdict starts as pass and becomes fail as soon as any checked station
                // fails.
                bool testResult = true; //测试结果
                List<string> checkList = new List<string>();  //测试信息
                ResponseQAAjaxSearch qaResponseAjaxSearch = new ResponseQAAjaxSearch();
                QAResultVM qaResultVM = new QAResultVM();
                List<QADataSearch> qADataSearches = new List<QADataSearch>();
                // Every non-QA station of the project, in ascending ArtworkOrder, is checked. This
                // order also sets the order of the check lines.
                List<TBL_Station> Allstationlist = cacheUserStation.Where(x => x.ProjectID == reqModel.ProjectID
                    && x.StationType != StationType.QA.GetEnumDesc()).
                    OrderBy(o => o.ArtworkOrder).Select(s => new TBL_Station
                    {
                        StationID = s.StationID,
                        StationName = s.StationName,
                        StationType = s.StationType,
                        ArtworkOrder = s.ArtworkOrder
                    }).ToList();
                // The trimmed serial is the search term unless an assembly station resolves it to
                // an AssemblySn list below.
                string number = reqModel.Number.Trim();
                List<TBL_Station> stationlist = Allstationlist.Where(x => x.StationType == StationType.Assem.GetEnumDesc()).OrderByDescending(x => x.ArtworkOrder).ToList();
                //获取连接串
                string connectionString = Users.GerOnUserCofin();
                using (MySqlConnection connection = new MySqlConnection(connectionString))
                {
                    DataSet ds = new DataSet();
                    try
                    {
                        connection.Open();
                        MySqlDataAdapter comm = new MySqlDataAdapter();
                        //查询量测码
                        string sqlnumber = "";
                        foreach (TBL_Station station in stationlist)
                        {
                            // Reset removes the whole table, so Fill creates a new "ds" table with
                            // this query's columns. This keeps Tables[0] free of columns left from
                            // a different query.
                            ds.Reset();

                            string tableName = string.Format(TestLogTbName, project.ProjectID, station.StationID);
                            sqlnumber = "select AssemblySn from " + tableName + " Where locate(CONCAT(',',@number,','),CONCAT(',',AssemblySn,','));";
                            comm = new MySqlDataAdapter(sqlnumber, connection);
                            // The parameter always uses the trimmed input rather than the updated
                            // number. This gives the same result because the loop stops at the
                            // first match.
                            comm.SelectCommand.Parameters.AddWithValue("@number", reqModel.Number.Trim());
                            comm.Fill(ds, "ds");
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                number = ds.Tables[0].Rows[0]["AssemblySn"].ToString();
                                break;//匹配量测站
                            }
                        }
                        StringBuilder strSql = new StringBuilder();
                        DALHelperCustom<QADataSearch> dal = new DALHelperCustom<QADataSearch>();
                        List<QADataSearch> stationLogs = new List<QADataSearch>();
                        foreach (TBL_Station station in Allstationlist)
                        {
                            ds.Reset();
                            stationLogs = null;
                            strSql.Remove(0, strSql.Length);
                            string tableName = string.Format(TestLogTbName, project.ProjectID, station.StationID);
                            //fixture此站的StartTime和测试时间，DataTime不同，专门特殊处理
                            if (station.StationType == StationType.Test2.GetEnumDesc())
                            {
                                // For Test2 stations, DateTime_2nd is read under the name
                                // StartTime. MySQL resolves ORDER BY StartTime to that alias, so
                                // both the sorting and the mapped StartTime use DateTime_2nd.
                                strSql.Append("SELECT DateTime_2nd as StartTime,TestResult,DUT_SN FROM " + tableName);
                                strSql.Append(" WHERE locate(CONCAT(',',DUT_SN,','),CONCAT(',',@number,','))");
                                // LIMIT 1 keeps only the most recent record per station, so an
                                // older failure is overridden by a later pass.
                                strSql.Append("  ORDER BY StartTime DESC LIMIT 1;");
                            }
                            else
                            {
                                strSql.Append("SELECT StartTime,TestResult,DUT_SN FROM " + tableName);
                                strSql.Append(" WHERE locate(CONCAT(',',DUT_SN,','),CONCAT(',',@number,','))");
                                strSql.Append("  ORDER BY StartTime DESC LIMIT 1;");
                            }
                            comm = new MySqlDataAdapter(strSql.ToString(), connection);
                            comm.SelectCommand.Parameters.AddWithValue("@number", number);
                            comm.Fill(ds, "ds");
                            stationLogs = dal.DataRowToModels(ds.Tables[0]);
                            // A station fails the verdict when its latest record is not a pass or
                            // when it has no record at all. For example, three stations where one
                            // has never tested the serial give an overall fail even if the other
                            // two passed.
                            if (stationLogs.Where(x => x.TestResult == false).Count() > 0 || stationLogs.Where(x => x.TestResult == true).Count() == 0)
                            {
                                testResult = false;
                            }
                            foreach (QADataSearch stationLog in stationLogs)
                            {
                                qADataSearches.Add(new QADataSearch
                                {
                                    StationID = station.StationID,
                                    StartTime = stationLog.StartTime == null ? "" : stationLog.StartTime,
                                    TestResult = stationLog.TestResult,
                                    StationName = station.StationName
                                });
                                // Each station with a record adds one line of name, result and
                                // time. A station with no record adds no line, even though it
                                // still flips the verdict.
                                checkList.Add(station.StationName + ":" + stationLog.TestResult + " - " + stationLog.StartTime);
                            }
                        }
                    }
                    catch (MySqlException ex)
                    {
                        returnResult.Message = ex.Message;
                        Logs.WriteErrorLog(ex);
                        return returnResult;
                    }
                }
                qaResultVM.ProductNumbers = number;
                qaResultVM.TestResult = testResult;
                // The lines are joined with <br> for HTML display. The result is empty when no
                // station had a record.
                qaResultVM.CheckProc = string.Join("<br>", checkList.ToArray());
                qaResultVM.ProjectID = reqModel.ProjectID;
                // The project and QA station IDs form the same pair that QualityAssuranceSubmit
                // formats into its table name.
                qaResultVM.QAStationID = qastation.StationID;
                qaResponseAjaxSearch.qaResultVM = qaResultVM;
                qaResponseAjaxSearch.QADataSearchList = qADataSearches;
                returnResult.Data = qaResponseAjaxSearch;
                returnResult.Status = 200;
            }
            catch (CustomException ex)
            {
                returnResult.Message = ex.Message;
            }
            catch (Exception ex)
            {
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            return returnResult;
        }

        #endregion

        #region QualityAssuranceSubmit

        /// <summary>
        /// 品质确认Submit
        /// </summary>
        /// <param name="reqModel"></param>
        public static ReturnResult<object> QualityAssuranceSubmit(RequestQASubmit reqModel, int userID)
        {
            ReturnResult<object> returnResult = new ReturnResult<object>();
            try
            {
                int total = 0;
                int totalToday = 0;
                int affectedRows = 0;
                ResponseQASubmit qaSubmit = new ResponseQASubmit();
                // The time written is the server's current time, not a time supplied by the
                // request. The serial, verdict and check text come from the request.
                TBL_QA_TestLog qa_testlog = new TBL_QA_TestLog()
                {
                    UserID = userID,
                    StartTime = DateTime.Now,
                    DUT_SN = reqModel.NumberSubmit,
                    TestResult = reqModel.QA_TestResultSubmit,
                    QA_FlowLog = reqModel.QA_CheckProcSubmit
                };
                // QA_CheckResult is "OK" or "NG", with any remarks added after a colon. For
                // example, a fail with the remarks "scratch" stores "NG:scratch".
                if (reqModel.QA_TestResultSubmit)
                    qa_testlog.QA_CheckResult = "OK";
                else
                    qa_testlog.QA_CheckResult = "NG";
                if (!String.IsNullOrEmpty(reqModel.QARemarks))
                {
                    qa_testlog.QA_CheckResult += ":" + reqModel.QARemarks;
                }
                // The target table comes straight from the request's project and QA station IDs.
                // No cache check is made on them here.
                string tableName = string.Format(TestLogTbName, reqModel.QA_ProjectID, reqModel.QA_QAStationID);
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into " + tableName + "(");
                // The column list and the value list are both built from this one property array.
                // Because both walks skip the same non-writable properties, the columns and the
                // @parameters stay in the same order. Every writable property of TBL_QA_TestLog
                // must therefore exist as a column.
                PropertyInfo[] properties = qa_testlog.GetType().GetProperties();
                List<MySqlParameter> parms = new List<MySqlParameter>();
                foreach (PropertyInfo property in properties)
                {
                    if (!property.CanWrite)
                        continue;
                    strSql.Append(property.Name + ",");
                }
                // Removes the trailing comma left by the column loop. This assumes at least one
                // writable property.
                strSql.Remove(strSql.Length - 1, 1);
                strSql.Append(" ) values (");
                foreach (PropertyInfo property in properties)
                {
                    if (!property.CanWrite)
                        continue;
                    strSql.Append("@" + property.Name + ",");
                    parms.Add(new MySqlParameter("@" + property.Name, property.GetValue(qa_testlog)));
                }
                strSql.Remove(strSql.Length - 1, 1);
                // The appended identity select returns a result set, but ExecuteNonQuery discards
                // it and returns only the rows affected by the insert.
                strSql.Append(");select @@IDENTITY");
                string connectionString = Users.GerOnUserCofin();
                using (MySqlConnection connection = new MySqlConnection(connectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        try
                        {
                            if (connection.State != ConnectionState.Open)
                                connection.Open();
                            cmd.Connection = connection;
                            cmd.CommandText = strSql.ToString();
                            cmd.CommandType = CommandType.Text;
                            if (parms != null)
                            {
                                foreach (MySqlParameter parm in parms)
                                {
                                    // Null property values are replaced with DBNull so they are
                                    // sent as SQL NULL rather than causing a failure when the
                                    // command binds them.
                                    if ((parm.Direction == ParameterDirection.InputOutput || parm.Direction == ParameterDirection.Input) &&
                                                              (parm.Value == null))
                                    {
                                        parm.Value = DBNull.Value;
                                    }
                                    cmd.Parameters.Add(parm);
                                }
                            }
                            affectedRows = cmd.ExecuteNonQuery();
                            // The insert parameters are cleared so the count queries that reuse
                            // this command run without them.
                            cmd.Parameters.Clear();
                            // Counts all rows in the QA table, including the row just inserted.
                            cmd.CommandText = "select COUNT(*) FROM " + tableName;
                            object obj = cmd.ExecuteScalar();
                            if (Object.Equals(obj, null) || Object.Equals(obj, DBNull.Value))
                            {
                            }
                            else
                            {
                                total = int.Parse(obj.ToString());
                            }
                            // Counts the rows whose StartTime falls on the current calendar day,
                            // using the same TO_DAYS test as the date filters above.
                            cmd.CommandText = "select COUNT(*) FROM " + tableName + " WHERE TO_DAYS('" + DateTime.Now.ToString("yyyy-MM-dd 00:00:00") + "')=TO_DAYS(StartTime)";
                            obj = cmd.ExecuteScalar();
                            if (Object.Equals(obj, null) || Object.Equals(obj, DBNull.Value))
                            {
                            }
                            else
                            {
                                totalToday = int.Parse(obj.ToString());
                            }
                        }
                        catch (MySqlException ex)
                        {
                            // The MySQL message is kept, but Data is still filled below. If the
                            // insert succeeded and only a count failed, Status still becomes 200
                            // alongside the message.
                            returnResult.Message = ex.Message;
                        }
                    }
                }
                qaSubmit.Total = total;
                qaSubmit.TotalToday = totalToday;
                returnResult.Data = qaSubmit;
                // Success depends only on the insert having affected a row. The count values play
                // no part.
                if (affectedRows > 0)
                {
                    returnResult.Status = 200;
                }
            }
            catch (CustomException ex)
            {
                returnResult.Message = ex.Message;
            }
            catch (Exception ex)
            {
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            return returnResult;
        }

        #endregion

        #region QALogSearch

        /// <summary>
        /// QA日志搜素
        /// </summary>
        /// <param name="reqModel"></param>
        public static ReturnResult<object> QALogSearch(RequestQALogSearch reqModel, List<TBL_Project> cacheUserProject, List<TBL_StationList> cacheUserStation)
        {
            ReturnResult<object> returnResult = new ReturnResult<object>();

            try
            {
                TBL_Project project = cacheUserProject.SingleOrDefault(x => x.ProjectID == reqModel.ProjectID);
                if (project == null)
                {
                    returnResult.Message = "无效或不存在的机型";
                    return returnResult;
                }
                // The log is read from the first QA-type station of the project in cache order.
                TBL_StationList station = cacheUserStation.Where(x => x.ProjectID == reqModel.ProjectID
                   && x.StationType == StationType.QA.GetEnumDesc()).FirstOrDefault();
                if (station == null)
                {
                    returnResult.Message = "该机型暂无QA站";
                    return returnResult;
                }
                List<ResponseQALogSearch> QADataSearchList = new List<ResponseQALogSearch>();
                List<string> whereList = new List<string>();
                DateTime sDate = reqModel.StartDate ?? DateTime.Now;
                string S_Date = sDate.ToString("yyyy-MM-dd 00:00:00");
                DateTime eDate = reqModel.EndDate ?? DateTime.Now; eDate = eDate.AddDays(1);
                string E_Date = eDate.ToString("yyyy-MM-dd 00:00:00");
                // With both dates the upper bound is inclusive (<=) against 00:00:00 of the day
                // after EndDate. So a row stamped exactly at that midnight is included, unlike
                // GetTestLogDateList's strict bound.
                if (reqModel.StartDate != null && reqModel.EndDate != null)
                {
                    if (reqModel.StartDate > reqModel.EndDate)
                    {
                        // The reversed-range check happens only when both dates are given. The
                        // CustomException is turned into the response message by the catch below.
                        throw new CustomException("结束时间必须早于开始时间");
                    }
                    whereList.Add(string.Format("(DATE_FORMAT(StartTime, '%Y-%m-%d %H:%i:%s') >='{0}')", S_Date));
                    whereList.Add(string.Format("(DATE_FORMAT(StartTime, '%Y-%m-%d %H:%i:%s') <='{0}')", E_Date));
                }
                else if (reqModel.StartDate != null)
                {
                    // With one date given, the filter keeps only that calendar day, as in
                    // GetTestLogDateList.
                    whereList.Add(string.Format("TO_DAYS('{0}')=TO_DAYS(StartTime)", S_Date));
                }
                else if (reqModel.EndDate != null)
                {
                    whereList.Add(string.Format("TO_DAYS('{0}')=TO_DAYS(StartTime)", reqModel.EndDate.Value.ToString("yyyy-MM-dd 00:00:00")));
                }
                string sqlWhere = "";
                // With no dates, no WHERE clause is added and the whole QA table is returned
                // without paging.
                if (whereList.Count > 0)
                {
                    sqlWhere = " where " + string.Join(" AND ", whereList.ToArray()) + ";";
                }
                //获取连接串
                string connectionString = Users.GerOnUserCofin();
                using (MySqlConnection connection = new MySqlConnection(connectionString))
                {
                    DataSet ds = new DataSet();
                    try
                    {
                        StringBuilder strSql = new StringBuilder();
                        connection.Open();
                        string tableName = string.Format(TestLogTbName, reqModel.ProjectID, station.StationID);
                        strSql.Append("select * from " + tableName);
                        if (!String.IsNullOrEmpty(sqlWhere))
                        {
                            strSql.Append(sqlWhere);
                        }
                        MySqlDataAdapter comm = new MySqlDataAdapter(strSql.ToString(), connection);
                        comm.Fill(ds, "ds");
                        DALHelperCustom<ResponseQALogSearch> dal = new DALHelperCustom<ResponseQALogSearch>();
                        var listqa = dal.DataRowToModels(ds.Tables[0]);
                        foreach (ResponseQALogSearch item in listqa)
                        {
                            // Only the time, check result and serial are copied out, so other
                            // columns read by select * are dropped.
                            QADataSearchList.Add(new ResponseQALogSearch
                            {
                                StartTime = item.StartTime == null ? "" : item.StartTime,
                                QA_CheckResult = item.QA_CheckResult,
                                DUT_SN = item.DUT_SN
                            });
                        }
                    }
                    catch (MySqlException ex)
                    {
                        // MySQL errors return the generic message and are logged, rather than
                        // exposing the MySQL text as GetTestLogList does.
                        returnResult.Message = "网络系统繁忙，请稍候再试!";
                        Logs.WriteErrorLog(ex);
                        return returnResult;
                    }
                    returnResult.Data = QADataSearchList;
                    returnResult.Status = 200;
                }
            }
            catch (CustomException ex)
            {
                returnResult.Message = ex.Message;
            }
            catch (Exception ex)
            {
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            return returnResult;
        }

        #endregion

        /// <summary>
        /// 今日产出
        /// </summary>
        /// <param name="pid">项目ID</param>
        /// <param name="oid">订单ID</param>
        /// <param name="cacheUserProject">项目</param>
        /// <param name="cacheUserStation">站别</param>
        /// <param name="cacheUserOrder">订单</param>
        /// <returns></returns>
        public static ReturnResult<object> EveryDaySearch(int pid, int oid, List<TBL_Project> cacheUserProject, List<TBL_StationList> cacheUserStation, List<TBL_Orders> cacheUserOrder, string connectionString)
        {
            // Uses the connection string passed in by the caller rather than fetching one itself.
            var returnResult = new ReturnResult<object>();
            try
            {
                TBL_Project project = cacheUserProject.SingleOrDefault(x => x.ProjectID == pid);
                if (project == null)
                {
                    returnResult.Message = "无效或不存在的机型";
                    return returnResult;
                }
                // The order must belong to the project, matched through its ProductID, or the
                // method stops with a message.
                TBL_Orders order = cacheUserOrder.SingleOrDefault(x => x.ProductID == pid && x.OrderID == oid);
                if (order == null)
                {
                    returnResult.Message = "无效或不存在的订单";
                    return returnResult;
                }

                ResponseEveryDaySearch responseEveryDay = new ResponseEveryDaySearch()
                {
                    ProjectName = project.ProjectName,
                    OrderNo = order.OrderNo,
                    OrderCount = order.OrderCount,
                    CreateTime = order.CreateTime.ToString("yyyy/MM/dd"),
                    DeliveryTime = order.DeliveryTime.ToString("yyyy/MM/dd")
                };

                //查找站别
                List<TBL_StationList> listst = cacheUserStation.Where(x => x.StationType != StationType.QA.GetEnumDesc()
                        && x.ProjectID == order.ProductID).OrderBy(o => o.ArtworkOrder).ToList();

                DataTable dt = new DataTable("Datas");
                string sql = "";
                var dal = new DALHelperCustom<VM_TBL_CapacityEveryDay>();
                //数据集查询
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    // The range starts by default on the order's creation day, truncated to
                    // midnight by formatting and parsing the date back.
                    DateTime startTime = Convert.ToDateTime(order.CreateTime.ToString("yyyy/MM/dd"));
                    DateTime endTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
                    DataSet ds = new DataSet();
                    MySqlDataAdapter comm = new MySqlDataAdapter();
                    conn.Open();
                    // The earliest production-plan entry for the order, if any, replaces the
                    // creation day as the first column.
                    sql = "SELECT * FROM `TBL_ProductionPlan` WHERE OrderID=" + order.OrderID + " ORDER BY ProductionTime LIMIT 0,1;";
                    comm = new MySqlDataAdapter(sql, conn);
                    comm.Fill(ds, "ds");
                    var startModels = new DALHelperCustom<TBL_ProductionPlan>().DataRowToModels(ds.Tables[0]);
                    if (startModels != null && startModels.Count() > 0)
                    {
                        startTime = startModels.First().ProductionTime;
                    }
                    TimeSpan diffResult = endTime.Subtract(startTime);
                    // cs counts the days from start to today inclusive: a start three days ago
                    // gives Days = 3 and four date columns. A start after today gives no date
                    // columns, and the query window is then empty as well.
                    int cs = diffResult.Days + 1;
                    dt.Columns.Add("测试站", typeof(string));
                    dt.Columns.Add("数据", typeof(string));
                    for (int i = 0; i < cs; i++)
                    {
                        // Column names use the same yyyy/MM/dd format as the grouping keys below.
                        // This lets each group write into its own day column.
                        dt.Columns.Add(startTime.AddDays(i).ToString("yyyy/MM/dd"), typeof(string));
                    }
                    foreach (TBL_StationList item in listst)
                    {
                        sql = "";
                        ds.Clear();
                        string tableName = string.Format(TestLogTbName, item.ProjectID, item.StationID);
                        // Each station gets four rows in this order: total, unique, pass and fail.
                        // Days without tests stay empty in all four.
                        DataRow nRow = dt.NewRow();
                        nRow["测试站"] = item.StationName;
                        nRow["数据"] = "总数";
                        DataRow nRow2 = dt.NewRow();
                        nRow2["测试站"] = item.StationName;
                        nRow2["数据"] = "有效";
                        DataRow nRow3 = dt.NewRow();
                        nRow3["测试站"] = item.StationName;
                        nRow3["数据"] = "PASS";
                        DataRow nRow4 = dt.NewRow();
                        nRow4["测试站"] = item.StationName;
                        nRow4["数据"] = "FALL";

                        // Only rows of this order inside the whole-day window from the start day
                        // through the end of today are read. This window matches the columns
                        // created above.
                        sql = "select DUT_SN,TestResult,StartTime from `" + tableName + "` Where OrderID=" + oid;
                        sql += string.Format(" AND (DATE_FORMAT(StartTime, '%Y-%m-%d %H:%i:%s') >='{0}')", startTime.ToString("yyyy-MM-dd 00:00:00"));
                        sql += string.Format(" AND (DATE_FORMAT(StartTime, '%Y-%m-%d %H:%i:%s') <='{0}')", endTime.ToString("yyyy-MM-dd 23:59:59"));
                        sql += ";";
                        comm = new MySqlDataAdapter(sql, conn);
                        comm.Fill(ds, "ds");
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            var dalvalue = dal.DataRowToModels(ds.Tables[0]);
                            var values = from s in dalvalue
                                          select new
                                          {
                                              StartTime = s.StartTime.ToString("yyyy/MM/dd"),
                                              TestResult = s.TestResult,
                                              DUT_SN = s.DUT_SN,
                                              DataTime = s.StartTime
                                          };
                            // Groups the records by calendar day. Every key falls inside the
                            // window, so it names an existing column.
                            var dateGroups = values.GroupBy(x => x.StartTime).OrderBy(o => o.Key);
                            foreach (var itemG in dateGroups)
                            {
                                // Per day, total counts every record, and unique counts distinct
                                // serials. Pass and fail judge each serial by its latest record
                                // that day. For example, X failing then passing and Y passing give
                                // total 3, unique 2, pass 2 and fail 0.
                                nRow[itemG.Key] = values.Where(x => x.StartTime == itemG.Key).Count();
                                nRow2[itemG.Key] = values.Where(x => x.StartTime == itemG.Key).GroupBy(g => g.DUT_SN).Count();
                                nRow3[itemG.Key] = values.Where(x => x.StartTime == itemG.Key).GroupBy(g => g.DUT_SN).
                                    Select(s => s.OrderByDescending(o => o.DataTime).FirstOrDefault()).Where(x => x.TestResult == true).Count();
                                nRow4[itemG.Key] = values.Where(x => x.StartTime == itemG.Key).GroupBy(g => g.DUT_SN).
                                    Select(s => s.OrderByDescending(o => o.DataTime).FirstOrDefault()).Where(x => x.TestResult == false).Count();
                            }
                        }
                        // All four rows are added even when the station has no records, so every
                        // station appears in the grid.
                        dt.Rows.Add(nRow);
                        dt.Rows.Add(nRow2);
                        dt.Rows.Add(nRow3);
                        dt.Rows.Add(nRow4);
                    }
                }
                // The DataTable is converted through ModelHelper.TableToRow before it is placed in
                // the response.
                var varRowList = ModelHelper.TableToRow(dt);
                responseEveryDay.Rows = varRowList;
                returnResult.Data = responseEveryDay;
                returnResult.Status = 200;
            }
            catch (MySqlException ex)
            {
                // MySQL errors are caught first, logged, and given the generic message.
                // CustomException keeps its own message.
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            catch (CustomException ex)
            {
                returnResult.Message = ex.Message;
            }
            catch (Exception ex)
            {
                returnResult.Message = "网络系统繁忙，请稍候再试!";
                Logs.WriteErrorLog(ex);
            }
            return returnResult;
        }

    }
}

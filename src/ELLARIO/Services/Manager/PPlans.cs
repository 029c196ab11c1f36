/*
 * Builds production-plan views for one internal order from cached project, order, customer and
 * station lists plus the plan rows stored in TBL_ProductionPlan for that internal order. Each
 * method resolves the same chain of records: internal order, then order, then project (matched
 * through the order's ProductID), then customer. The two table-building methods lay the plan rows
 * out in a DataTable. They then flatten it into a list of dictionaries keyed by column name, with
 * every value converted to a string. The first method has stations as rows and dates as columns;
 * the second has dates as rows and stations as columns.
 */
using ELLARIO.Domain.Entities;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.DBUtility.Custom;
using ELLARIO.Services.Tool;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELLARIO.Services.Manager
{
    /// <summary>
    /// 订单信息表 数据访问层
    /// </summary>
    public class PPlans
    {
        /// <summary>
        /// Returns the order header fields together with the raw plan rows for the internal order.
        /// Each Single lookup throws if the cache holds no match or more than one match, so all
        /// four cached lists must contain the linked records.
        /// </summary>
        public static VM_TBL_PPlanInternalDetails GetPPlanInternalDetails(int id, List<TBL_Project> cacheUserProject, List<TBL_OrderInternal> cacheUserOrderInternal, List<TBL_Orders> cacheUserOrder, List<TBL_Customer> cacheUserCustomer)
        {
            VM_TBL_PPlanInternalDetails d = new VM_TBL_PPlanInternalDetails();
            TBL_OrderInternal orderInternalModel = cacheUserOrderInternal.Single(x => x.ID == id);
            TBL_Orders orderModel = cacheUserOrder.Single(x => x.OrderID == orderInternalModel.OrderID);
            TBL_Project projectModel = cacheUserProject.Single(x => x.ProjectID == orderModel.ProductID);
            TBL_Customer customerModel = cacheUserCustomer.Single(x => x.CompanyID == orderModel.CompanyID);

            d.ID = orderInternalModel.ID;
            d.OrderNo = orderModel.OrderNo;
            d.InternalNo = orderInternalModel.InternalNo;
            d.ProjectName = projectModel.ProjectName;
            d.CustomerAbbr = customerModel.CustomerAbbr;
            d.DeliveryTime = orderModel.DeliveryTime;
            // Loads the plan rows whose OrderInternalID equals the given id.
            List<VM_TBL_PPlan> details = new DALHelperCustom<VM_TBL_PPlan>("TBL_ProductionPlan").GetList("OrderInternalID=" + id);
            d.PPlanList = details;

            return d;

        }
        /// <summary>
        /// Returns a grid where each planned station gets a target row and a cumulative row, and
        /// each distinct production time gets its own column.
        /// </summary>
        public static ReturnResult<object> GetPPlanInternalDetails_New(int id, List<TBL_Project> cacheUserProject, List<TBL_OrderInternal> cacheUserOrderInternal, List<TBL_Orders> cacheUserOrder, List<TBL_Customer> cacheUserCustomer, List<TBL_StationList> cacheUserStationList)
        {
            ReturnResult<object> result = new ReturnResult<object>();
            VM_TBL_PPlanInternalDetails d = new VM_TBL_PPlanInternalDetails();
            TBL_OrderInternal orderInternalModel = cacheUserOrderInternal.Single(x => x.ID == id);
            TBL_Orders orderModel = cacheUserOrder.Single(x => x.OrderID == orderInternalModel.OrderID);
            TBL_Project projectModel = cacheUserProject.Single(x => x.ProjectID == orderModel.ProductID);
            TBL_Customer customerModel = cacheUserCustomer.Single(x => x.CompanyID == orderModel.CompanyID);

            d.ID = orderInternalModel.ID;
            d.OrderNo = orderModel.OrderNo;
            d.InternalNo = orderInternalModel.InternalNo;
            d.ProjectName = projectModel.ProjectName;
            d.CustomerAbbr = customerModel.CustomerAbbr;
            d.DeliveryTime = orderModel.DeliveryTime;
            List<VM_TBL_PPlan> details = new DALHelperCustom<VM_TBL_PPlan>("TBL_ProductionPlan").GetList("OrderInternalID=" + id);
            // When no plan rows come back, the result has status 200 and no Data at all, not even
            // the header.
            if (details == null)
            {
                result.Status = 200;
                return result;
            }
            //按照日期分组
            var outProductionTimeGroup = from g in details
                                         group g by g.ProductionTime into tmpTime
                                         select tmpTime;
            var outStationGroup = from g in details
                                  group g by g.StationID into tmpStation
                                  select tmpStation;

            // Restricts the rows to stations that have at least one plan entry.
            HashSet<int> plannedStationIDs = new HashSet<int>(from s in outStationGroup
                                                              select s.Key);

            // This query is deferred and runs again at each foreach. Both passes read the same
            // cache and sort by ArtworkOrder, so the row order built below matches the order used
            // when the cells are filled.
            var stationList = from item in cacheUserStationList
                              where (plannedStationIDs.Contains(item.StationID))
                              orderby item.ArtworkOrder
                              select item;

            DataTable dt = new DataTable("Datas");
            dt.Columns.Add("站", Type.GetType("System.String"));
            dt.Columns.Add("数据", Type.GetType("System.String"));
            //添加行
            foreach (TBL_StationList itemStation in stationList)
            {

                // Single throws if the station cache holds the same StationID twice.
                string st = cacheUserStationList.Single(x => x.StationID == itemStation.StationID).StationName;
                DataRow dr = dt.NewRow();
                dr["站"] = st;
                dr["数据"] = "目标";
                dt.Rows.Add(dr);

                DataRow drSum = dt.NewRow();
                drSum["站"] = st;
                drSum["数据"] = "累计";
                dt.Rows.Add(drSum);

            }
            // rowIndex relies on each station owning two consecutive rows. For example, with
            // stations A and B the rows are A target = 0, A cumulative = 1, B target = 2, B
            // cumulative = 3.
            Int32 rowIndex = 0;
            string columnName = "";
            VM_TBL_PPlan plan = new VM_TBL_PPlan();

            foreach (var item in outProductionTimeGroup)
            {
                //增加列:日期
                columnName = item.Key.ToString("yyyy/MM/dd");
                // Adding a column throws DuplicateNameException if two groups format to the same
                // day, such as two ProductionTime values on one date with different times of day.
                dt.Columns.Add(columnName, Type.GetType("System.String"));
                rowIndex = 0;
                //数据
                foreach (var itemStation in stationList)
                {
                    // SingleOrDefault throws if one station has two plan rows for the same
                    // ProductionTime. An empty string marks a station with no plan on that date.
                    plan = details.SingleOrDefault(x => x.ProductionTime == item.Key && x.StationID == itemStation.StationID);
                    dt.Rows[rowIndex][columnName] = plan == null ? "" : plan.ObjectiveYield.ToString();
                    rowIndex++;

                    // The cumulative row shows the stored ObjectiveYieldTotal rather than a sum
                    // computed here.
                    dt.Rows[rowIndex][columnName] = plan == null ? "" : plan.ObjectiveYieldTotal.ToString();
                    rowIndex++;


                }
            }





            // Converts each row into a dictionary in column order, with DBNull cells becoming
            // empty strings.
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (DataRow dr in dt.Rows)
            {
                Dictionary<string, object> drow = new Dictionary<string, object>();
                for (int i = 0; i < dr.ItemArray.Length; i++)
                {
                    drow.Add(dt.Columns[i].ColumnName, dr[i].ToString());
                }
                list.Add(drow);
            }
            d.rows = list;



            result.Data = d;

            result.Status = 200;
            return result;

        }

        #region 用于新 计划大盘
        /// <summary>
        /// Returns a grid with two rows per production date, "ToDay" and "Total", and one column
        /// per station of the order's project. It also returns the header and a text listing of
        /// those stations.
        /// </summary>
        public static ReturnResult<object> GetPPlanInternalTable(int id, List<TBL_Project> cacheUserProject, List<TBL_OrderInternal> cacheUserOrderInternal, List<TBL_Orders> cacheUserOrder, List<TBL_Customer> cacheUserCustomer, List<TBL_StationList> cacheUserStationList)
        {
            ReturnResult<object> result = new ReturnResult<object>();
            VM_TBL_PPlanInternalDetails d = new VM_TBL_PPlanInternalDetails();
            TBL_OrderInternal orderInternalModel = cacheUserOrderInternal.Single(x => x.ID == id);
            TBL_Orders orderModel = cacheUserOrder.Single(x => x.OrderID == orderInternalModel.OrderID);
            TBL_Project projectModel = cacheUserProject.Single(x => x.ProjectID == orderModel.ProductID);
            TBL_Customer customerModel = cacheUserCustomer.Single(x => x.CompanyID == orderModel.CompanyID);
            d.ID = orderInternalModel.ID;
            d.OrderNo = orderModel.OrderNo;
            d.InternalNo = orderInternalModel.InternalNo;
            d.ProjectName = projectModel.ProjectName;
            d.ProjectID = projectModel.ProjectID;
            d.CustomerAbbr = customerModel.CustomerAbbr;
            // The delivery date is returned as a formatted string instead of the DeliveryTime
            // value the other methods set.
            d.DeliveryTimeStr = orderModel.DeliveryTime.ToString("yyyy/MM/dd");


            // Takes every station of the project, not only the planned ones, so every station gets
            // a column even when it has no plan.
            var stationList = from item in cacheUserStationList
                              where (item.ProjectID == orderModel.ProductID)
                              orderby item.ArtworkOrder
                              select item;

            foreach (TBL_StationList item in stationList)
            {
                // Joins each station's name and description, separated by the HTML em-space
                // entity.
                d.StationText += item.StationName + "-" + item.StationDesc + "&emsp;";

            }
            List<VM_TBL_PPlan> details = new DALHelperCustom<VM_TBL_PPlan>("TBL_ProductionPlan").GetList("OrderInternalID=" + id);
            // Unlike GetPPlanInternalDetails_New, an empty result here still returns the header
            // and station text.
            if (details == null)
            {
                result.Status = 200;
                result.Data = d;
                return result;
            }
            //按照日期分组
            var outProductionTimeGroup = from g in details
                                         orderby g.ProductionTime
                                         group g by g.ProductionTime into tmpTime
                                         select tmpTime;
            // The stations that actually have plan rows drive the cell filling below.
            var outStationGroup = from g in details
                                  group g by g.StationID into tmpStation
                                  select tmpStation;


            DataTable dt = new DataTable("Datas");
            dt.Columns.Add("Type", Type.GetType("System.String"));
            dt.Columns.Add("Date", Type.GetType("System.String"));
            dt.Columns.Add("DataType", Type.GetType("System.String"));

            // Keeps a running total per station name across dates. Station names must be unique,
            // because both the column add and addSum.Add throw on a repeated name.
            Dictionary<string, int> addSum = new Dictionary<string, int>();
            foreach (var itemStation in stationList)
            {

                string columnStationName = cacheUserStationList.Single(x => x.StationID == itemStation.StationID).StationName;
                dt.Columns.Add(columnStationName, Type.GetType("System.String"));
                addSum.Add(columnStationName, 0);

            }


            string dateTimeStr = "";
            VM_TBL_PPlan plan = new VM_TBL_PPlan();
            TBL_StationList stationModel = new TBL_StationList();

            foreach (var item in outProductionTimeGroup)
            {

                dateTimeStr = item.Key.ToString("yyyy/MM/dd");
                DataRow dr = dt.NewRow();
                dr["Date"] = dateTimeStr;
                dr["Type"] = "ToDay";
                dr["DataType"] = "今日";

                DataRow drSum = dt.NewRow();
                // The Total row's Date cell holds the result of StringHelp.GetWeek for the date.
                // If the formatted date does not parse back, the current time is used instead.
                drSum["Date"] = StringHelp.GetWeek(dateTimeStr.ToDateTime() ?? DateTime.Now);
                drSum["Type"] = "Total";
                drSum["DataType"] = "累计";

                foreach (var itemStation in outStationGroup)
                {
                    // Throws if a station with plan rows does not belong to the order's project.
                    stationModel = stationList.Single(x => x.StationID == itemStation.Key);
                    plan = details.SingleOrDefault(x => x.ProductionTime == item.Key && x.StationID == itemStation.Key);
                    // Only positive targets are written and summed, and the Total cell changes
                    // only on those dates. For example, if a station's targets are 10, 0 and 5
                    // over three dates, the ToDay cells read 10, blank, 5 and the Total cells read
                    // 10, blank, 15.
                    if (plan != null && plan.ObjectiveYield > 0)
                    {
                        dr[stationModel.StationName] = plan.ObjectiveYield;
                        addSum[stationModel.StationName] += plan.ObjectiveYield;
                        drSum[stationModel.StationName] = addSum[stationModel.StationName];
                    }

                }

                dt.Rows.Add(dr);
                dt.Rows.Add(drSum);
            }





            // Flattens the table exactly as the method above does, with empty cells becoming empty
            // strings.
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (DataRow dr in dt.Rows)
            {
                Dictionary<string, object> drow = new Dictionary<string, object>();
                for (int i = 0; i < dr.ItemArray.Length; i++)
                {
                    drow.Add(dt.Columns[i].ColumnName, dr[i].ToString());
                }
                list.Add(drow);
            }
            d.rows = list;



            result.Data = d;

            result.Status = 200;
            return result;

        }

        #endregion
    }
}

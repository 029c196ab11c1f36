/*
 * Provides named Redis-backed lookups for reference data through BaseCacheHelpRedis.GetCache: a
 * call returns the cached value for its key, and on a miss it loads the value from the
 * Uts_ManageEntities context, from DALHelperCustom or from a hard-coded list. The value is then
 * stored without an expiry argument. Most cached lists have a matching Clear method that removes
 * the key so the next Get reloads it. Lists tied to the current user's selected database use that
 * database's name plus a suffix as the key, so users who pick the same database share one entry,
 * and these lists return null when Users.GerOnUserCustomer gives no database. Service records are
 * kept as fields of one Redis hash keyed by ServiceID.
 */
using ELLARIO.Domain;
using ELLARIO.Domain.Application;
using ELLARIO.Domain.Entities;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.DBUtility.Custom;
using ELLARIO.Services.Manager;
using ELLARIO.Services.Tool;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ELLARIO.Services.Cache
{
    /// <summary>
    /// 缓存基础操作
    /// </summary>
    public static class CacheHelp
    {

        /// <summary>
        /// ClearSysDBList removes only this key; the connection strings that GetDBCofinStrList
        /// builds from these rows sit under their own key and must be cleared separately.
        /// </summary>
        private static readonly string sysDBListKey = "sysManage_DBList";

        #region 所有数据库
        /// <summary>
        /// 所有数据库
        /// </summary>
        /// <returns></returns>
        public static List<TBL_UTS_Manage_DBList> GetSysDBList()
        {
            // ToList runs inside the using block so the rows are read before the context is
            // disposed; an empty table still gives an empty, non-null list, and that list is
            // cached.
            return BaseCacheHelpRedis.GetCache<List<TBL_UTS_Manage_DBList>>(sysDBListKey, () =>
            {
                var lists = new List<TBL_UTS_Manage_DBList>();
                using (var db = new Uts_ManageEntities())
                {
                    lists = db.TBL_UTS_Manage_DBList.ToList();
                }
                return lists;
            });
        }
        /// <summary>
        /// 清除
        /// </summary>
        public static void ClearSysDBList()
        {
            BaseCacheHelpRedis.ClearCache(sysDBListKey);
        }
        #endregion

        private static readonly string sysCompanyListKey = "sysManage_CompanyList";

        #region 所有公司
        /// <summary>
        /// 所有公司
        /// </summary>
        /// <returns></returns>
        public static List<TBL_UTS_Manage_Company> GetCompanyList()
        {
            // The company table is read in full once and then served from Redis until
            // ClearCompanyList removes the key.
            return BaseCacheHelpRedis.GetCache(sysCompanyListKey, () =>
            {
                var lists = new List<TBL_UTS_Manage_Company>();
                using (var db = new Uts_ManageEntities())
                {
                    lists = db.TBL_UTS_Manage_Company.ToList();
                }
                return lists;
            });
        }
        /// <summary>
        /// 清除
        /// </summary>
        public static void ClearCompanyList()
        {
            BaseCacheHelpRedis.ClearCache(sysCompanyListKey);
        }
        #endregion
        private static readonly string sysUserAuthListKey = "sysManage_UserAuthList";

        #region 所有用户操作
        /// <summary>
        /// 所有用户操作
        /// </summary>
        /// <returns></returns>
        public static List<TBL_UTS_Manage_UserAuth_Operation> GetUserAuthList()
        {
            // Every row of the user-operation table is cached as one value, so later changes to
            // any row are served from the cached copy until ClearUserAuthList removes the key.
            return BaseCacheHelpRedis.GetCache<List<TBL_UTS_Manage_UserAuth_Operation>>(sysUserAuthListKey, () =>
            {
                var lists = new List<TBL_UTS_Manage_UserAuth_Operation>();
                using (var db = new Uts_ManageEntities())
                {
                    lists = db.TBL_UTS_Manage_UserAuth_Operation.ToList();
                }
                return lists;
            });
        }
        /// <summary>
        /// 清除
        /// </summary>
        public static void ClearUserAuthList()
        {
            BaseCacheHelpRedis.ClearCache(sysUserAuthListKey);
        }
        #endregion

        private static readonly string sysDBCofinStrListKey = "sysManage_DBCofinStrList";

        #region 数据库连接字符串集合
        /// <summary>
        /// 数据库连接字符串集合
        /// </summary>
        /// <returns></returns>
        public static List<DBCofinStrModel> GetDBCofinStrList()
        {
            // Builds one MySQL connection string per database row. Server and port come from the
            // DBServer and DBPort settings and are the same for every row, while database name,
            // user and password come from the row. For example, two rows give two DBCofinStrModel
            // entries, each with its row's DatabaseID as ID. The rows come through GetSysDBList,
            // so they may be a cached copy.
            return BaseCacheHelpRedis.GetCache(sysDBCofinStrListKey, () =>
            {
                var lists = CacheHelp.GetSysDBList();
                string server = ConfigHelper.GetConfigString("DBServer");
                string DBPort = ConfigHelper.GetConfigString("DBPort");
                List<DBCofinStrModel> models = new List<DBCofinStrModel>();
                foreach (var item in lists)
                {
                    // ushort.Parse throws when DBPort is missing or not a whole number from 0 to
                    // 65535, and the exception propagates before anything is cached.
                    var builder = new MySqlConnectionStringBuilder()
                    {
                        Server = server,
                        Database = item.DatabaseName,
                        UserID = item.DatabaseUser,
                        Password = item.DatabasePassword,
                        Port = ushort.Parse(DBPort),
                        Pooling = true
                    };
                    var cofinStr = builder.ConnectionString;
                    models.Add(new DBCofinStrModel()
                    {
                        ID = item.DatabaseID,
                        CofinStr = cofinStr
                    });
                }
                return models;
            });
        }

        /// <summary>
        /// 清除
        /// </summary>
        public static void ClearSysDBListDBCofinStrList()
        {
            BaseCacheHelpRedis.ClearCache(sysDBCofinStrListKey);
        }
        #endregion
        private static readonly string sysSearchKeyKey = "sysManage_SearchKeyList";

        #region 搜客户
        /// <summary>
        /// 搜客户
        /// </summary>
        /// <returns></returns>
        public static List<TBL_UTS_Manage_SearchKey> GetSearchKeyList()
        {
            return BaseCacheHelpRedis.GetCache(sysSearchKeyKey, () =>
            {
                var lists = new List<TBL_UTS_Manage_SearchKey>();
                using (var db = new Uts_ManageEntities())
                {
                    lists = db.TBL_UTS_Manage_SearchKey.ToList();
                }
                return lists;
            });
        }
        /// <summary>
        /// 清除
        /// </summary>
        public static void ClearSearchKeyList()
        {
            BaseCacheHelpRedis.ClearCache(sysSearchKeyKey);
        }
        #endregion

        private static readonly string sysCurrencyListKey = "sysManage_CurrencyList";
        #region 币种列表
        /// <summary>
        /// 币种列表
        /// </summary>
        /// <returns></returns>
        public static List<Sys_Currency> GetSysCurrencyList()
        {
            // The currency list is built in memory with five fixed entries and never touches a
            // database; it is still cached under sysCurrencyListKey, and no method here clears
            // that key.
            return BaseCacheHelpRedis.GetCache(sysCurrencyListKey, () =>
           {
               var lists = new List<Sys_Currency>();
               lists.Add(new Sys_Currency() { CurrencyName = "人民币", Currency = "CNY", CurrencySymbol = "¥" });
               lists.Add(new Sys_Currency() { CurrencyName = "美元", Currency = "USD", CurrencySymbol = "$" });
               lists.Add(new Sys_Currency() { CurrencyName = "欧元", Currency = "EUR", CurrencySymbol = "€" });
               lists.Add(new Sys_Currency() { CurrencyName = "日元", Currency = "JPY", CurrencySymbol = "￥" });
               lists.Add(new Sys_Currency() { CurrencyName = "新台币", Currency = "TWD", CurrencySymbol = "NT" });
               return lists;
           });
        }
        #endregion


        #region 用户操作
        //用户操作
        private static readonly string sysUserOperationKey = "UserOperation_";

        /// <summary>
        /// 设置用户操作数据库ID
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="dbID"></param>
        /// <returns></returns>
        public static int GetUserOperation(string userName, int dbID = 0)
        {
            // A dbID of 0 means read. On a miss the loader returns that 0, which as an int is
            // never null, so 0 is written under the key and returned. Any other dbID overwrites
            // the key through SetCache and is returned straight away. For example, user name u1
            // with dbID 5 stores 5 under UserOperation_u1, and a later call with dbID 0 returns 5.
            if (dbID == 0)
            {
                return BaseCacheHelpRedis.GetCache(sysUserOperationKey + userName, () => dbID);
            }
            else
            {
                BaseCacheHelpRedis.SetCache(sysUserOperationKey + userName, () => dbID);
                return dbID;
            }
        }
        #endregion

        #region 用户数据库客户


        /// <summary>
        /// This is only a suffix: the full key is the selected database name plus this text, so db1
        /// gives db1_CustomerList.
        /// </summary>
        private static readonly string userDBCustomerListKey = "_CustomerList";
        /// <summary>
        /// 当前用户选中的数据库客户
        /// </summary>
        public static List<TBL_Customer> GetUserDBCustomerList()
        {
            // GerOnUserCustomer supplies the current user's selected database; when it gives null,
            // nothing is read or cached and the caller gets null.
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                string key = tbldb.DatabaseName + userDBCustomerListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    // DALHelperCustom is given only the table name; the database name goes into
                    // the cache key, not into this call.
                    var model = new DALHelperCustom<TBL_Customer>("TBL_Customer").GetList();
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 清除当前用户选中的数据库客户
        /// </summary>
        public static void ClearUserDBCustomerList()
        {
            // Only the entry for the currently selected database is removed; entries for other
            // databases stay.
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBCustomerListKey);
            }
        }
        #endregion
        #region 用户数据库项目

        private static readonly string userDBProjectListKey = "_ProjectList";
        /// <summary>
        /// 当前用户选中的数据库项目
        /// </summary>
        public static List<TBL_Project> GetUserDBProjectList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                string key = tbldb.DatabaseName + userDBProjectListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    var model = new DALHelperCustom<TBL_Project>("TBL_Project").GetList();
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 清除当前用户选中的数据库项目
        /// </summary>
        public static void ClearUserDBProjectList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBProjectListKey);
            }
        }
        #endregion
        #region 用户数据库产线

        private static readonly string userDBPLineListKey = "_PLineList";
        /// <summary>
        /// 当前用户选中的数据库产线
        /// </summary>
        public static List<TBL_ProductionLine> GetUserDBPLineList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                string key = tbldb.DatabaseName + userDBPLineListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    var model = new DALHelperCustom<TBL_ProductionLine>("TBL_ProductionLine").GetList();
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 清除当前用户选中的数据库产线
        /// </summary>
        public static void ClearUserDBPLineList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBPLineListKey);
            }
        }
        #endregion 

        #region 用户数据库订单

        private static readonly string userDBOrderListKey = "_OrderList";
        /// <summary>
        /// 当前用户选中的数据库订单
        /// </summary>
        public static List<TBL_Orders> GetUserDBOrderList(string dbName = null)//string dbName 传dbName用是喂数据用的，传大数据库的dbname
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                // When dbName is given, it replaces only the database part of the key, so the
                // loaded list is stored under that name. The loader is the same either way, and a
                // selected database is still required even when dbName is passed.
                string key = (dbName ?? tbldb.DatabaseName) + userDBOrderListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    var model = new DALHelperCustom<TBL_Orders>("TBL_Orders").GetList();
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 清除当前用户选中的数据库订单
        /// </summary>
        public static void ClearUserDBOrderList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                // Uses the selected database name only, so an entry stored under a dbName passed
                // to GetUserDBOrderList is not removed here.
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBOrderListKey);
            }
        }
        #endregion

        #region 用户数据的站位列表
        private static readonly string userDBStationListKey = "_StationList";
        /// <summary>
        /// 当前用户选中的数据库站位列表
        /// </summary>
        public static List<TBL_StationList> GetUserDBStationList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                string key = tbldb.DatabaseName + userDBStationListKey;
                // This overload and the HttpContext one share the same key, and both sort by
                // ArtworkOrder.
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    //艺道序
                    var model = new DALHelperCustom<TBL_StationList>("TBL_StationList").GetList()?.OrderBy(x => x.ArtworkOrder).ToList();
                    // model is null when GetList returns null, because ?. skips the sort; GetCache
                    // does not store null, so the next call reads the table again.
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 当前用户选中的数据库站位列表
        /// </summary>
        /// HttpContext context //HttpContext.Current 在 新线程会启动丢失掉
        /// 主要用在HttpContext.Current 丢失情况(导出EXCEL使用ERP库匹配数据)
        public static List<TBL_StationList> GetUserDBStationList(HttpContext context)
        {
            // Only the database lookup differs: the selected database is taken from the given
            // context instead of the ambient one.
            var tbldb = Users.GerOnUserCustomer(context);
            if (tbldb != null)
            {
                string key = tbldb.DatabaseName + userDBStationListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    var model = new DALHelperCustom<TBL_StationList>("TBL_StationList").GetList()?.OrderBy(x => x.ArtworkOrder).ToList();
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 清除当前用户选中的数据库站位列表
        /// </summary>
        public static void ClearUserDBStationList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBStationListKey);
            }
        }
        #endregion

        #region 用户数据的内部订单列表
        private static readonly string userDBOrderInternalListKey = "_OrderInternalList";
        /// <summary>
        /// 当前用户选中的数据库内部订单
        /// </summary>
        public static List<TBL_OrderInternal> GetUserDBOrderInternalList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                string key = tbldb.DatabaseName + userDBOrderInternalListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    var model = new DALHelperCustom<TBL_OrderInternal>("TBL_OrderInternal").GetList();
                    return model;
                });
            }
            else
                return null;
        }
        /// <summary>
        /// 清除当前用户选中的数据库内部订单
        /// </summary>
        public static void ClearUserDBOrderInternalList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBOrderInternalListKey);
            }
        }
        #endregion

        #region 用户数据的SNRULES列表
        private static readonly string userDBSnRulesListKey = "_SnRulesList";
        /// <summary>
        /// 当前用户选中的数据库SN规则列表
        /// </summary>
        public static List<TBL_SnRules> GetUserDBSnRulesList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                // Like the other per-database lists, the SN rule list is loaded once per database
                // name and shared by every user who selects that database.
                string key = tbldb.DatabaseName + userDBSnRulesListKey;
                return BaseCacheHelpRedis.GetCache(key, () =>
                {
                    var model = new DALHelperCustom<TBL_SnRules>("TBL_SnRules").GetList();
                    return model;
                });
            }
            else
                return null;
        }

        /// <summary>
        /// 清除当前用户选中的数据库SN规则列表
        /// </summary>
        public static void ClearUserDBSnRulesList()
        {
            var tbldb = Users.GerOnUserCustomer();
            if (tbldb != null)
            {
                BaseCacheHelpRedis.ClearCache(tbldb.DatabaseName + userDBSnRulesListKey);
            }
        }
        #endregion

        /// <summary>
        /// Unlike the list keys, this one names a Redis hash: each field is a ServiceID as text,
        /// and each value is one service record.
        /// </summary>
        private static readonly string sysServiceListKey = "sysManage_Hash_ServiceList";

        #region 获取服务序号模型
        /// <summary>
        /// 获取服务序号模型
        /// </summary>
        /// <returns></returns>
        public static TBL_UTS_Manage_DataServiceList GetHashService(int sid)
        {
            // Looks up one hash field, sid as a string, and on a miss loads the row and writes it
            // into that field. SingleOrDefault gives null when no row matches, in which case
            // nothing is stored and null is returned; it throws when more than one row has that
            // ServiceID.
            return BaseCacheHelpRedis.GetHashCache(sysServiceListKey, sid.ToString(), () =>
            {
                TBL_UTS_Manage_DataServiceList model = new TBL_UTS_Manage_DataServiceList();
                using (var db = new Uts_ManageEntities())
                {
                    model = db.TBL_UTS_Manage_DataServiceList.SingleOrDefault(x => x.ServiceID == sid);
                }
                return model;
            });
        }
        /// <summary>
        /// 设置服务序号模型
        /// </summary>
        public static void SetHashService(TBL_UTS_Manage_DataServiceList model)
        {
            // The field name is the record's own ServiceID, so it lands on the same field that
            // GetHashService reads for that id.
            BaseCacheHelpRedis.SetHashCache(sysServiceListKey, model.ServiceID.ToString(), model);
        }
        /// <summary>
        /// 获取服序号列表
        /// </summary>
        public static List<TBL_UTS_Manage_DataServiceList> GetHashServiceList()
        {
            List<TBL_UTS_Manage_DataServiceList> lists = new List<TBL_UTS_Manage_DataServiceList>();
            // The check is on the whole hash key, so once any field exists, for example after one
            // GetHashService call, the list comes only from the hash and holds just the fields
            // written so far.
            if (BaseCacheHelpRedis.CheckKey(sysServiceListKey))
            {
                // Values are sorted by ServiceID because the dictionary read from the hash has no
                // set order, which makes this branch match the order of the database branch.
                lists = BaseCacheHelpRedis.GetHashAllCache<TBL_UTS_Manage_DataServiceList>(sysServiceListKey).Values.OrderBy(x => x.ServiceID).ToList();
            }
            else
            {
                using (var db = new Uts_ManageEntities())
                {
                    lists = db.TBL_UTS_Manage_DataServiceList.OrderBy(x => x.ServiceID).ToList();
                    // ToDictionary throws ArgumentException on a repeated ServiceID before
                    // anything is written; otherwise the whole table goes into the hash through
                    // one SetHashCache call.
                    var dicValue = lists.ToDictionary(key => key.ServiceID.ToString(), value => value);
                    BaseCacheHelpRedis.SetHashCache(sysServiceListKey, dicValue);
                }
            }
            return lists;
        }
        #endregion
    }
}

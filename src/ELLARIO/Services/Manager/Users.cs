/*
 * Works out which managed database the signed-in user is working on and which connection string to
 * use, and creates users along with their database permissions. Each user's permission list is
 * cached under a key built from the user ID. The current database choice comes from
 * CacheHelp.GetUserOperation for the user name and is matched against the cached database list or
 * the cached connection-string list. AddUser validates the form, saves the user, saves one
 * permission row per selected database, then calls CacheHelp.ClearUserAuthList.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Web;
using ELLARIO.Domain.Application;
using ELLARIO.Domain.Entities;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Extensions;
using System.Configuration;
using System.Web.Mvc;
using System.Text.RegularExpressions;
namespace ELLARIO.Services.Manager
{
    public class Users
    {
        /// <summary>
        /// These properties call CacheHelp on every access, so each lookup reads whatever the cache
        /// holds at that moment.
        /// </summary>
        private static List<TBL_UTS_Manage_DBList> cacheSysDBList
        {
            get { return CacheHelp.GetSysDBList(); }
        }
        private static List<DBCofinStrModel> cacheSysDBCofinStrList
        {
            get { return CacheHelp.GetDBCofinStrList(); }
        }
        /// <summary>
        /// This is the current user from UserLoginHelper; it must not be null when the
        /// parameterless lookups below read its UserName.
        /// </summary>
        private static TBL_UTS_Manage_User Umodel
        {
            get { return UserLoginHelper.CurrentUser(); }
        }
        /// <summary>
        /// 获取单前登录操作者权限
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns></returns>
        public static List<TBL_UTS_Manage_UserAuth_Operation> GerOnUserAuthList(int userID)
        {
            // There is one cache entry per user ID; for example, user 7 uses the key
            // OnUserAuthListCashRa-7.
            string cacheKey = "OnUserAuthListCashRa-" + userID.ToString();
            if (cacheKey.CheckCache())
            {
                var data = cacheKey.GetCache<List<TBL_UTS_Manage_UserAuth_Operation>>();
               return data;
            }
            else
            {
                var ndb = new Uts_ManageEntities();
                var Auth = ndb.TBL_UTS_Manage_UserAuth_Operation.Where(a => a.UserID == userID).ToList();
                // ToList has already run the query, so the list remains usable after the context
                // is disposed.
                ndb.Dispose();
                // Only non-empty results are cached. A user with no permission rows gets null and
                // is queried again on every call.
                if (Auth != null && Auth.Count() > 0)
                {
                    cacheKey.SetCache(Auth);
                    return Auth;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取单前登录操作者操作的数据库
        /// </summary>
        /// <param name="onUserID">登录操作者ID</param>
        /// <returns></returns>
        public static TBL_UTS_Manage_UserAuth_Operation GerOnUserAuth(int onUserID)
        {
            string cacheKey = "UserCustomerCashRa-" + onUserID.ToString();
            if (cacheKey.CheckCache())
            {
                // The UserCustomerCashRa- entry holds the chosen database ID as an int. Without
                // that entry the method returns null even when permissions exist.
                var dataID = cacheKey.GetCache<int>();
                var data = GerOnUserAuthList(onUserID);
                if (data != null && data.Count() > 0)
                {
                    // Returns null when the user has no permission for the chosen database.
                    // SingleOrDefault throws if two rows share this user and database ID.
                    return data.SingleOrDefault(x => x.UserID == onUserID && x.DatabaseID == dataID);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static TBL_UTS_Manage_DBList GerOnUserCustomer()
        {
            // GetUserOperation is called with the user name and 0, and a result of 0 is treated as
            // no database chosen.
            int onCustomer = CacheHelp.GetUserOperation(Umodel.UserName, 0);
            if (onCustomer != 0)
            {
                return cacheSysDBList.SingleOrDefault(x => x.DatabaseID == onCustomer);
            }
            else
                return null;
        }
        public static TBL_UTS_Manage_DBList GerOnUserCustomer(HttpContext context)
        {
            // Same lookup as the parameterless overload, but the user comes from
            // UserLoginHelper.CurrentUserAsync with the given context; this local variable hides
            // the static Umodel property.
            var Umodel = UserLoginHelper.CurrentUserAsync(context);
            int onCustomer = CacheHelp.GetUserOperation(Umodel.UserName, 0);
            if (onCustomer != 0)
            {
                return cacheSysDBList.SingleOrDefault(x => x.DatabaseID == onCustomer);
            }
            else
                return null;
        }

        public static DBCofinStrModel GerOnUserDBCofinStr()
        {
            int onCustomer = CacheHelp.GetUserOperation(Umodel.UserName, 0);
            if (onCustomer != 0)
            {
                // Here the chosen number is compared with ID in the connection-string list, while
                // GerOnUserCustomer compares the same number with DatabaseID.
                return cacheSysDBCofinStrList.SingleOrDefault(x => x.ID == onCustomer);
            }
            else
                return null;
        }
        public static DBCofinStrModel GerOnUserDBCofinStr(HttpContext context)
        {
            var Umodel = UserLoginHelper.CurrentUserAsync(context);
            int onCustomer = CacheHelp.GetUserOperation(Umodel.UserName, 0);
            if (onCustomer != 0)
            {
                return cacheSysDBCofinStrList.SingleOrDefault(x => x.ID == onCustomer);
            }
            else
                return null;
        }
        public static string GerOnUserCofin()
        {
            // The null-conditional operator turns a missing entry into a null string, which leads
            // to the configured fallback.
            string cofinStr = GerOnUserDBCofinStr()?.CofinStr;
            if (!string.IsNullOrEmpty(cofinStr))
            {
                return cofinStr;
            }
            else
            {
                // Uts_Manage must be present in connectionStrings. If it is missing, the indexer
                // returns null and reading ConnectionString throws.
                return ConfigurationManager.ConnectionStrings["Uts_Manage"].ConnectionString;
            }
        }
        public static string GerOnUserCofin(HttpContext context)
        {
            string cofinStr = GerOnUserDBCofinStr(context)?.CofinStr;
            if (!string.IsNullOrEmpty(cofinStr))
            {
                return cofinStr;
            }
            else
            {
                return ConfigurationManager.ConnectionStrings["Uts_Manage"].ConnectionString;
            }
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="fc">表单集合</param>
        /// <param name="entity">用户实体</param>
        /// <returns></returns>
        public static ReturnResult AddUser(FormCollection fc, TBL_UTS_Manage_User entity)
        {
            ReturnResult result = new ReturnResult();
            try
            {
                // The confirmation is compared with entity.Password before hashing, so both are
                // still plain text at this point.
                string password = fc["confirmpassword"];
                string[] haveDBName = new string[] { };
                if (!string.IsNullOrEmpty(fc["haveDBName"]))
                {
                    // haveDBName holds comma-separated database IDs; for example, "3,5" produces
                    // two permission rows.
                    haveDBName = fc["haveDBName"].Split(',');
                }
                if (string.IsNullOrEmpty(entity.Password))
                    throw new CustomException("登录密码不能为空");
                if (string.IsNullOrEmpty(password))
                    throw new CustomException("确认登录密码不能为空");
                if (password != entity.Password)
                    throw new CustomException("登录密码与确认登录密码不一致");
                // User names may contain only ASCII letters, digits and underscores, up to 20
                // characters. A null name makes IsMatch throw, which ends in the generic catch.
                Regex rx = new Regex(@"^[A-Za-z0-9_]+$");
                if (!rx.IsMatch(entity.UserName))
                    throw new CustomException("会员编号只能为字母、数字和下划线");
                if (entity.UserName.Length > 20)
                    throw new CustomException("会员编号长度超过20个字符");
                using (var ndb = new Uts_ManageEntities())
                {
                    if (ndb.TBL_UTS_Manage_User.Where(x => x.UserName == entity.UserName.Trim()).Count() > 0)
                        throw new CustomException("用户名已被使用");
                    entity.IsValid = true;
                    entity.IsAdmin = false;
                    // The stored password is MD5 applied twice, so any comparison against it must
                    // hash its input the same way.
                    entity.Password = entity.Password.ToMD5().ToMD5();
                    entity.CreateTime = DateTime.Now;
                    ndb.TBL_UTS_Manage_User.Add(entity);
                    // Saving the user first lets Entity Framework fill in entity.UserID, which the
                    // permission rows below need.
                    ndb.SaveChanges();
                    if (haveDBName.Count() > 0)
                    {
                        for (var i = 0; i < haveDBName.Count(); i++)
                        {
                            // DatabaseName is taken from the cached database list and is null when
                            // the ID isn't found there; the row is still added.
                            ndb.TBL_UTS_Manage_UserAuth_Operation.Add(new TBL_UTS_Manage_UserAuth_Operation() { UserID = entity.UserID, DatabaseID = haveDBName[i].ToInt(), DatabaseName = cacheSysDBList.SingleOrDefault(x => x.DatabaseID == haveDBName[i].ToInt())?.DatabaseName });
                        }
                        ndb.SaveChanges();
                    }
                }
                CacheHelp.ClearUserAuthList();
                // Status is set to 200 only when every step succeeds; on failure it keeps whatever
                // ReturnResult started with, and Message holds the reason.
                result.Status = 200;
            }
            catch (CustomException ex)
            {
                // CustomException messages go back to the caller as written, while entity
                // validation errors and any other exception are logged and replaced by a generic
                // message.
                result.Message = ex.Message.ToString();
            }
            catch (DbEntityValidationException em)
            {
                result.Message = "网络系统繁忙，请稍候再试!";
                LogHelp.WriteExceptionLog(em);
            }
            catch (Exception e)
            {
                result.Message = "网络系统繁忙，请稍候再试!";
                LogHelp.WriteExceptionLog(e);
            }
            return result;
        }
    }
}

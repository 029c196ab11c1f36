/*
 * Checks user management and the caches behind it against the management database. The tests cover
 * adding a user from a form, finding the working database of a logged-in user, the cached
 * management lists and when they see new rows, and the service registry that heartbeats update.
 * Each test starts from Support.Reset. Several rely on CacheHelp keeping a list after its first
 * read until the matching Clear call runs.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ELLARIO.Domain.Entities;
using ELLARIO.Services;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Manager;
using Xunit;

namespace ELLARIO.Tests
{
    public class UsersTests
    {
        /// <summary>
        /// Sends the confirmation and the comma-separated database IDs in the form. The result is
        /// reduced to "ok" on status 200, or otherwise to its message.
        /// </summary>
        private static string AddUser(string name, string password, string confirm, string dbs = null)
        {
            var form = new FormCollection { { "confirmpassword", confirm }, { "haveDBName", dbs } };
            var result = Users.AddUser(form, new TBL_UTS_Manage_User { UserName = name, Password = password });
            return result.Status == 200 ? "ok" : result.Message;
        }

        [Fact]
        public void AddsAUserWithItsDatabasesAndChecksTheForm()
        {
            Support.Reset();
            int first = Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DBList (DatabaseName) VALUES ('uts_a')");
            int second = Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DBList (DatabaseName) VALUES ('uts_b')");
            // This first read caches an empty list. Seeing the new user's databases afterwards
            // shows that adding a user refreshes it.
            Assert.Empty(CacheHelp.GetUserAuthList());

            Assert.Equal("ok", AddUser("new_user1", "pw", "pw", first + "," + second));
            // The stored password is the double ToMD5 of the one given, and the new user is valid
            // and not an admin.
            var id = Convert.ToInt32(Support.Scalar(Support.Manage, "SELECT UserID FROM TBL_UTS_Manage_User WHERE UserName='new_user1' AND Password=@0 AND IsValid=1 AND IsAdmin=0", "pw".ToMD5().ToMD5()));
            var auth = CacheHelp.GetUserAuthList();
            Assert.Equal(new[] { "uts_a", "uts_b" }, auth.Where(a => a.UserID == id).OrderBy(a => a.DatabaseID).Select(a => a.DatabaseName));

            // Each bad form gets its own message. The cases are an empty password, an empty
            // confirmation, a mismatch, a hyphen in the name, a 21-character name and a name
            // already taken.
            Assert.Equal("登录密码不能为空", AddUser("u2", "", "pw"));
            Assert.Equal("确认登录密码不能为空", AddUser("u2", "pw", ""));
            Assert.Equal("登录密码与确认登录密码不一致", AddUser("u2", "pw", "px"));
            Assert.Equal("会员编号只能为字母、数字和下划线", AddUser("u-2", "pw", "pw"));
            Assert.Equal("会员编号长度超过20个字符", AddUser(new string('a', 21), "pw", "pw"));
            Assert.Equal("用户名已被使用", AddUser("new_user1", "pw", "pw"));
        }

        [Fact]
        public void FindsTheWorkingDatabaseOfTheLoggedInUser()
        {
            Support.Reset();
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_User (UserName, Password, IsValid, IsAdmin, CreateTime) VALUES ('bob', @0, 1, 0, NOW())", "pw".ToMD5().ToMD5());
            int db = Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DBList (DatabaseName, DatabaseUser, DatabasePassword) VALUES ('uts_customer', 'ellario', 'ellario_pw')");
            var context = Support.Request();
            var user = UserLoginHelper.GetUserLoginBy("bob", "pw");
            // With no auth row yet, the list is null rather than empty.
            Assert.Null(Users.GerOnUserAuthList(user.UserID));
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_UserAuth_Operation (UserID, DatabaseID, DatabaseName) VALUES (@0, @1, 'uts_customer')", user.UserID, db);

            // With an auth row but no database selected, the customer lookups give null and the
            // connection string falls back to the management database. The selected ID reads 0.
            Assert.Null(Users.GerOnUserCustomer());
            Assert.Null(Users.GerOnUserDBCofinStr(context));
            Assert.Contains("database=uts_manage", Users.GerOnUserCofin());
            Assert.Equal(0, CacheHelp.GetUserOperation("bob"));

            // Passing an ID selects that database and returns it, and later reads without one
            // return the same ID.
            Assert.Equal(db, CacheHelp.GetUserOperation("bob", db));
            Assert.Equal(db, CacheHelp.GetUserOperation("bob"));
            Assert.Equal("uts_customer", Users.GerOnUserCustomer().DatabaseName);
            Assert.Equal("uts_customer", Users.GerOnUserCustomer(context).DatabaseName);
            Assert.Equal(db, Users.GerOnUserDBCofinStr().ID);
            // The connection string is built from the database entry. It is the same with and
            // without an explicit context and carries the server, port, database and user ID.
            var cofin = Users.GerOnUserCofin(context);
            Assert.Equal(cofin, Users.GerOnUserCofin());
            Assert.Contains("server=127.0.0.1", cofin);
            Assert.Contains("port=3306", cofin);
            Assert.Contains("database=uts_customer", cofin);
            Assert.Contains("user id=ellario", cofin);

            Assert.Equal(db, Users.GerOnUserAuthList(user.UserID).Single().DatabaseID);
            // GerOnUserAuth stays null until the cache entry named by this prefix and the user ID
            // is set.
            Assert.Null(Users.GerOnUserAuth(user.UserID));
            ("UserCustomerCashRa-" + user.UserID).SetCache(db);
            Assert.Equal("uts_customer", Users.GerOnUserAuth(user.UserID).DatabaseName);

            // A background thread has no current request, only the one handed to it.
            System.Web.HttpContext.Current = null;
            // With HttpContext.Current cleared, the context passed in is still enough.
            Assert.Equal("uts_customer", Users.GerOnUserCustomer(context).DatabaseName);
        }

        [Fact]
        public void ManagementListsShowNewRowsOnlyAfterTheirClear()
        {
            Support.Reset();
            // Reset does not truncate the currency list, so it keeps its five rows.
            Assert.Equal("CNY", CacheHelp.GetSysCurrencyList().First().Currency);
            Assert.Equal(5, CacheHelp.GetSysCurrencyList().Count);
            Assert.Empty(CacheHelp.GetSysDBList());
            Assert.Empty(CacheHelp.GetDBCofinStrList());
            Assert.Empty(CacheHelp.GetCompanyList());
            Assert.Empty(CacheHelp.GetSearchKeyList());
            Assert.Empty(CacheHelp.GetUserAuthList());
            // Rows inserted directly behind the cache stay invisible until each list's Clear runs.
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DBList (DatabaseName) VALUES ('uts_x')");
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_Company () VALUES ()");
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_SearchKey () VALUES ()");
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_UserAuth_Operation (UserID, DatabaseID) VALUES (1, 1)");
            Assert.Empty(CacheHelp.GetSysDBList());
            Assert.Empty(CacheHelp.GetCompanyList());
            Assert.Empty(CacheHelp.GetSearchKeyList());
            Assert.Empty(CacheHelp.GetUserAuthList());

            CacheHelp.ClearSysDBList();
            CacheHelp.ClearCompanyList();
            CacheHelp.ClearSearchKeyList();
            CacheHelp.ClearUserAuthList();
            Assert.Single(CacheHelp.GetSysDBList());
            Assert.Single(CacheHelp.GetCompanyList());
            Assert.Single(CacheHelp.GetSearchKeyList());
            Assert.Single(CacheHelp.GetUserAuthList());
            // The connection-string list is cached apart from the database list and needs its own
            // clear.
            Assert.Empty(CacheHelp.GetDBCofinStrList());
            CacheHelp.ClearSysDBListDBCofinStrList();
            Assert.Contains("database=uts_x", CacheHelp.GetDBCofinStrList().Single().CofinStr);
        }

        [Fact]
        public void DeviceRegistryKeepsTheHeartbeatTimes()
        {
            Support.Reset();
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DataServiceList (ServiceID, ServiceLastActiveDateTime) VALUES (9, NOW() - INTERVAL 1 MINUTE)");
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DataServiceList (ServiceID, ServiceLastActiveDateTime) VALUES (7, NOW() - INTERVAL 10 SECOND)");
            Assert.Null(CacheHelp.GetHashService(5));

            // The first read loads the services from the table, ordered by ID. Deleting the rows
            // afterwards does not change the cached list.
            var fromTable = CacheHelp.GetHashServiceList();
            Assert.Equal(new[] { 7, 9 }, fromTable.Select(s => s.ServiceID));
            Support.Scalar(Support.Manage, "DELETE FROM TBL_UTS_Manage_DataServiceList");
            Assert.Equal(new[] { 7, 9 }, CacheHelp.GetHashServiceList().Select(s => s.ServiceID));

            var before = DateTime.Now.AddSeconds(-1);
            // A heartbeat from a service last seen a minute ago sets its online time equal to the
            // new active time. One seen ten seconds ago keeps a null online time, and an unknown
            // ID adds nothing.
            DevManageHelp.UdpDevServiceHandle(9);
            var nine = CacheHelp.GetHashService(9);
            Assert.True(nine.ServiceLastActiveDateTime >= before);
            Assert.Equal(nine.ServiceLastActiveDateTime, nine.ServiceOnlineDateTime);

            DevManageHelp.UdpDevServiceHandle(7);
            var seven = CacheHelp.GetHashService(7);
            Assert.True(seven.ServiceLastActiveDateTime >= before);
            Assert.Null(seven.ServiceOnlineDateTime);

            DevManageHelp.UdpDevServiceHandle(5);
            Assert.Null(CacheHelp.GetHashService(5));
            Assert.Equal(2, CacheHelp.GetHashServiceList().Count);
        }
    }
}

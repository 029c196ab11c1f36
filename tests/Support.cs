/*
 * Provides the shared test fixture. It holds fixed connection strings for the management and
 * customer MySQL databases, a static constructor that sets the application domain data System.Web
 * needs outside a web server, and helpers that run SQL, reset state, build request contexts and
 * log in. State is shared through the databases, the Redis prefix, HttpRuntime.Cache,
 * HttpContext.Current and a static session, which is why the assembly turns off parallel test
 * runs. Tests usually call Reset or LoginWithCustomerDatabase first, then Request before any code
 * that reads the current context.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using ELLARIO.Services;
using ELLARIO.Services.Cache;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Tool;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELLARIO.Tests
{
    /// <summary>
    /// Requests made as an ASP.NET host makes them, and the databases and caches the tests fill.
    /// </summary>
    public static class Support
    {
        public const string Manage = "server=127.0.0.1;port=3306;database=uts_manage;uid=ellario;pwd=ellario_pw;";
        public const string Customer = "server=127.0.0.1;port=3306;database=uts_customer;uid=ellario;pwd=ellario_pw;";
        /// <summary>
        /// This is the session every Request reuses until a new one is asked for or Reset clears
        /// it.
        /// </summary>
        private static HttpSessionStateContainer session;

        static Support()
        {
            var domain = AppDomain.CurrentDomain;
            // Sets the application path, virtual path, ID and install directory that System.Web's
            // hosting code looks up in the domain data.
            domain.SetData(".appPath", domain.BaseDirectory);
            domain.SetData(".appVPath", "/");
            domain.SetData(".appId", "ellario-tests");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".hostingInstallDir", "/usr/lib/mono/4.5");
            // Mono's System.Web reads Web.config at .appPath only in a hosted application.
            domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        }

        /// <summary>
        /// A new request with the cookies a browser keeps from the last one, in the same session
        /// unless a new one is asked for.
        /// </summary>
        public static HttpContext Request(bool newSession = false, string user = null)
        {
            // Cookies come from both the previous request and its response, with the response
            // second. A cookie the last response set or expired therefore replaces the one the
            // request sent.
            var previous = HttpContext.Current;
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            if (previous != null)
            {
                foreach (var cookies in new[] { previous.Request.Cookies, previous.Response.Cookies })
                    foreach (string name in cookies.AllKeys.ToList())
                    {
                        var cookie = cookies[name];
                        context.Request.Cookies.Remove(name);
                        // A MinValue expiry marks a session cookie, which is kept, while one dated
                        // in the past is dropped. This is how a logout's expired cookies vanish
                        // from the next request.
                        if (cookie.Expires == DateTime.MinValue || cookie.Expires > DateTime.Now)
                            context.Request.Cookies.Add(new HttpCookie(name, cookie.Value) { Expires = cookie.Expires });
                    }
            }
            // The session is in-process and cookie-based, with a 20-minute timeout and a fresh
            // random ID each time a new one starts.
            if (session == null || newSession)
                session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            // Gives code that reads context.User an authenticated principal.
            if (user != null)
                context.User = new GenericPrincipal(new GenericIdentity(user), new string[0]);
            HttpContext.Current = context;
            return context;
        }

        public static object Scalar(string connection, string sql, params object[] values)
        {
            using (var conn = new MySqlConnection(connection))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@" + i, values[i]);
                return cmd.ExecuteScalar();
            }
        }

        public static int Insert(string connection, string sql, params object[] values)
        {
            // LAST_INSERT_ID belongs to the connection, so it has to run in the same command as
            // the insert.
            return Convert.ToInt32(Scalar(connection, sql + "; SELECT LAST_INSERT_ID();", values));
        }

        /// <summary>
        /// Empty management and customer databases, no cached value under the tests' Redis
        /// prefix, in-process cache and request.
        /// </summary>
        public static void Reset()
        {
            // Only these management tables are truncated, and other management tables keep their
            // rows.
            Scalar(Manage, string.Join(";", new[] { "User", "DBList", "Company", "UserAuth_Operation", "SearchKey", "DataServiceList" }
                .Select(t => "TRUNCATE TABLE TBL_UTS_Manage_" + t)));
            // Every customer table is dropped and the schema is rebuilt from db/customer.sql. The
            // length check skips the DROP when there are no tables, since DROP TABLE needs a name.
            var tables = string.Join(",", DbRows(Customer, "SHOW TABLES").Select(t => "`" + t + "`"));
            if (tables.Length > 0)
                Scalar(Customer, "DROP TABLE " + tables);
            Scalar(Customer, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "customer.sql")));
            RedisHelper.ClearAllKey();
            // Removes each in-process cache entry so that cached lists reload from the freshly
            // emptied tables.
            foreach (System.Collections.DictionaryEntry entry in HttpRuntime.Cache)
                HttpRuntime.Cache.Remove((string)entry.Key);
            HttpContext.Current = null;
            session = null;
        }

        public static System.Collections.Generic.List<string> DbRows(string connection, string sql)
        {
            var rows = new System.Collections.Generic.List<string>();
            using (var conn = new MySqlConnection(connection))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add(Convert.ToString(reader[0]));
            }
            return rows;
        }

        /// <summary>
        /// The station's test log table, from db/testlog.sql.
        /// </summary>
        public static void TestLogTable(int projectID, int stationID)
        {
            // The script's {ProjectID} and {StationID} placeholders become the numbers, giving one
            // table per project and station.
            Scalar(Customer, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "testlog.sql"))
                .Replace("{ProjectID}", projectID.ToString()).Replace("{StationID}", stationID.ToString()));
        }

        /// <summary>
        /// A user logged in through UserLoginHelper who has selected the customer database, unless told not to.
        /// </summary>
        public static int LoginWithCustomerDatabase(bool select = true, string userName = "operator")
        {
            Reset();
            // Stores the password as the double ToMD5 of "secret", the form that login compares
            // against.
            Insert(Manage, "INSERT INTO TBL_UTS_Manage_User (UserName, Password, IsValid, IsAdmin, CreateTime) VALUES (@0, @1, 1, 0, NOW())",
                userName, "secret".ToMD5().ToMD5());
            int databaseID = Insert(Manage, "INSERT INTO TBL_UTS_Manage_DBList (DatabaseName, DatabaseUser, DatabasePassword) VALUES ('uts_customer', 'ellario', 'ellario_pw')");
            // Login needs a current request to write its cookies and session into.
            Request();
            Assert.NotNull(UserLoginHelper.GetUserLoginBy(userName, "secret"));
            if (select)
                CacheHelp.GetUserOperation(userName, databaseID);
            return databaseID;
        }
    }
}

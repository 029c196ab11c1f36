/*
 * Walks a login through its life across simulated requests. A stored user, whose password is kept
 * twice transformed by ToMD5, logs in with the plain password and gets a user cookie and a token
 * cookie. The user is found again in a new session from those cookies alone, is refused when
 * either cookie is altered, and is forgotten after logout. Support.Request carries unexpired
 * cookies from one request to the next, so the calls here run in the order a browser would make
 * them.
 */
using System;
using System.Web;
using ELLARIO.Services;
using ELLARIO.Services.Extensions;
using Xunit;

namespace ELLARIO.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// These are the cookie names the login code writes, derived with ToMD5 so the test can
        /// look them up.
        /// </summary>
        private static readonly string UserCookie = ("ELLARIO" + "_User").ToMD5();
        private static readonly string TokenCookie = ("ELLARIO" + "_Token").ToMD5();

        [Fact]
        public void LogsInKnowsTheUserAndLogsOut()
        {
            Support.Reset();
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_User (UserName, Password, IsValid, IsAdmin, CreateTime) VALUES ('alice', @0, 1, 0, NOW())", "secret".ToMD5().ToMD5());
            var first = Support.Request();
            Assert.Null(UserLoginHelper.GetUserLoginBy("alice", "wrong"));
            Assert.Null(UserLoginHelper.CurrentUser());
            Assert.False(UserLoginHelper.CheckUserLogin());

            var user = UserLoginHelper.GetUserLoginBy("alice", "secret");
            Assert.Equal("alice", user.UserName);
            Assert.Equal("alice", first.Response.Cookies[UserCookie].Value);
            // The token cookie has to outlive the request by about an hour.
            Assert.True(first.Response.Cookies[TokenCookie].Expires > DateTime.Now.AddMinutes(59));
            // Within one session the same instance comes back instead of a fresh load.
            Assert.Same(user, UserLoginHelper.CurrentUser());

            // A new session: the user is known from the cookies alone.
            var second = Support.Request(newSession: true);
            Assert.Equal(user.UserID, UserLoginHelper.CurrentUser().UserID);
            Assert.Equal(user.UserID, UserLoginHelper.CurrentUserAsync(second).UserID);
            Assert.True(UserLoginHelper.CheckUserLogin());

            // A token that does not match the user name gives nobody.
            var forged = Support.Request(newSession: true);
            // forged is the current context, so the changed cookie is what CurrentUser reads.
            forged.Request.Cookies[UserCookie].Value = "bob";
            Assert.Null(UserLoginHelper.CurrentUser());
            Assert.Null(UserLoginHelper.CurrentUserAsync(forged));
            Assert.False(UserLoginHelper.CheckUserLogin());
            forged.Request.Cookies[UserCookie].Value = "alice";
            forged.Request.Cookies[TokenCookie].Value = "not-a-token";
            Assert.Null(UserLoginHelper.CurrentUser());

            Support.Request(newSession: true);
            UserLoginHelper.GetUserLoginBy("alice", "secret");
            var logout = Support.Request(user: "alice");
            UserLoginHelper.UserLogout();
            // Logout empties the session and sends both cookies back already expired.
            // Support.Request then drops them, so the next new session carries neither and nobody
            // is logged in.
            Assert.Empty(logout.Session.Keys);
            Assert.True(logout.Response.Cookies[UserCookie].Expires < DateTime.Now);
            Assert.True(logout.Response.Cookies[TokenCookie].Expires < DateTime.Now);
            Support.Request(newSession: true);
            Assert.Null(UserLoginHelper.CurrentUser());
        }
    }
}

<%@ WebHandler Language="C#" Class="Login" %>
using System.Web;
using System.Web.SessionState;
using ELLARIO.Services;

/// <summary>
/// POST UserName and Password to log in; GET answers who is logged in.
/// </summary>
public class Login : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        if (context.Request.HttpMethod == "POST")
        {
            var user = UserLoginHelper.GetUserLoginBy(context.Request.Form["UserName"], context.Request.Form["Password"]);
            context.Response.Write(user != null ? "logged in: " + user.UserName : "wrong user name or password");
        }
        else
        {
            var user = UserLoginHelper.CurrentUser();
            context.Response.Write(user != null ? user.UserName : "nobody is logged in");
        }
    }
}

// Stand-in for the larger program's sign-in service, which is not rebuilt here: it signs in the login
// named by ?login= (or Web.config's SignIn.Default where the session holds nobody yet) from that
// login's appSettings entry SignIn.<login> = <user id>;<Y|N administrator>;<MF exchange ids>;<access rights>.
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using FT.GenericBL;

namespace FT.Stubs
{
    public class SignInModule : IHttpModule
    {
        public void Init(HttpApplication objApp)
        {
            objApp.PostAcquireRequestState += SignIn;
        }

        public void Dispose()
        {
        }

        private void SignIn(object sender, EventArgs e)
        {
            HttpContext objContext = ((HttpApplication)sender).Context;
            string strLogin = objContext.Request.QueryString["login"];
            if (objContext.Session == null || (strLogin == null && objContext.Session[SessionManager.LOGGEDIN_USER] != null))
            {
                return;
            }
            string strEntry = ConfigurationManager.AppSettings["SignIn." + (strLogin ?? ConfigurationManager.AppSettings["SignIn.Default"])];
            if (strEntry == null)
            {
                objContext.Response.StatusCode = 403;
                objContext.ApplicationInstance.CompleteRequest();
                return;
            }
            string[] strParts = strEntry.Split(';');
            objContext.Session[SessionManager.LOGGEDIN_USER] = new LoggedinUser
            {
                UserUniqueId = strParts[0],
                IsAdminUser = strParts[1] == "Y",
                UserMFExchangeId = strParts[2],
                AccessRights = strParts[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => (int)Enum.Parse(typeof(EnumAccessRights.AccessRights), s.Trim())).ToList(),
                UserInfo = new UserInfo { MFConString = ConfigurationManager.ConnectionStrings["MF"].ConnectionString }
            };
        }
    }
}

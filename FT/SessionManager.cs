using System.Collections.Generic;
using System.Web;

namespace FT
{
    /// <summary>
    /// The user whom the sign-in keeps in the ASP.NET session
    /// </summary>
    public class LoggedinUser
    {
        public string UserUniqueId { get; set; }
        public string UserMFExchangeId { get; set; }
        public bool IsAdminUser { get; set; }
        public List<int> AccessRights { get; set; }
        public UserInfo UserInfo { get; set; }
    }

    public class UserInfo
    {
        public string MFConString { get; set; }
    }

    public static class SessionManager
    {
        public const string LOGGEDIN_USER = "LoggedinUser";

        /// <summary>
        /// The signed-in user that the session holds
        /// </summary>
        public static LoggedinUser GetLoggedinUser
        {
            get { return HttpContext.Current.Session[LOGGEDIN_USER] as LoggedinUser; }
        }
    }

    public static class ACLManager
    {
        /// <summary>
        /// Whether the signed-in user holds that access right
        /// </summary>
        public static bool IsACLAllowed(int nAccessRight)
        {
            return SessionManager.GetLoggedinUser.AccessRights.Contains(nAccessRight);
        }
    }
}

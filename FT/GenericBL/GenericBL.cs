/*
 * Shared business-layer helpers: a result type pairing a status with a DataSet, settings read from
 * config and from the session, an error log file, and lookup of culture text in global resources.
 * When the resource lookup throws, ResourceManager logs through ErrorLog, taking the stack-trace
 * flag from GenericConfigManager, and returns the name it was given.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace FT.GenericBL
{
    public class GenericResponse
    {
        /// <summary>
        /// False unless the operation sets it, so a method that catches an exception returns false
        /// without assigning it.
        /// </summary>
        public bool ResponseStatus { get; set; }
        public DataSet ResponseDataset { get; set; }
    }

    public static class GenericConfigManager
    {
        public static bool EXCEPTION_STACKTRACE_STATUS
        {
            // Convert.ToBoolean gives false when the setting is absent, and throws on text that is
            // neither true nor false.
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]); }
        }

        public static bool IsAdminUser
        {
            get { return SessionManager.GetLoggedinUser.IsAdminUser; }
        }
    }

    public static class ErrorLog
    {
        private static readonly object objLock = new object();

        /// <summary>
        /// Appends the error to App_Data/ErrorLog.txt, with its stack trace when bStackTrace is on
        /// </summary>
        public static void WriteLog(string strPage, string strMethod, bool bStackTrace, Exception ex)
        {
            string strFolder = HostingEnvironment.MapPath("~/App_Data");
            // Each entry is a line with timestamp, page, method and message, followed by the stack
            // trace on the next lines when bStackTrace is set.
            string strText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strPage + " " + strMethod + ": " + ex.Message
                + (bStackTrace ? Environment.NewLine + ex.StackTrace : string.Empty) + Environment.NewLine;
            // Serializes appends from concurrent requests in this process so their entries do not
            // interleave.
            lock (objLock)
            {
                Directory.CreateDirectory(strFolder);
                File.AppendAllText(Path.Combine(strFolder, "ErrorLog.txt"), strText);
            }
        }
    }

    public static class ResourceManager
    {
        /// <summary>
        /// The text for the current culture from the global resources where they hold it, else the text as given
        /// </summary>
        public static string GetCultureSpecificNames(string strName)
        {
            try
            {
                return HttpContext.GetGlobalResourceObject("Resource", strName) as string ?? strName;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("ResourceManager", "GetCultureSpecificNames", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return strName;
            }
        }
    }
}

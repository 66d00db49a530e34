using System;
using System.Web;
using System.Web.UI;

namespace FT
{
    /// <summary>
    /// Base class of the site's pages
    /// </summary>
    public class BasePage : Page
    {
        /// <summary>
        /// Registers a client script that shows the message to the user
        /// </summary>
        public void ShowCustomizedErrorMessage(string strMessage, Page objPage, Type objType)
        {
            string strScript = "showModalPopup('Message', '" + HttpUtility.JavaScriptStringEncode(strMessage) + "', window, false, '0');";
            ScriptManager.RegisterClientScriptBlock(objPage, objType, "Message", strScript, true);
        }
    }
}

/*
 * Reads MF limits from appSettings, caches master tables loaded from PostgreSQL, and filters
 * exchange rows by the ids a user is allowed. CacheManager queries the database only when the
 * cache holds nothing under the key. It uses the connection string of whichever signed-in user
 * makes that first call, and every later caller gets that cached table.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using FT.GenericBL;
using Npgsql;

namespace FT.MutualFundBL
{
    public static class MFConfigManager
    {
        /// <summary>
        /// Convert.ToInt32 gives 0 when the setting is missing.
        /// </summary>
        public static int MF_MAX_PROFILES { get { return Convert.ToInt32(ConfigurationManager.AppSettings["MF_MAX_PROFILES"]); } }
        public static int MF_MAX_SYSTEMPROFILES { get { return Convert.ToInt32(ConfigurationManager.AppSettings["MF_MAX_SYSTEMPROFILES"]); } }
        public static int MF_MAX_PROFILESCHEMES { get { return Convert.ToInt32(ConfigurationManager.AppSettings["MF_MAX_PROFILESCHEMES"]); } }
    }

    public static class CacheManager
    {
        /// <summary>
        /// The master table that nMasterTable names, read from the signed-in user's database once and then kept in the cache
        /// </summary>
        public static DataTable GetMFMasterFromCache(int nMasterTable, string strCacheName)
        {
            DataTable dtMaster = HttpRuntime.Cache[strCacheName] as DataTable;
            if (dtMaster == null)
            {
                dtMaster = new DataTable();
                // The enum member's name becomes the table name; for 1 this is MFExchangeMaster,
                // giving SELECT * FROM MFExchangeMaster.
                string strTable = ((EnumUtility.MFMasterTables)nMasterTable).ToString();
                using (NpgsqlDataAdapter objAdapter = new NpgsqlDataAdapter("SELECT * FROM " + strTable, SessionManager.GetLoggedinUser.UserInfo.MFConString))
                {
                    objAdapter.Fill(dtMaster);
                }
                // Inserted with no expiry, so later calls return this same DataTable instance
                // until the cache evicts it.
                HttpRuntime.Cache.Insert(strCacheName, dtMaster);
            }
            return dtMaster;
        }
    }

    public static class MFManager
    {
        /// <summary>
        /// The exchanges whose ids are in sExchIds, or all of them for an administrator
        /// </summary>
        public static DataTable GetAllowedExchange(DataTable dtExch, string sExchIds, bool bIsAdmin)
        {
            DataTable dtAllowed = dtExch.Clone();
            // A null list becomes empty and each entry is trimmed, so "1, 2" matches rows whose
            // nexchangeid converts to "1" or "2".
            string[] strIds = (sExchIds ?? string.Empty).Split(',').Select(s => s.Trim()).ToArray();
            foreach (DataRow dr in dtExch.Rows)
            {
                // Administrators get every row whatever the list holds; for others the ids are
                // compared as strings.
                if (bIsAdmin || strIds.Contains(Convert.ToString(dr["nexchangeid"])))
                {
                    dtAllowed.ImportRow(dr);
                }
            }
            return dtAllowed;
        }

        public static bool IsExchangeModeAllowed(DataTable dtExch)
        {
            return dtExch.Rows.Count > 0;
        }
    }
}

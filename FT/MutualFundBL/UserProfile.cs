/*
 * Reads and changes users' scheme profiles in PostgreSQL and returns each result as a
 * GenericResponse. Queries go through FillDataSet and single deletes through ExecuteNonQuery. Both
 * open their own connection, log any exception under the caller's method name, and return
 * ResponseStatus false instead of throwing. SaveUserProfile writes the profile row, the default
 * flag and the scheme rows in one transaction, so a failure at any step leaves nothing changed.
 * Scheme lists reach it as XML in the form that CreateProfileSchemesXML builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using FT.GenericBL;
using Npgsql;

namespace FT.MutualFundBL
{
    /// <summary>
    /// The user's named lists of schemes, kept in PostgreSQL
    /// </summary>
    public class UserProfile
    {
        private string strConnString;

        public UserProfile(string strConnString)
        {
            this.strConnString = strConnString;
        }

        #region Queries

        /// <summary>
        /// [0] the user's own profiles and all system profiles, [1] sysProfCount, [2] ProfCount
        /// </summary>
        public GenericResponse GetUserProfiles(int nUserId)
        {
            // The three SELECTs run as one batch, and Fill puts each result in its own table at
            // index 0, 1 and 2. Aliases are quoted because PostgreSQL folds unquoted names to
            // lower case; quoting keeps the mixed-case column names.
            return FillDataSet("GetUserProfiles",
                "SELECT nProfileId AS \"nProfileId\", sProfileName AS \"sProfileName\", isDefault AS \"isDefault\", IsSystemProfile AS \"IsSystemProfile\"" +
                " FROM MFUserProfile WHERE nUserId = @nUserId OR IsSystemProfile = 'Y' ORDER BY nProfileId;" +
                " SELECT COUNT(*) AS \"sysProfCount\" FROM MFUserProfile WHERE IsSystemProfile = 'Y';" +
                " SELECT COUNT(*) AS \"ProfCount\" FROM MFUserProfile WHERE nUserId = @nUserId AND IsSystemProfile = 'N'",
                new NpgsqlParameter("nUserId", nUserId));
        }

        /// <summary>
        /// Joins each scheme of the profile to its master row and that row's exchange, so a scheme
        /// code with no master row is left out. The aliases, spaced ones included, become the
        /// column names.
        /// </summary>
        public GenericResponse GetUserProfileDetails(int nProfId)
        {
            return FillDataSet("GetUserProfileDetails",
                "SELECT e.sExchangeCode AS \"HdnExcCode\", s.nSchemeCode AS \"Scheme Code\", e.sExchangeName AS \"Exchange\", s.sSchemeName AS \"Scheme Name\"," +
                " s.sAMCName AS \"AMC Name\", s.sPlan AS \"Plan\", s.sOption AS \"Option\", s.sISIN AS \"ISIN\"" +
                " FROM MFUserProfileScheme p JOIN MFSchemeMaster s ON s.nSchemeCode = p.nSchemeCode JOIN MFExchangeMaster e ON e.nExchangeId = s.nExchangeId" +
                " WHERE p.nProfileId = @nProfId ORDER BY s.nSchemeCode",
                new NpgsqlParameter("nProfId", nProfId));
        }

        /// <summary>
        /// ResponseStatus is true when the name is taken: by a system profile, or, unless IsSystemProfile is "Y", by one of the user's own
        /// </summary>
        public GenericResponse ValidateUserProfileName(int nUserId, string strProfName, string IsSystemProfile)
        {
            // UPPER makes the comparison case-insensitive, so "growth" collides with "GROWTH".
            // When a system profile is saved, only system profiles count. Otherwise the user's own
            // profiles count as well. Other users' non-system profiles never collide.
            GenericResponse objResponse = FillDataSet("ValidateUserProfileName",
                "SELECT COUNT(*) FROM MFUserProfile WHERE UPPER(sProfileName) = UPPER(@strProfName)" +
                " AND (IsSystemProfile = 'Y' OR (@IsSystemProfile <> 'Y' AND nUserId = @nUserId))",
                new NpgsqlParameter("nUserId", nUserId), new NpgsqlParameter("strProfName", strProfName), new NpgsqlParameter("IsSystemProfile", IsSystemProfile));
            // Convert.ToInt64 reads the COUNT(*) result. If the query failed, && stops before the
            // lookup, so the missing dataset is never read.
            objResponse.ResponseStatus = objResponse.ResponseStatus && Convert.ToInt64(objResponse.ResponseDataset.Tables[0].Rows[0][0]) > 0;
            return objResponse;
        }
        #endregion

        #region Changes

        /// <summary>
        /// Builds a Schemes element holding one Scheme element per entry, in list order, each with
        /// the entry as its Code attribute; an empty list gives an empty Schemes element.
        /// </summary>
        public string CreateProfileSchemesXML(List<string> objSchemeList)
        {
            return new XElement("Schemes", objSchemeList.Select(s => new XElement("Scheme", new XAttribute("Code", s)))).ToString();
        }

        /// <summary>
        /// Creates the profile when nProfileId is -1, else updates it; adds the schemes of the XML that it lacks
        /// </summary>
        public GenericResponse SaveUserProfile(int nUserId, string strProfileName, char isDefault, char isSystemProfile, string strTransactionXML, int nProfileId)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                using (NpgsqlConnection objConn = new NpgsqlConnection(strConnString))
                {
                    objConn.Open();
                    // One command bound to this transaction runs every statement below. They all
                    // commit together, and leaving the using block without Commit rolls them back.
                    using (NpgsqlTransaction objTran = objConn.BeginTransaction())
                    using (NpgsqlCommand objCmd = new NpgsqlCommand(nProfileId == -1
                        ? "INSERT INTO MFUserProfile (nUserId, sProfileName, isDefault, IsSystemProfile) VALUES (@nUserId, @strProfileName, @isDefault, @isSystemProfile) RETURNING nProfileId"
                        : "UPDATE MFUserProfile SET sProfileName = @strProfileName, isDefault = @isDefault, IsSystemProfile = @isSystemProfile" +
                          " WHERE nProfileId = @nProfileId AND (nUserId = @nUserId OR IsSystemProfile = 'Y') RETURNING nProfileId", objConn, objTran))
                    {
                        objCmd.Parameters.AddWithValue("nUserId", nUserId);
                        objCmd.Parameters.AddWithValue("strProfileName", strProfileName);
                        objCmd.Parameters.AddWithValue("isDefault", isDefault.ToString());
                        objCmd.Parameters.AddWithValue("isSystemProfile", isSystemProfile.ToString());
                        // Bound even for the INSERT, which ignores it, because the later
                        // statements reuse this parameter.
                        objCmd.Parameters.AddWithValue("nProfileId", nProfileId);
                        // If the UPDATE matches no row, for example another user's non-system
                        // profile, ExecuteScalar returns null. The cast then throws, so the save
                        // is rolled back and reported as failed.
                        nProfileId = (int)objCmd.ExecuteScalar();

                        // From here the parameter holds the real id; after an INSERT that is the
                        // new row's id instead of -1.
                        objCmd.Parameters["nProfileId"].Value = nProfileId;
                        if (isDefault == 'Y')
                        {
                            // Clears isDefault on every other profile of this user, so the saved
                            // one replaces any earlier default.
                            objCmd.CommandText = "UPDATE MFUserProfile SET isDefault = 'N' WHERE nUserId = @nUserId AND nProfileId <> @nProfileId";
                            objCmd.ExecuteNonQuery();
                        }
                        // ON CONFLICT DO NOTHING skips a row that clashes with a unique constraint
                        // instead of failing the save. Schemes missing from the XML are never
                        // removed here.
                        objCmd.CommandText = "INSERT INTO MFUserProfileScheme (nProfileId, nSchemeCode) VALUES (@nProfileId, @nSchemeCode) ON CONFLICT DO NOTHING";
                        // Added once with a placeholder value; the loop only changes its value.
                        objCmd.Parameters.AddWithValue("nSchemeCode", 0);
                        foreach (XElement objScheme in XElement.Parse(strTransactionXML).Elements("Scheme"))
                        {
                            // A Code that is not an integer throws, and the catch then reports
                            // failure with nothing committed.
                            objCmd.Parameters["nSchemeCode"].Value = Convert.ToInt32((string)objScheme.Attribute("Code"));
                            objCmd.ExecuteNonQuery();
                        }
                        objTran.Commit();
                        objResponse.ResponseStatus = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UserProfile", "SaveUserProfile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Deletes the user's own profile, or a system profile when IsSystemProfile is "Y"
        /// </summary>
        public GenericResponse DeleteUserProfile(int nUserId, int nProfId, string IsSystemProfile)
        {
            // A user can delete their own profiles; another user's system profile can be deleted
            // only when the caller passes "Y". If nothing matches, status is false.
            return ExecuteNonQuery("DeleteUserProfile",
                "DELETE FROM MFUserProfile WHERE nProfileId = @nProfId AND (nUserId = @nUserId OR (@IsSystemProfile = 'Y' AND IsSystemProfile = 'Y'))",
                new NpgsqlParameter("nUserId", nUserId), new NpgsqlParameter("nProfId", nProfId), new NpgsqlParameter("IsSystemProfile", IsSystemProfile));
        }

        public GenericResponse DeleteSchemeDetail(int nProfId, int nSchemeCode)
        {
            // Status is false when the profile did not hold that scheme.
            return ExecuteNonQuery("DeleteSchemeDetail",
                "DELETE FROM MFUserProfileScheme WHERE nProfileId = @nProfId AND nSchemeCode = @nSchemeCode",
                new NpgsqlParameter("nProfId", nProfId), new NpgsqlParameter("nSchemeCode", nSchemeCode));
        }
        #endregion

        #region Helpers

        private GenericResponse FillDataSet(string strMethod, string strSql, params NpgsqlParameter[] objParams)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                using (NpgsqlDataAdapter objAdapter = new NpgsqlDataAdapter(strSql, strConnString))
                {
                    // The parameters go on the SelectCommand that Fill runs, with names that match
                    // the @ placeholders.
                    objAdapter.SelectCommand.Parameters.AddRange(objParams);
                    DataSet dsResult = new DataSet();
                    objAdapter.Fill(dsResult);
                    objResponse.ResponseDataset = dsResult;
                    objResponse.ResponseStatus = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UserProfile", strMethod, GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// ResponseStatus is true when a row was changed
        /// </summary>
        private GenericResponse ExecuteNonQuery(string strMethod, string strSql, params NpgsqlParameter[] objParams)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                using (NpgsqlConnection objConn = new NpgsqlConnection(strConnString))
                using (NpgsqlCommand objCmd = new NpgsqlCommand(strSql, objConn))
                {
                    objConn.Open();
                    objCmd.Parameters.AddRange(objParams);
                    // 0 rows affected means the WHERE clause matched nothing.
                    objResponse.ResponseStatus = objCmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UserProfile", strMethod, GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }
        #endregion
    }
}

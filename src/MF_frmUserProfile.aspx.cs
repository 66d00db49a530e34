/*
 * Lets a logged-in user list, create, view, edit and delete mutual-fund profiles and the schemes
 * in each one. The page toggles between a profile list panel and an add/edit panel through
 * ShowHideList. Hidden fields (hdnMode, hdnProfileId, hdnOldProfileName, hdnSchemes,
 * hdExchangeAllowed) carry state between postbacks. The count fields are plain instance fields, so
 * they start at zero on every request and are only meaningful after BindUserProfiles or
 * BindSchemeDetails has run in that request. ValidateMax and the create and edit handlers read
 * those counts against MFConfigManager limits to enable or disable buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using FT.GenericBL;
using FT.MutualFundBL;
using FT;


public partial class MF_frmUserProfile : BasePage
{
    private int iIsDefault = 3;
    /// <summary>
    /// Column names read from each profile DataRowView in gvProfileList_RowDataBound to build the
    /// link command arguments.
    /// </summary>
    private string strIsDefaultCol = "isDefault";
    private string strProfileId = "nProfileId";
    private string strProfNameCol = "sProfileName";
    /// <summary>
    /// Header texts of the exchange-code and scheme-code columns. gvSchemelst_RowDataBound hides a
    /// header cell only when its text equals one of these.
    /// </summary>
    private string strhdnExchCode = "HdnExcCode";
    private string strhdnSchCode = "Scheme Code";
    private string strIsSystemProfCol = "IsSystemProfile";

    /// <summary>
    /// Command names are assigned to the grid link buttons in RowDataBound and matched in
    /// RowCommand, so both sides must use these same fields.
    /// </summary>
    private string strViewCmdName = "ViewProfile";
    private string strEditCmdName = "EditProfile";
    private string strDelCmdName = "DelProfile";
    private string strDelSchemeCmd = "DelScheme";
    /// <summary>
    /// Joins the fields of a CommandArgument, and RowCommand splits on the same character. The
    /// position of each field depends on the order in which RowDataBound concatenates them.
    /// </summary>
    private string strDelimeter = "|";
    /// <summary>
    /// Values stored in hdnMode. btnCreateNew_Click stores "Add", which matches neither of them.
    /// </summary>
    private string strEditMode = "E";
    private string strViewMode = "V";

    //Gridview Index
    private int iExchCodeIdx = 1;
    /// <summary>
    /// Cell positions of the hidden exchange-code and scheme-code columns in gvSchemelst.
    /// </summary>
    private int iSchCodeIdx = 2;
    /// <summary>
    /// BindUserProfiles fills the profile and system-profile counts and BindSchemeDetails fills the
    /// scheme count. All three are zero at the start of a request until a bind runs.
    /// </summary>
    private int iMAXProf;
    private int iMAXSchemes;
    private int iMAXSysProfiles;

    #region Properties
    /// <summary>
    /// Read from the session user on every access; nothing is cached on the page.
    /// </summary>
    public string strConnString
    {
        get
        {
            return FT.SessionManager.GetLoggedinUser.UserInfo.MFConString;
        }
    }

    public string strUserId
    {
        get
        {
            return FT.SessionManager.GetLoggedinUser.UserUniqueId;
        }
    }

    /// <summary>
    /// Parses the session user id on every call. A non-numeric id throws FormatException, which the
    /// callers' catch blocks log.
    /// </summary>
    public int nUserId
    {
        get
        {
            return Convert.ToInt32(strUserId);
        }
    }
    #endregion

    #region Page Events

    /// <summary>
    /// Clears the status label on every request. The grid binding and exchange check run only on
    /// the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lblProfileStatus.Text = string.Empty;
        try
        {
            if (!this.Page.IsPostBack)
            {
                if (GenericConfigManager.IsAdminUser)
                {
                    bool boolACL = FT.ACLManager.IsACLAllowed((int)EnumAccessRights.AccessRights.CAN_CONFIGURE_SYSTEMMFPROFILES);
                    //Show for only admin user and if ACL configured
                    if (boolACL)
                    {
                        chkIsSystemProfile.Visible = true;
                    }
                }
                // Sets hdExchangeAllowed once. gvSchemelst_RowDataBound reads that flag on later
                // postbacks to hide the exchange columns.
                SetExchangeAllowed();
                btnCreateNew.Focus();
                // Shows the list panel and hides the add/edit panel before the profile grid is
                // bound.
                ShowHideList(true);
                BindUserProfiles();
                //Back flow trigger
                hidBackMenuId.Value = "UP";
                ValidateMax();
            }
        }
        catch (Exception ex)
        {
            FT.GenericBL.ErrorLog.WriteLog("frmUserProfile.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Set exchange allowed 
    /// </summary> 
    private void SetExchangeAllowed()
    {
        // Stays empty for admin users, because only non-admins run the exchange lookup.
        DataTable dtExch = new DataTable();
        string sExchIds = string.Empty;

        //Reset the Exch flag to Zero
        hdExchangeAllowed.Value = "0";

        // if user is admin, no restriction given of all exchanges
        if (!GenericConfigManager.IsAdminUser)
        {
            sExchIds = SessionManager.GetLoggedinUser.UserMFExchangeId;
            // Filters the cached exchange master down to the exchange ids stored on the session
            // user.
            dtExch = MFManager.GetAllowedExchange(CacheManager.GetMFMasterFromCache((int)FT.GenericBL.EnumUtility.MFMasterTables.MFExchangeMaster, ConstEnum.EnumConstContainer.CacheName.MFExchangeMaster.ToString()), sExchIds, GenericConfigManager.IsAdminUser);

            // A copy of the table is passed, so dtExch itself is not handed to the check. The flag
            // value "1" means exchange mode is not allowed, and "0" means it is.
            if (!MFManager.IsExchangeModeAllowed(dtExch.Copy()))
            {
                hdExchangeAllowed.Value = "1";
            }
        }
    }
    #endregion

    #region Button Events

    /// <summary>
    /// Discards the form, returns to the list panel and rebinds the profile grid.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            ShowHideList(true);
            BindUserProfiles();
        }
        catch (Exception ex)
        {
            FT.GenericBL.ErrorLog.WriteLog("frmUserProfile.aspx", "btnCancel_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// BindUserProfiles runs first so that iMAXSysProfiles holds this request's count before the
    /// system-profile checkbox is enabled. An empty id and old name send btnSave_Click down its
    /// new-profile path, with id -1.
    /// </summary>
    protected void btnCreateNew_Click(object sender, EventArgs e)
    {
        BindUserProfiles();
        hdnMode.Value = "Add";
        hdnProfileId.Value = string.Empty;
        hdnOldProfileName.Value = string.Empty;
        chkIsSystemProfile.Enabled = MFConfigManager.MF_MAX_SYSTEMPROFILES > iMAXSysProfiles;
        // ShowHideList(false) clears the name and default checkbox and binds an empty scheme grid
        // for the new profile.
        ShowHideList(false);
    }

    /// <summary>
    /// A non-empty hdnOldProfileName means an existing profile was opened. In that case a
    /// uniqueness check runs only when edit mode changed the name. A new profile is always checked.
    /// Example: editing GROWTH and typing " growth " gives GROWTH after Trim and ToUpper, which
    /// equals the old name, so it saves without validation.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        string strProfileName = txtProfileName.Text.Trim().ToUpper();
        string IsSystemProfile = chkIsSystemProfile.Checked ? "Y" : "N";
        string strIsDefault = chkDefault.Checked ? "Y" : "N";
        // -1 marks a profile that does not exist yet.
        int nProfileId = hdnProfileId.Value != string.Empty ? Convert.ToInt32(hdnProfileId.Value) : -1;

        if (hdnOldProfileName.Value != string.Empty)
        {
            //In edit mode, validate only if the profile name is changed
            if (hdnMode.Value == strEditMode && hdnOldProfileName.Value != strProfileName)
            {
                if (ValidateProfileName(strProfileName, IsSystemProfile))
                {
                    SaveUserProfile(strProfileName, strIsDefault, IsSystemProfile, nProfileId);
                }
            }
            else
            {
                SaveUserProfile(strProfileName, strIsDefault, IsSystemProfile, nProfileId);
            }
        }
        else
        {
            if (ValidateProfileName(strProfileName, IsSystemProfile))
            {
                SaveUserProfile(strProfileName, strIsDefault, IsSystemProfile, nProfileId);
            }
        }
    }
    #endregion

    #region Gridview Events - Profile List

    /// <summary>
    /// View and Edit carry "id|name|isDefault|isSystem", and Delete carries "id|isSystem".
    /// ShowHideList(false) runs before BindUserProfileDetails because it resets the form and binds
    /// an empty scheme grid. Reversing the order would wipe the loaded values.
    /// </summary>
    protected void gvProfileList_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            string[] strCommandArguments;
            string strCommandArgument = e.CommandArgument != null ? e.CommandArgument.ToString() : string.Empty;
            string strMode;
            if (e.CommandName == strEditCmdName || e.CommandName == strViewCmdName)
            {
                ShowHideList(false);
                strCommandArguments = strCommandArgument.Split(Convert.ToChar(strDelimeter));
                // hdnMode is set before BindUserProfileDetails, which reads it to decide whether
                // the form controls are enabled.
                strMode = e.CommandName == strEditCmdName ? strEditMode : strViewMode;
                hdnMode.Value = strMode;

                if (strCommandArgument != string.Empty)
                {
                    hdnProfileId.Value = strCommandArguments[0].ToString();
                    hdnOldProfileName.Value = strCommandArguments[1].ToString();
                    // Example: argument "12|GROWTH|Y|N" loads profile 12 named GROWTH, marked
                    // default, not a system profile.
                    BindUserProfileDetails(Convert.ToInt32(strCommandArguments[0].ToString()), Convert.ToString(strCommandArguments[1]), Convert.ToString(strCommandArguments[2]), Convert.ToString(strCommandArguments[3]));
                    if (e.CommandName == strEditCmdName)
                    {
                        //Only for admin
                        if (GenericConfigManager.IsAdminUser)
                        {
                            bool boolACL = FT.ACLManager.IsACLAllowed((int)EnumAccessRights.AccessRights.CAN_CONFIGURE_SYSTEMMFPROFILES);
                            //Show for only admin user and if ACL configured
                            if (boolACL)
                            {
                                // Rebinding refreshes iMAXSysProfiles for this request. A profile
                                // that is already a system profile keeps the checkbox enabled by
                                // BindUserProfileDetails, so it can still be unchecked. Example: a
                                // limit of 5 with 5 existing system profiles disables the box for
                                // a non-system profile.
                                BindUserProfiles();
                                //max is reached or it is not sys prof, then should not enable
                                if (!chkIsSystemProfile.Checked)
                                {
                                    chkIsSystemProfile.Enabled = MFConfigManager.MF_MAX_SYSTEMPROFILES > iMAXSysProfiles;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.CommandName == strDelCmdName)
            {
                string[] strArgs = strCommandArgument.Split(Convert.ToChar(strDelimeter));
                if (strCommandArgument != string.Empty)
                {
                    // After the delete, the grid is rebound so the list and the profile counts
                    // reflect the removal.
                    DeleteProfileDetails(Convert.ToInt32(strArgs[0].ToString()), Convert.ToString(strArgs[1]));
                    BindUserProfiles();
                    ShowHideList(true);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmUserProfile", "gvProfileList_RowCommand", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Localizes the header texts and, for each data row, sets the command names and arguments that
    /// gvProfileList_RowCommand parses.
    /// </summary>
    protected void gvProfileList_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                for (int iCellCount = 0; iCellCount < e.Row.Cells.Count; iCellCount++)
                {
                    //Resource Manager added to support localization
                    string strHeaderName = ResourceManager.GetCultureSpecificNames(e.Row.Cells[iCellCount].Text);
                    e.Row.Cells[iCellCount].Text = strHeaderName;
                }
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                LinkButton lnkview = (LinkButton)e.Row.FindControl("lnkbtnView");
                LinkButton lnkEdit = (LinkButton)e.Row.FindControl("lnkbtnEdit");
                LinkButton lnkDelete = (LinkButton)e.Row.FindControl("lnkbtnDelete");
                lnkview.CommandName = strViewCmdName;
                lnkEdit.CommandName = strEditCmdName;
                // View and Edit carry the same four fields, so either command can fill the form.
                lnkview.CommandArgument = Convert.ToString(drv[strProfileId]) + strDelimeter + Convert.ToString(drv[strProfNameCol]) + strDelimeter + Convert.ToString(drv[strIsDefaultCol]) + strDelimeter + Convert.ToString(drv[strIsSystemProfCol]);
                lnkEdit.CommandArgument = Convert.ToString(drv[strProfileId]) + strDelimeter + Convert.ToString(drv[strProfNameCol]) + strDelimeter + Convert.ToString(drv[strIsDefaultCol]) + strDelimeter + Convert.ToString(drv[strIsSystemProfCol]);
                lnkDelete.CommandName = strDelCmdName;
                // Delete needs only the id and the system flag that DeleteUserProfile takes.
                lnkDelete.CommandArgument = Convert.ToString(drv[strProfileId]) + strDelimeter + Convert.ToString(drv[strIsSystemProfCol]);

                //IsSystemProfile - Y & N based on it Edit & Delete should be disabled. it is available only for admin
                if (drv["IsSystemProfile"].ToString() == "Y")
                {
                    //need to put check only in admin
                    bool boolACL = false;
                    if (GenericConfigManager.IsAdminUser)
                    {
                        boolACL = FT.ACLManager.IsACLAllowed((int)EnumAccessRights.AccessRights.CAN_CONFIGURE_SYSTEMMFPROFILES);
                    }
                    // if acl is not configured, disable 
                    if (!boolACL)
                    {
                        lnkEdit.Enabled = false;
                        lnkDelete.Enabled = false;
                        lnkDelete.OnClientClick = "javascript:return false;";
                    }
                }
                // The view link doubles as the profile name shown in the grid.
                lnkview.Text = Convert.ToString(drv[strProfNameCol]);
                lnkview.ToolTip = "Click here to view profile details";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmUserProfile.aspx", "gvProfileList_RowDataBound", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    #endregion

    #region Gridview Events - Scheme List

    protected void gvSchemelst_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            // Acts only while a profile is loaded in the form. An empty argument becomes scheme
            // code -1.
            if (e.CommandName == strDelSchemeCmd && hdnProfileId.Value != string.Empty)
            {
                int nProfileId = Convert.ToInt32(hdnProfileId.Value);
                int nSchemeCode = (Convert.ToString(e.CommandArgument) != string.Empty) ? Convert.ToInt32(e.CommandArgument) : -1;
                DeleteSchemeDetails(nProfileId, nSchemeCode);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmUserProfile.aspx", "gvSchemelst_RowCommand", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    protected void gvSchemelst_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            // Admins always see the exchange columns. For others, the columns show only when
            // SetExchangeAllowed left the flag at "0".
            bool bExchAllowed = true;

            if (!GenericConfigManager.IsAdminUser)
            {
                if (hdExchangeAllowed.Value != "0")
                {
                    bExchAllowed = false;
                }
                else
                {
                    bExchAllowed = true;
                }
            }

            if (e.Row.RowType == DataControlRowType.Header)
            {
                // Cell 0 holds the delete button for a scheme. It is hidden in view mode so
                // schemes cannot be removed there.
                if (hdnMode.Value == strViewMode)
                {
                    //Hide view scheme closing
                    e.Row.Cells[0].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                }
                else
                {
                    e.Row.Cells[0].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), string.Empty);
                }
                // The code columns are hidden in the header only when their text matches the
                // expected untranslated names. That is why these checks run before the
                // localization loop rewrites the header text.
                if (e.Row.Cells[iExchCodeIdx].Text == strhdnExchCode)
                {
                    e.Row.Cells[iExchCodeIdx].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                }
                if (e.Row.Cells[iSchCodeIdx].Text == strhdnSchCode)
                {
                    e.Row.Cells[iSchCodeIdx].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                }

                if (!bExchAllowed)
                {
                    // Cells 3 and 8 are hidden by CSS class in both the header and the data rows
                    // so that the columns stay aligned.
                    e.Row.Cells[3].CssClass = ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.noDisplay.ToString();
                    e.Row.Cells[8].CssClass = ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.noDisplay.ToString();
                }

                //Resource Manager added to support localization
                for (int iCellCount = 0; iCellCount < e.Row.Cells.Count; iCellCount++)
                {
                    string strHeaderName = ResourceManager.GetCultureSpecificNames(e.Row.Cells[iCellCount].Text);
                    e.Row.Cells[iCellCount].Text = strHeaderName;
                }
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (!bExchAllowed)
                {
                    e.Row.Cells[3].CssClass = ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.noDisplay.ToString();
                    e.Row.Cells[8].CssClass = ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.noDisplay.ToString();
                }

                if (hdnMode.Value == strViewMode)
                {
                    //Hide view scheme closing
                    e.Row.Cells[0].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                }
                else
                {
                    e.Row.Cells[0].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), string.Empty);
                }
                // Hide Exchangecode and Schemcode
                e.Row.Cells[iExchCodeIdx].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                e.Row.Cells[iSchCodeIdx].Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                DataRowView drv = (DataRowView)e.Row.DataItem;
                ImageButton btn = (ImageButton)e.Row.FindControl("lnkDel");
                btn.CommandName = strDelSchemeCmd;
                btn.CommandArgument = Convert.ToString(drv["Scheme Code"]);
                // The client-side DelScheme function receives the scheme and exchange codes, and
                // its return value decides whether the delete postback is sent.
                btn.OnClientClick = "javascript:return DelScheme('" + Convert.ToString(drv["Scheme Code"]) + "','" + Convert.ToString(drv["HdnExcCode"]) + "');";

                // Hides the placeholder row from GetEmptyTable, identified by its empty scheme
                // code, so an empty profile shows only headers.
                if (Convert.ToString(drv["Scheme Code"]) == string.Empty)
                {
                    e.Row.Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmUserProfile.aspx", "gvSchemelst_RowDataBound", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    #endregion

    #region User Defined Methods

    /// <summary>
    /// true shows the list panel. false shows the form, clears the name and default checkbox,
    /// re-enables them and Save, and binds scheme details for id -1 to get an empty grid. The
    /// system-profile checkbox and btnAddScheme are left as they are.
    /// </summary>
    private void ShowHideList(bool bDisplay)
    {
        if (bDisplay)
        {
            divAddProfile.Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());
            divMain.Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), string.Empty);
        }
        else
        {
            txtProfileName.Focus();
            divAddProfile.Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), string.Empty);
            divMain.Style.Add(ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.display.ToString(), ConstEnum.EnumConstContainer.HTMLType.HTMLAttribute.none.ToString());

            //Reset the controls
            txtProfileName.Text = string.Empty;
            txtProfileName.Enabled = true;
            chkDefault.Checked = false;
            chkDefault.Enabled = true;
            btnSave.Enabled = true;
            BindSchemeDetails(-1);
        }
    }

    /// <summary>
    /// The response dataset is expected to hold three tables: the profiles, a row with the
    /// system-profile count, and a row with the profile count. The DataSource is set only when
    /// profiles exist, and DataBind and ValidateMax run even when the call fails.
    /// </summary>
    private void BindUserProfiles()
    {
        try
        {
            UserProfile objUserProfile = new UserProfile(strConnString);
            GenericResponse objGenericResponse = objUserProfile.GetUserProfiles(nUserId);
            if (objGenericResponse.ResponseStatus)
            {
                DataSet dsUserProfileData = objGenericResponse.ResponseDataset as DataSet;
                if (dsUserProfileData.Tables.Count > 0)
                {
                    if (dsUserProfileData.Tables[0].Rows.Count > 0)
                    {
                        gvProfileList.DataSource = dsUserProfileData;
                    }
                    if (dsUserProfileData.Tables[1].Rows.Count > 0)
                    {
                        iMAXSysProfiles = Convert.ToInt32(dsUserProfileData.Tables[1].Rows[0][EnumUtility.Max.sysProfCount.ToString()]);
                    }
                    if (dsUserProfileData.Tables[2].Rows.Count > 0)
                    {
                        iMAXProf = Convert.ToInt32(dsUserProfileData.Tables[2].Rows[0][EnumUtility.Max.ProfCount.ToString()]);
                    }
                }
            }
            gvProfileList.DataBind();
            ValidateMax();
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmUserProfile.aspx", "BindUserProfiles", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Fills the form from the parsed command argument. View mode disables every input. Edit mode
    /// enables all of them, including the system-profile checkbox, which the edit handler may then
    /// disable again.
    /// </summary>
    private void BindUserProfileDetails(int nProfId, string strProfileName, string strDefault, string strIsSystemProf)
    {
        txtProfileName.Text = strProfileName;
        chkDefault.Checked = strDefault.Equals("Y");
        chkIsSystemProfile.Checked = strIsSystemProf.Equals("Y");
        try
        {
            if (hdnMode.Value == strViewMode)
            {
                txtProfileName.Enabled = false;
                chkDefault.Enabled = false;
                chkIsSystemProfile.Enabled = false;
                btnAddScheme.Enabled = false;
                btnSave.Enabled = false;
            }
            else
            {
                txtProfileName.Enabled = true;
                chkDefault.Enabled = true;
                chkIsSystemProfile.Enabled = true;
                btnAddScheme.Enabled = true;
                btnSave.Enabled = true;
            }
            BindSchemeDetails(nProfId);

        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmUserProfile.aspx", "BindUserProfileDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Binds the schemes of a profile. iMAXSchemes is updated only when rows come back; on the
    /// empty branch it keeps this request's earlier value, zero on a fresh request. If the call
    /// fails, the previous DataSource is bound again.
    /// </summary>
    private void BindSchemeDetails(int nProfId)
    {
        UserProfile objUserProfile = new UserProfile(strConnString);
        GenericResponse objGenericResponse = objUserProfile.GetUserProfileDetails(nProfId);
        if (objGenericResponse.ResponseStatus)
        {
            DataSet dsSchemeData = objGenericResponse.ResponseDataset as DataSet;
            if (dsSchemeData.Tables.Count > 0 && dsSchemeData.Tables[0].Rows.Count > 0)
            {
                gvSchemelst.DataSource = dsSchemeData;
                iMAXSchemes = dsSchemeData.Tables[0].Rows.Count;
            }
            else
            {
                //if there is no data, the table is built
                gvSchemelst.DataSource = GetEmptyTable();
            }
        }
        // Binding the single-row empty table keeps the grid rendering its headers, and the row
        // itself is hidden in gvSchemelst_RowDataBound.
        gvSchemelst.DataBind();
    }

    /// <summary>
    /// Shows the outcome as a message and re-runs ValidateMax. The caller rebinds the list
    /// afterwards, which recounts the profiles and runs ValidateMax again.
    /// </summary>
    private void DeleteProfileDetails(int nProfId, string IsSystemProfile)
    {
        UserProfile objUserProfile = new UserProfile(strConnString);
        GenericResponse objGenericResponse = objUserProfile.DeleteUserProfile(nUserId, nProfId, IsSystemProfile);
        if (objGenericResponse.ResponseStatus)
        {
            ShowCustomizedErrorMessage("Profile Deleted Successfully!", this.Page, this.GetType());
        }
        else
        {
            ShowCustomizedErrorMessage("Error occurred while deleting profile!", this.Page, this.GetType());
        }
        ValidateMax();
    }

    private void DeleteSchemeDetails(int nProfId, int nSchemeCode)
    {
        UserProfile objUserProfile = new UserProfile(strConnString);
        GenericResponse objGenericResponse = objUserProfile.DeleteSchemeDetail(nProfId, nSchemeCode);
        if (objGenericResponse.ResponseStatus)
        {
            ShowCustomizedErrorMessage("Scheme removed from the profile", this.Page, this.GetType());
            // Rebinding recounts iMAXSchemes before the Add button is re-evaluated against
            // MF_MAX_PROFILESCHEMES. After the last scheme is removed, the empty branch leaves the
            // count at zero for this request.
            BindSchemeDetails(nProfId);
            btnAddScheme.Enabled = MFConfigManager.MF_MAX_PROFILESCHEMES > iMAXSchemes;
        }
        else
        {

            ShowCustomizedErrorMessage("Error occured whie removing scrip", this.Page, this.GetType());
        }
    }

    /// <summary>
    /// Sends the scheme codes collected client-side in hdnSchemes, serialized by
    /// CreateProfileSchemesXML, along with the "Y"/"N" flags as single characters. Id -1 is sent
    /// for a new profile. Success opens a client-side modal, and failure shows an error message.
    /// </summary>
    private void SaveUserProfile(string strProfileName, string isDefault, string IsSystemProfile, int nProfileId)
    {
        UserProfile objUserProfile = new UserProfile(strConnString);
        string strTransactionXML = objUserProfile.CreateProfileSchemesXML(GetSchemeList());
        GenericResponse objGenericResponse = objUserProfile.SaveUserProfile(nUserId, strProfileName, Convert.ToChar(isDefault), Convert.ToChar(IsSystemProfile), strTransactionXML, nProfileId);
        if (objGenericResponse.ResponseStatus)
        {
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(Page, GetType(), "Error", "showModalPopup('Profile', 'User Profile saved successfully', window, false,'1')", true);
        }
        else
        {
            lblProfileStatus.Visible = true;
            ShowCustomizedErrorMessage("Error while saving User Profile", this.Page, this.GetType());
        }
    }

    /// <summary>
    /// Exposes the scheme limit to the client through hdnMaxSchemes. New profiles are allowed while
    /// the profile count stays below MF_MAX_PROFILES minus the system-profile count. Example: a
    /// limit of 10 with 3 system profiles and 7 profiles gives 7 &gt; 7, which is false, so Create
    /// New is disabled.
    /// </summary>
    private void ValidateMax()
    {
        hdnMaxSchemes.Value = MFConfigManager.MF_MAX_PROFILESCHEMES.ToString();
        btnCreateNew.Enabled = MFConfigManager.MF_MAX_PROFILES - iMAXSysProfiles > iMAXProf;
        btnAddScheme.Enabled = MFConfigManager.MF_MAX_PROFILESCHEMES > iMAXSchemes;
    }

    /// <summary>
    /// Returns true when the name is free. A successful ResponseStatus from ValidateUserProfileName
    /// means the name already exists, so the result is inverted and a message is shown.
    /// </summary>
    private bool ValidateProfileName(string strProfName, string IsSystemProfile)
    {
        bool boolValid = false;
        UserProfile objUserProfile = new UserProfile(strConnString);
        GenericResponse objGenericResponse = objUserProfile.ValidateUserProfileName(nUserId, strProfName, IsSystemProfile);
        if (objGenericResponse.ResponseStatus)
        {
            ShowCustomizedErrorMessage("Profile name already exists!", this.Page, this.GetType());
            boolValid = false;
        }
        else
        {
            lblProfileStatus.Text = string.Empty;
            boolValid = true;
        }
        return boolValid;
    }

    /// <summary>
    /// Splits the pipe-delimited hdnSchemes value and drops empty entries. Example: "101|205||"
    /// yields 101 and 205.
    /// </summary>
    private List<string> GetSchemeList()
    {
        List<string> objSchemeList = new List<string>();
        string[] strSchemelst = null;
        string strSchemes = hdnSchemes.Value;
        if (strSchemes != string.Empty)
        {
            strSchemelst = strSchemes.Split(Convert.ToChar("|"));
            foreach (string str in strSchemelst)
            {
                if (str != string.Empty)
                {
                    objSchemeList.Add(str);
                }
            }
        }
        return objSchemeList;
    }

    /// <summary>
    /// Builds the column layout that gvSchemelst expects, with one blank row so the grid still
    /// renders. The first column uses the same "HdnExcCode" name that gvSchemelst_RowDataBound
    /// reads from each row.
    /// </summary>
    private DataTable GetEmptyTable()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add(strhdnExchCode);
        dt.Columns.Add("Scheme Code");
        dt.Columns.Add("Exchange");
        dt.Columns.Add("Scheme Name");
        dt.Columns.Add("AMC Name");
        dt.Columns.Add("Plan");
        dt.Columns.Add("Option");
        dt.Columns.Add("ISIN");
        DataRow datrow = dt.NewRow();
        // The row's scheme code is empty, which is how gvSchemelst_RowDataBound recognizes and
        // hides it.
        dt.Rows.Add(datrow);
        return dt;
    }
    #endregion

 

}

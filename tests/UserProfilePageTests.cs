/*
 * End-to-end xUnit tests that drive the running profile page over HTTP and seed and check the
 * database directly. xUnit builds a new instance per test, so the constructor empties
 * MFUserProfile before each one. Seed inserts profiles and their scheme links, and Sql runs one
 * parameterised statement and returns its first value. Browser signs in through ?login=, keeps the
 * session cookie, and replays the last page's form fields on each post back. Each Post therefore
 * acts on the state that the previous response left.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

/// <summary>
/// Drives the running User Profile page as a browser does; each test starts with no profiles
/// </summary>
public class UserProfilePageTests
{
    private const string URL = "http://127.0.0.1:8080/MF_frmUserProfile.aspx";
    private const string CONN = "Host=127.0.0.1;Database=mfprofile;Username=mfprofile;Password=mfprofile";
    /// <summary>
    /// User ids written into MFUserProfile; the tests pair them with the logins admin, user and
    /// noexch.
    /// </summary>
    private const int ADMIN = 1, USER = 2, NOEXCH = 3;
    private const string SAVED = "User Profile saved successfully";

    public UserProfilePageTests()
    {
        Sql("DELETE FROM MFUserProfile");
    }

    #region Jobs

    [Fact]
    public void Open_ListsOwnAndSystemProfiles()
    {
        Seed(USER, "MINE");
        Seed(ADMIN, "SYS", "N", "Y");
        Seed(ADMIN, "OTHERS");
        string strHtml = new Browser("user").Html;
        Assert.Contains(">MINE</a>", strHtml);
        Assert.Contains(">SYS</a>", strHtml);
        Assert.DoesNotContain(">OTHERS</a>", strHtml);
    }

    [Fact]
    public void Create_SavesProfileWithSchemes()
    {
        Browser objBrowser = new Browser("user");
        objBrowser.Post("", "btnCreateNew", "Create New");
        // An empty target with the button's name and value in the form acts as a click on that
        // button. Scheme codes travel in hdnSchemes, separated by |. The checks that follow expect
        // the name to be stored upper-cased.
        Assert.Contains(SAVED, objBrowser.Post("", "txtProfileName", "growth", "chkDefault", "on", "hdnSchemes", "101|102", "btnSave", "Save"));
        Assert.Contains(">GROWTH</a>", objBrowser.Get());
        Assert.Equal(2L, Sql("SELECT COUNT(*) FROM MFUserProfileScheme JOIN MFUserProfile USING (nProfileId) WHERE sProfileName = @p0 AND isDefault = 'Y'", "GROWTH"));
    }

    [Fact]
    public void View_ListsSchemesWithFieldsDisabled()
    {
        Seed(USER, "MINE", "N", "N", 101, 103);
        Browser objBrowser = new Browser("user");
        // Row gives the grid row's control prefix, so appending $lnkbtnView names that row's View
        // link as the post back target.
        string strHtml = objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnView");
        Assert.Contains("Bluechip Equity Fund", strHtml);
        Assert.Contains("Liquid Fund", strHtml);
        Assert.Matches("<input[^>]*txtProfileName[^>]*disabled", strHtml);
    }

    [Fact]
    public void Edit_RenamesAndAddsScheme()
    {
        int nProfileId = Seed(USER, "MINE", "N", "N", 101);
        Browser objBrowser = new Browser("user");
        objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnEdit");
        Assert.Contains(SAVED, objBrowser.Post("", "txtProfileName", "renamed", "hdnSchemes", "102", "btnSave", "Save"));
        Assert.Equal("RENAMED", Sql("SELECT sProfileName FROM MFUserProfile WHERE nProfileId = @p0", nProfileId));
        Assert.Equal(2L, Sql("SELECT COUNT(*) FROM MFUserProfileScheme WHERE nProfileId = @p0", nProfileId));
    }

    [Fact]
    public void Delete_RemovesProfile()
    {
        Seed(USER, "MINE");
        Browser objBrowser = new Browser("user");
        string strHtml = objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnDelete");
        Assert.Contains("Profile Deleted Successfully!", strHtml);
        Assert.DoesNotContain(">MINE</a>", strHtml);
    }

    [Fact]
    public void RemoveScheme_InEditMode()
    {
        Seed(USER, "MINE", "N", "N", 101, 102);
        Browser objBrowser = new Browser("user");
        objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnEdit");
        // An image button posts its click as name.x and name.y coordinates; ctl02 is the grid's
        // first data row.
        string strHtml = objBrowser.Post("", "gvSchemelst$ctl02$lnkDel.x", "1", "gvSchemelst$ctl02$lnkDel.y", "1");
        Assert.Contains("Scheme removed from the profile", strHtml);
        Assert.DoesNotContain("Bluechip Equity Fund", strHtml);
        Assert.Contains("Short Term Debt Fund", strHtml);
    }

    [Fact]
    public void Cancel_ReturnsToList_ThenCreateNewCanSave()
    {
        Seed(USER, "MINE");
        Browser objBrowser = new Browser("user");
        // After View the list div is hidden, and after Cancel the editing div is hidden. The last
        // post checks that Save is enabled again after Create New.
        Assert.Contains("id=\"divMain\" style=\"display:none;\"", objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnView"));
        Assert.Contains("id=\"divAddProfile\" style=\"display:none;\"", objBrowser.Post("", "btnCancel", "Cancel"));
        Assert.DoesNotMatch("btnSave\"[^>]*disabled", objBrowser.Post("", "btnCreateNew", "Create New"));
    }
    #endregion

    #region Rules

    [Fact]
    public void ProfileName_TakenIsRefused_OwnKeptOnEdit()
    {
        Seed(USER, "MINE");
        Seed(ADMIN, "SYS", "N", "Y");
        Browser objBrowser = new Browser("user");
        foreach (string strName in new[] { "mine", "sys" })
        {
            objBrowser.Post("", "btnCreateNew", "Create New");
            // The names differ only in case from the seeded ones, and both the user's own name and
            // the system name must be refused.
            Assert.Contains("Profile name already exists!", objBrowser.Post("", "txtProfileName", strName, "btnSave", "Save"));
        }
        objBrowser.Get();
        objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnEdit");
        // Saving the unchanged name from Edit must succeed, so the taken-name check must not count
        // the profile being edited.
        Assert.Contains(SAVED, objBrowser.Post("", "btnSave", "Save"));
    }

    [Fact]
    public void UnknownSchemeCode_FailsWholeSave()
    {
        Browser objBrowser = new Browser("user");
        objBrowser.Post("", "btnCreateNew", "Create New");
        Assert.Contains("Error while saving User Profile", objBrowser.Post("", "txtProfileName", "new", "hdnSchemes", "101|999", "btnSave", "Save"));
        // The profile row is counted too: a bad scheme must roll back the whole save.
        Assert.Equal(0L, Sql("SELECT COUNT(*) FROM MFUserProfile"));
    }

    [Fact]
    public void SystemProfile_NeedsTheAccessRight()
    {
        Seed(ADMIN, "SYS", "N", "Y");
        Browser objUser = new Browser("user"), objAdmin = new Browser("admin");
        // Row reads the prefix from the View link, which both users get, so these checks look for
        // the Edit and Delete targets of the same row.
        Assert.DoesNotContain(objUser.Row("SYS") + "$lnkbtnEdit", objUser.Html);
        Assert.DoesNotContain(objUser.Row("SYS") + "$lnkbtnDelete", objUser.Html);
        Assert.DoesNotContain("chkIsSystemProfile", objUser.Html);
        Assert.Contains(objAdmin.Row("SYS") + "$lnkbtnEdit", objAdmin.Html);
        Assert.Contains("chkIsSystemProfile", objAdmin.Html);
    }

    [Fact]
    public void CreateNewAndAddScheme_DisabledAtMax_AlsoOnPostBack()
    {
        Seed(ADMIN, "SYS", "N", "Y");
        // The test expects Create New to stay enabled with three own profiles and to become
        // disabled with four, including after a post back.
        for (int i = 0; i < 3; i++)
        {
            Seed(USER, "P" + i);
        }
        Assert.DoesNotMatch("btnCreateNew\"[^>]*disabled", new Browser("user").Html);
        Seed(USER, "P3");
        Browser objBrowser = new Browser("user");
        Assert.Matches("btnCreateNew\"[^>]*disabled", objBrowser.Html);
        Assert.Matches("btnCreateNew\"[^>]*disabled", objBrowser.Post(objBrowser.Row("P3") + "$lnkbtnEdit"));

        // For the admin, five schemes fill the profile. The button must stay disabled after a save
        // refused for the taken name "sys", and enabled again once a scheme is removed.
        Seed(ADMIN, "FULL", "N", "N", 101, 102, 103, 104, 105);
        Browser objAdmin = new Browser("admin");
        Assert.Matches("btnAddScheme\"[^>]*disabled", objAdmin.Post(objAdmin.Row("FULL") + "$lnkbtnEdit"));
        Assert.Matches("btnAddScheme\"[^>]*disabled", objAdmin.Post("", "txtProfileName", "sys", "btnSave", "Save"));
        Assert.DoesNotMatch("btnAddScheme\"[^>]*disabled", objAdmin.Post("", "gvSchemelst$ctl02$lnkDel.x", "1", "gvSchemelst$ctl02$lnkDel.y", "1"));
    }

    [Fact]
    public void Default_OnlyOneProfilePerUser()
    {
        Seed(USER, "OLD", "Y");
        Browser objBrowser = new Browser("user");
        objBrowser.Post("", "btnCreateNew", "Create New");
        Assert.Contains(SAVED, objBrowser.Post("", "txtProfileName", "new", "chkDefault", "on", "btnSave", "Save"));
        // string_agg lists every default profile of user 2, so the result "NEW" alone shows the
        // old default was cleared.
        Assert.Equal("NEW", Sql("SELECT string_agg(sProfileName, ',') FROM MFUserProfile WHERE nUserId = @p0 AND isDefault = 'Y'", USER));
    }

    [Fact]
    public void ExchangeAndIsin_HiddenWithoutAllowedExchange()
    {
        foreach (int nUserId in new[] { USER, NOEXCH })
        {
            Seed(nUserId, "MINE", "N", "N", 101);
            Browser objBrowser = new Browser(nUserId == USER ? "user" : "noexch");
            string strHtml = objBrowser.Post(objBrowser.Row("MINE") + "$lnkbtnView");
            // The Exchange and ISIN headers get the noDisplay class only for the user without an
            // allowed exchange.
            Assert.Equal(nUserId == NOEXCH, strHtml.Contains("class=\"noDisplay\" scope=\"col\">Exchange<"));
            Assert.Equal(nUserId == NOEXCH, strHtml.Contains("class=\"noDisplay\" scope=\"col\">ISIN<"));
        }
    }
    #endregion

    #region Helpers

    private static int Seed(int nUserId, string strName, string strDefault = "N", string strSystem = "N", params int[] nSchemes)
    {
        // Returns the new id from RETURNING; strDefault and strSystem take "Y" or "N".
        int nProfileId = (int)Sql("INSERT INTO MFUserProfile (nUserId, sProfileName, isDefault, IsSystemProfile) VALUES (@p0, @p1, @p2, @p3) RETURNING nProfileId",
            nUserId, strName, strDefault, strSystem);
        foreach (int nSchemeCode in nSchemes)
        {
            Sql("INSERT INTO MFUserProfileScheme (nProfileId, nSchemeCode) VALUES (@p0, @p1)", nProfileId, nSchemeCode);
        }
        return nProfileId;
    }

    private static object Sql(string strSql, params object[] objValues)
    {
        using (NpgsqlConnection objConn = new NpgsqlConnection(CONN))
        using (NpgsqlCommand objCmd = new NpgsqlCommand(strSql, objConn))
        {
            objConn.Open();
            for (int i = 0; i < objValues.Length; i++)
            {
                // Values bind in order to @p0, @p1 and so on, and AddWithValue infers the database
                // type from the .NET type.
                objCmd.Parameters.AddWithValue("p" + i, objValues[i]);
            }
            // Returns the first column of the first row; COUNT(*) comes back as a long, which is
            // why the asserts compare with 2L and 0L.
            return objCmd.ExecuteScalar();
        }
    }

    /// <summary>
    /// One signed-in browser: keeps its cookies and posts back the form's own fields
    /// </summary>
    private class Browser
    {
        /// <summary>
        /// The cookie container keeps the ASP.NET session cookie, so the sign-in from the
        /// constructor carries over to later requests.
        /// </summary>
        private readonly HttpClient objClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        public string Html;

        public Browser(string strLogin)
        {
            // The login query string signs this browser in as that user; Html always holds the
            // latest page.
            Html = objClient.GetStringAsync(URL + "?login=" + strLogin).Result;
        }

        public string Get()
        {
            return Html = objClient.GetStringAsync(URL).Result;
        }

        /// <summary>
        /// The post back of __EVENTTARGET strTarget, with the form's hidden, text and checked fields, and strFields (name, value, ...) over them
        /// </summary>
        public string Post(string strTarget, params string[] strFields)
        {
            Dictionary<string, string> objForm = new Dictionary<string, string>();
            // Collects inputs from the rendered page as a browser would: hidden fields such as
            // view state, text boxes and checked boxes, leaving out disabled ones. A checked box
            // with no value attribute posts "on".
            foreach (Match objInput in Regex.Matches(Html, "<input [^>]*>"))
            {
                string strType = Attribute(objInput.Value, "type"), strName = Attribute(objInput.Value, "name");
                if (strName != null && !objInput.Value.Contains("disabled") && (strType == "hidden" || strType == "text" || objInput.Value.Contains("checked")))
                {
                    objForm[strName] = WebUtility.HtmlDecode(Attribute(objInput.Value, "value") ?? (strType == "checkbox" ? "on" : ""));
                }
            }
            // Button clicks send an empty target, and the button's own name and value come in
            // strFields.
            objForm["__EVENTTARGET"] = strTarget;
            for (int i = 0; i < strFields.Length; i += 2)
            {
                // Later pairs overwrite scraped values; for example, a typed name replaces the
                // current text of txtProfileName.
                objForm[strFields[i]] = strFields[i + 1];
            }
            HttpResponseMessage objResponse = objClient.PostAsync(URL, new FormUrlEncodedContent(objForm)).Result;
            Assert.Equal(HttpStatusCode.OK, objResponse.StatusCode);
            return Html = objResponse.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The profile list's row that holds the profile
        /// </summary>
        public string Row(string strProfileName)
        {
            // Finds the View link whose text is the profile name and takes the part of its
            // __doPostBack target before $lnkbtnView, with the page's quotes encoded as &#39;.
            // With no match the result is empty.
            return Regex.Match(Html, "__doPostBack\\(&#39;([^&]+)\\$lnkbtnView&#39;,&#39;&#39;\\)\">" + strProfileName + "<").Groups[1].Value;
        }

        private static string Attribute(string strTag, string strName)
        {
            // Needs a space before the name and a double-quoted value, the way the page renders
            // attributes.
            Match objMatch = Regex.Match(strTag, " " + strName + "=\"([^\"]*)\"");
            return objMatch.Success ? objMatch.Groups[1].Value : null;
        }
    }
    #endregion
}

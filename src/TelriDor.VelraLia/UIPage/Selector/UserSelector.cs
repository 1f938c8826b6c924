/*
 * Picker page for app login users. Initialize loads the unfiltered list, a pager button count of 5
 * and the multiple-selection flag from the page parameters, and GetUserList answers searches as a
 * web method. Results are limited to employees whose type id starts with a type id flagged 1 for
 * the logged-in EID.
 */
using System;
using JalviTec.ORM;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.Web;
using TelriDor.Web.Core.Pages;

namespace TelriDor.VelraLia.UIPage.Selector
{
    public class UserSelector : ParamsPagerController<UserSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            var data = new UserSelectorEntity();
            
            Context["UserList"] = GetUserList(data);
            Context["PagerNumericButtonCount"] = 5;
            Context["multiple"] = pageParams.Multiple;
        }

        [WebMethod]
        public DataTable GetUserList(UserSelectorEntity data)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var pars = new SqlDbParameters();
                    pars.Add("@SearchValue", "%" + data.SearchValue + "%");
                    pars.Add("@LoginEID", SessionManager.EID);
                    string WhereTerm = "";
                    if (!string.IsNullOrWhiteSpace(data.SearchValue))
                    {
                        // The search text matches user codes or full names by substring.
                        WhereTerm += $@" AND (BE.UserCode LIKE @SearchValue OR BE.FullName LIKE @SearchValue) ";
                    }

                    // The BE.Deleted filter drops login rows with no employee match, so the LEFT
                    // JOIN returns only matched rows. A user whose type id matches several flagged
                    // prefixes, such as 01 and 0101, appears once per match.
                    var sql = string.Format(@"SELECT SL.EID,BE.Typeid,BE.UserCode,BE.FullName 
                                                    FROM dbo.Sys_Loginuser SL
                                                    LEFT JOIN dbo.Bas_Employee BE ON BE.EID = SL.EID 
                                                    INNER JOIN Sys_EType_L SE ON BE.Typeid LIKE SE.typeid+'%' AND SE.flag=1
                                                    WHERE 1=1 AND SL.IsApp='1' AND BE.Deleted='0' AND SE.EID=@LoginEID {0} ", WhereTerm);
                    return db.QueryDataTable(sql, pars);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

    }

    public class UserSelectorEntity
    {
        [JsonProperty("searchvalue")]
        public string SearchValue { set; get; }
    }
    [Serializable]
    public class UserSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// Passed through to the page as the multiple flag without parsing.
        /// </summary>
        public string Multiple { set; get; }
    }
}

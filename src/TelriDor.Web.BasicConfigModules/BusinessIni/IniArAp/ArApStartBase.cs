/*
 * Drives the opening-balance list page for receivables or payables at one branch. Initialize
 * settles the type and the defaults, then stores an ArApStartBaseDataProvider in Context under
 * "list". It sets print and export rights and titles from the type and ifLine. It reads a
 * per-branch config flag through GetIniSflag to decide whether editing is enabled. ImportData and
 * IsNotSon are separate web methods that each open their own database context. GetPageInfo repeats
 * the title choice so the page title matches the Context title.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;

using Galbenia.Web;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp
{
    public class ArApStartBase : ReportBaseController<ArApStartBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // A type in the request overrides the one in the page parameters, so the provider
            // built below uses the request's value.
            base.pageParams.type = Request["type"] == null ? base.pageParams.type : Request["type"].ToString();
            base.pageParams.SID = base.pageParams.SID == null ? UserInfoSetting.SID.ToString() : base.pageParams.SID;
            base.pageParams.szPeriod = "";
            base.pageParams.Parid = base.pageParams.Parid == null ? "00000" : base.pageParams.Parid;
            base.pageParams.UserCode = base.pageParams.UserCode == null ? "" : base.pageParams.UserCode;
            base.pageParams.FullName = base.pageParams.FullName == null ? "" : base.pageParams.FullName;
            base.pageParams.ifLine = base.pageParams.ifLine;
            // The provider is created only after every default above is written, so it is built
            // from the completed parameters.
            base.Context["list"] = new ArApStartBaseDataProvider(base.pageParams);
            base.Context["sidvalue"] = UserInfoSetting.SID.ToString();
            // This recomputes the same value already stored at the start. A type must arrive
            // through the request or the parameters, because the Equals call needs a non-null
            // value.
            var type = Request["type"] == null ? base.pageParams.type : Request["type"].ToString();
            base.Context["typevalue"] = type;
            // "1" uses the receivable print and export permissions; every other type uses the
            // payable ones.
            if (type.Equals("1"))
            {
                base.Context["isPrint"] = LimitSetting.LIMIT_INI_AR_PRINT;
                base.Context["isExport"] = LimitSetting.LIMIT_INI_AR_EXPORT;
                base.Context["arapreportname"] = "应收期初";

            }
            else
            {
                base.Context["isPrint"] = LimitSetting.LIMIT_INI_AP_PRINT;
                base.Context["isExport"] = LimitSetting.LIMIT_INI_AP_EXPORT;
                base.Context["arapreportname"] = "应付期初";
            }
            // Types "1" and "2" set the flags. ifLine 0 sets isLine to true, and ifLine 1 sets it
            // to false and uses the linear-table title. Any other ifLine leaves these keys unset.
            // A type other than "1" or "2" gets an empty title and both isS and isF false.
            if (base.pageParams.type.Equals("1"))
            {
                if (base.pageParams.ifLine == 0)
                {
                    base.Context["mtitle"] = "应收期初";
                    base.Context["isS"] = true;
                    base.Context["isF"] = false;
                    base.Context["isLine"] = true;
                }
                else if (base.pageParams.ifLine == 1)
                {
                    base.Context["mtitle"] = "应收期初线性表";
                    base.Context["isS"] = true;
                    base.Context["isF"] = false;
                    base.Context["isLine"] = false;
                }
            }
            else if (base.pageParams.type.Equals("2"))
            {
                if (base.pageParams.ifLine == 0)
                {
                    base.Context["mtitle"] = "应付期初";
                    base.Context["isS"] = false;
                    base.Context["isF"] = true;
                    base.Context["isLine"] = true;
                }
                else if (base.pageParams.ifLine == 1)
                {
                    base.Context["mtitle"] = "应付期初线性表";
                    base.Context["isS"] = false;
                    base.Context["isF"] = true;
                    base.Context["isLine"] = false;
                }
            }
            else
            {
                base.Context["mtitle"] = "";
                base.Context["isS"] = false;
                base.Context["isF"] = false;
                base.Context["isLine"] = true;
            }
            // SID must be numeric text here, or Convert.ToInt32 throws. No row or a value of "0"
            // enables editing, "1" disables it, and any other value leaves IsEnabled unset.
            var ini = GetIniSflag(Convert.ToInt32(base.pageParams.SID));
            if (ini == null || ini["value"].ToString().Equals("0"))
            {
                base.Context["IsEnabled"] = true;
            }
            else if (ini["value"].ToString().Equals("1"))
            {
                base.Context["IsEnabled"] = false;
            }
            base.Context["isT3"] = !VersionInfo.IsS1OrS3Version();
        }

        /// <summary>
        /// Returns the Value column of the config row with ConfigNo '1' for this branch, or null
        /// when the branch has no such row.
        /// </summary>
        public IHashObject GetIniSflag(int SID)
        {
            IHashObject result = null;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", SID);
                result = context.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", param, commandType: CommandType.Text);
            }
            return result;
        }


        /// <summary>
        /// Runs Gp_IniToArApTotal for the given branch and passes its return value straight back to
        /// the caller.
        /// </summary>
        [WebMethod]
        public int ImportData(int SID)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", SID);
                return context.ExecuteReturnValueProcedure("Gp_IniToArApTotal", param);
            }
        }
        [WebMethod]
        public bool IsNotSon(int SID)
        {
            bool r = true;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", SID);
                // Reads the sonnum value of the branch; a missing row counts as no child branches.
                var row = context.SelectFirstRow("select sonnum from BAS_STYPE where SID=@SID ", param, commandType: CommandType.Text);
                // Only a positive sonnum makes the result false; zero, a negative count or no row
                // keeps the result true.
                if (row != null && Convert.ToInt32(row["sonnum"]) > 0)
                {
                    r = false;
                }
                else
                {
                    r = true;
                }
            }
            return r;
        }


        /// <summary>
        /// Uses the same type and ifLine mapping as Initialize. Combinations outside "1"/"2" and
        /// 0/1 give an empty title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            var mCaption = "";
            if (base.pageParams.type.Equals("1"))
            {
                if (base.pageParams.ifLine == 0)
                {
                    mCaption = "应收期初";
                }
                else if (base.pageParams.ifLine == 1)
                {
                    mCaption = "应收期初线性表";
                } 
            }
            else if (base.pageParams.type.Equals("2"))
            {
                if (base.pageParams.ifLine == 0)
                {
                    mCaption = "应付期初";
                }
                else if (base.pageParams.ifLine == 1)
                {
                    mCaption = "应付期初线性表";
                } 
            }

            return new ReportPageInfo { PageTitle = mCaption };
        }

    }

}

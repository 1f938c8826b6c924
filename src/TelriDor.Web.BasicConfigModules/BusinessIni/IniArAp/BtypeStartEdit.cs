/*
 * Builds the edit page for one BID's opening receivable or payable balance at one branch.
 * returnData gathers the BID's header fields and summed totals through BtypeStart. It joins up to
 * three phone numbers and picks the receivable or payable totals by Type. It adds the branch name
 * and the detail rows, and Initialize stores the result as "obj". Initialize then reads the
 * branch's config flag to decide IsReadOnly and sets the titles by Type. A null SID in the
 * parameters means the user's own branch throughout. CanModifyIni lets the client check, for the
 * user's own branch, whether the flag still allows changes.
 */
using System;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp
{
    public class BtypeStartEdit : ParamsPagerController<BtypeStartEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["obj"] = returnData();

            // No row or a value of "0" leaves the page editable, and "1" makes it read-only. Any
            // other value leaves IsReadOnly unset.
            var ini = GetIniSflag(Convert.ToInt32(pageParams.SID ?? UserInfoSetting.SID));
            // As in ArApStartBase, a flag of "0" or no row leaves the page editable, and "1"
            // makes it read-only.
            if (ini == null || ini["value"].ToString().Equals("0"))
            {
                Context["IsReadOnly"] = false;
            }
            else if (ini["value"].ToString().Equals("1"))
            {
                Context["IsReadOnly"] = true;
            }
            // Type 1 gets the receivable titles; any other value, including 2, gets the payable
            // ones.
            if (pageParams.Type == 1)
            {
                Context["mtitle"] = "应收期初";
                Context["inititle"] = "期初应收";
                Context["pretitle"] = "期初预收";

            }
            else
            {
                Context["mtitle"] = "应付期初";
                Context["inititle"] = "期初应付";
                Context["pretitle"] = "期初预付";
            }
            Context["isforeigncurrency"] = UserConfigSetting.IsForeignCurrency;
			Context["BillSettings_IfSType"] = UserConfigSetting.IfSType;
        }
        /// <summary>
        /// Returns a flat hash object for the page. When BtypeStart finds no row, the text fields
        /// stay empty and both totals stay 0.
        /// </summary>
        private IHashObject returnData()
        {
            var pBID = pageParams.BID;
            IHashObject map = BtypeStart(pBID, pageParams.SID ?? UserInfoSetting.SID);
            string pUsercode = "";
            string pFullname = "";
            string pPostCode = "";
            string pTelAndAddress = "";
            string pComment = "";
            string pTel1 = "";
            string pTel2 = "";
            string pTel3 = "";
            string pLinkMan = "";
            decimal pARtotal00 = 0.00M;
            decimal pAPtotal00 = 0.00M;
            decimal pPreARtotal00 = 0.00M;
            decimal pPreAPtotal00 = 0.00M;
            if (map != null)
            {
                pUsercode = map["usercode"].ToString();
                pFullname = map["fullname"].ToString();
                pPostCode = map["postcode"].ToString();
                pTelAndAddress = map["telandaddress"].ToString();
                pComment = map["comment"].ToString();
                pTel1 = map["tel1"].ToString();
                pTel2 = map["tel2"].ToString();
                pTel3 = map["tel3"].ToString();
                pLinkMan = map["linkman"].ToString();
                pARtotal00 = Convert.ToDecimal(map["artotal00"]);
                pAPtotal00 = Convert.ToDecimal(map["aptotal00"]);
                pPreARtotal00 = Convert.ToDecimal(map["ystotal00"]);
                pPreAPtotal00 = Convert.ToDecimal(map["yftotal00"]);
            }

            // Each non-empty tel1 and tel2 is followed by "/" and empty parts are skipped. For
            // example, "111", "" and "333" give "111/333", while "111", "222" and "" give
            // "111/222/" before the trim below.
            var pTel = string.Format("{0}{1}{2}",
               !string.IsNullOrEmpty(pTel1) ? string.Format("{0}/", pTel1) : "", !string.IsNullOrEmpty(pTel2) ? string.Format("{0}/", pTel2) : "",
               !string.IsNullOrEmpty(pTel3) ? string.Format("{0}", pTel3) : "");
            // The length check keeps an all-empty phone list from indexing position -1; only one
            // trailing slash is removed.
            if (pTel.Length != 0 && pTel[pTel.Length - 1] == '/')
            {
                pTel = pTel.Substring(0, pTel.Length - 1);
            }
            // Type 1 shows the receivable and pre-received totals; any other Type shows the
            // payable and prepaid totals.
            var pTotal = pageParams.Type == 1 ? pARtotal00 : pAPtotal00;
            var pPreTotal = pageParams.Type == 1 ? pPreARtotal00 : pPreAPtotal00;
            var pBID2 = pageParams.BID;
            var pSID = pageParams.SID ?? UserInfoSetting.SID;
            var pressData = new HashObject();
            pressData["usercode"] = pUsercode;
            pressData["fullname"] = pFullname;
            pressData["postcode"] = pPostCode;
            pressData["telandaddress"] = pTelAndAddress;
            pressData["linkman"] = pLinkMan;
            pressData["tel"] = pTel;
            pressData["comment"] = pComment;
            pressData["total"] = pTotal;
            pressData["pretotal"] = pPreTotal;
            pressData["BID"] = pBID2;
            pressData["type"] = pageParams.Type;
            pressData["sid"] = pSID;
            // The branch must exist with Deleted=0, because a null row from GetBaseFullName cannot
            // be indexed.
            pressData["sfullname"] = GetBaseFullName(Convert.ToInt32(pSID))["fullname"];
            pressData["details"] = GetArapIniDetails(pageParams.Type, pBID2, pSID);
            return pressData;
        }


        /// <summary>
        /// The left joins keep the BID's row when it has no total, assist or linkman rows, and
        /// isnull turns the missing sums into 0. Grouping by the descriptive columns gives one row
        /// per distinct combination, for example one per LinkMan, and only the first row is
        /// returned.
        /// </summary>
        public static IHashObject BtypeStart(int BID, int SID)
        {
            IHashObject result = null;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BID", BID);
                param.Add("@SID", SID);
                result = context.SelectFirstRow(@"select b.usercode, b.fullname, c.postcode,c.telandaddress,
                c.comment, c.tel1, c.tel2, c.tel3,d.LinkMan,
                isnull(sum(r.ARTotal00),0) as artotal00,
                isnull(sum(r.APTotal00),0) as aptotal00,
                isnull(sum(r.PreARTotal00),0) as ystotal00 ,
                isnull(sum(r.PreAPTotal00),0) as yftotal00
                from bas_btype b
                LEFT JOIN Main_BType_ARAPTotal r on r.BID=b.BID   and r.SID=@SID
                LEFT JOIN dbo.Bas_BType_Assist c ON c.BID = B.BID
                LEFT JOIN dbo.Bas_BType_LinkMan d ON b.BID = d.BID
                where  b.BID=@BID
                group by b.usercode, b.fullname, c.postcode,c.telandaddress, c.comment, c.tel1, c.tel2, c.tel3,d.LinkMan", param, commandType: CommandType.Text);
            }
            return result;

        }

        /// <summary>
        /// Returns the detail rows from Web_QueryIniDtails_Pre for the given type, branch and BID.
        /// </summary>
        private IHashObjectList GetArapIniDetails(int type, int BID, int SID)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@TYPE", type);
                param.Add("@SID", SID);
                param.Add("@BID", BID);
                return context.Select("Web_QueryIniDtails_Pre", param, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns null when the branch has no row or is marked deleted.
        /// </summary>
        public IHashObject GetBaseFullName(int SID)
        {
            IHashObject result = null;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", SID);
                result = context.SelectFirstRow("SELECT fullname FROM dbo.Bas_SType WHERE SID = @SID AND Deleted=0", param, commandType: CommandType.Text);
            }
            return result;
        }
        /// <summary>
        /// Same query as ArApStartBase.GetIniSflag: the Value of config row '1' for the branch, or
        /// null.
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
        /// Always checks the session user's branch, not the page's SID. The CASE maps a null or '0'
        /// value to 1 and anything else to 0, and the inner join needs config number 1 to exist in
        /// Sys_SType_Config.
        /// </summary>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool result = false;
            var sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID  AND a.ConfigNo=1  ";
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", UserInfoSetting.SID);
                result = context.QueryFirstOrDefault<bool>(sql, param);
            }
            return result;
        }
    }
    [Serializable]
    public class BtypeStartEditPageParams : PageBaseParams
    {
        /// <summary>
        /// A null SID falls back to the user's own branch wherever this page reads it.
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 1应收期初 2应付期初
        /// </summary>
        public int Type { get; set; }
        public int BID { get; set; }
    }
}

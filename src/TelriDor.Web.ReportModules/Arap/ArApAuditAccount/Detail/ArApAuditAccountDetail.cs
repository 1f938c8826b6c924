/*
 * Serves the reconciliation detail report page and its AJAX calls against the database. Initialize
 * reads the selected bill types and the currency list, fills Context with dates, permission flags
 * and labels, and then hands pageParams to a data provider. GetBillType and Update read and
 * rewrite the same IsSelected flags in Sys_ARAP_BillType_Config for ReportType 1, so the list that
 * Update saves is what Initialize loads on the next visit. doReconciliation flips the
 * IsCheckAccount flag of one bill in the index table that matches its bill type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

using JalviTec.ORM;

using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor;
using TelriDor.DbConnection;

using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Detail
{
    public class ArApAuditAccountDetail : ReportBaseController<ArApAuditAccountDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // BillType is set on pageParams before the data provider is built at the end of this
            // method. The provider is therefore constructed with the saved selection already
            // filled in. The value is also copied into Context for the page.
            this.pageParams.BillType = GetBillType();
            Context["BillType"] = this.pageParams.BillType;
            Context["Currencies"] = GetAccountCurrency();
            Context["startDate"] = UserConfigSetting.MothFirstDay;//取得系统起止日  
            Context["endDate"] = ApplicationUtil.GetCruDate();//取得系统起止日  
            Context["ifmulticode"] = UserConfigSetting.IfMultiCode;
            Context["isExport"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_PRINT;
            // WhichDetail "P" selects the product-detail variant, which hides the account-detail
            // button and uses the other title. Any other value, including null, gives the plain
            // detail view. GetPageInfo repeats the same choice, so the two must change together.
            if (this.pageParams.WhichDetail == "P")
            {
                Context["AccDetailBut"] = false;
                Context["Ttile"] = "往来对账商品明细表";
            }
            else
            {
                Context["AccDetailBut"] = true;
                Context["Ttile"] = "往来对账明细表";
            }
            // The third-party payment setting chooses between two label texts for brains and sets
            // sebrains to match.
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                Context["brains"] = "结算";
                Context["sebrains"] = true;
            }
            else
            {
                Context["brains"] = "往来";
                Context["sebrains"] = false;
            }
            Context["isthirdpay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["ArApAuditAccountDetailDataSource"] = new ArApAuditAccountDetailDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            if (this.pageParams.WhichDetail == "P")
            {
                return new ReportPageInfo { PageTitle = "往来对账商品明细表" };
            }
            return new ReportPageInfo { PageTitle = "往来对账明细表" };
        }

        /// <summary>
        /// The entity argument is ignored, and the result is always
        /// LIMIT_BTYPE_RECONCILIATION_SEARCH_DETAIL_0.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string pageId = "LIMIT_BTYPE_RECONCILIATION_SEARCH_DETAIL";
            return string.Format("{0}_0", pageId);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// Returns a list whose first entry is a fixed item with CID 0 and a built-in name. After
        /// it come every ac_currency row with Deleted = 0, highest sysrow first. The database
        /// context is disposed when the using block ends.
        /// </summary>
        private List<AcCurrencyDto> GetAccountCurrency()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                List<AcCurrencyDto> lstAcCurrencyDto = new List<AcCurrencyDto>();

                AcCurrencyDto acCurrencyDto = new AcCurrencyDto { CID = 0, FullName = "综合本位币" };
                lstAcCurrencyDto.Add(acCurrencyDto);

                var dt = db.Query<AcCurrencyDto>("SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow desc");
                lstAcCurrencyDto.AddRange(dt);

                return lstAcCurrencyDto;
            }
        }
        [WebMethod]
        public string GetBillType()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // FOR XML PATH concatenates each selected BillType for ReportType 1 as ",a,b,c",
                // and STUFF removes the leading comma. For example, selected types 11, 34 and 159
                // give "11,34,159". Types 804, 805 and 806 are left out unless Sys_SysData has a
                // ProdcutClassify row with value 1 or 999. With no matching rows the concatenation
                // is NULL, so null is returned.
                return db.ExecuteScalar<string>(@"SELECT STUFF((
           SELECT ',' + CONVERT(VARCHAR, BillType) FROM[Sys_ARAP_BillType_Config] where IsSelected = 1 and ReportType =1
            AND
            (
                EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))
                OR (NOT EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))  AND BillType NOT IN (804,805,806))
            )
            FOR XML PATH('')), 1, 1, '')");
            }
        }

        /// <summary>
        /// Saves the bill-type selection, where Billtype is a comma-separated list such as
        /// "11,34,159" that is split in SQL by dbo.f_split. The first statement clears IsSelected
        /// on every ReportType 1 row, and the second sets it on the listed types. Because of that
        /// order, any type missing from the list ends up unselected.
        /// </summary>
        [WebMethod]
        public void Update(string Billtype)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlp = new SqlDbParameters();
                sqlp.Add("@Billtype", Billtype);
                var sql = @"UPDATE [Sys_ARAP_BillType_Config] SET IsSelected = 0  where ReportType =1
            UPDATE [Sys_ARAP_BillType_Config] SET IsSelected = 1 where ReportType =1 and Billtype in(SELECT * from dbo.f_split(@Billtype,','))";
                // ExecuteScalar runs the two-statement batch, and its result is discarded.
                db.ExecuteScalar<string>(sql, sqlp);
            }
        }

        /// <summary>
        /// Toggles the IsCheckAccount flag of one bill: '1' becomes '0' and any other value becomes
        /// '1'. The target table is chosen by comparing billtype as an exact string. An unlisted
        /// type changes nothing and returns "1". Only the first branch uses bid; the other branches
        /// update every row with the given billnumberid. The returned string is whatever
        /// ExecuteScalar yields for the update.
        /// </summary>
        [WebMethod]
        public string doReconciliation(string billnumberid, string billtype, string bid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlp = new SqlDbParameters();
                sqlp.Add("@billnumberid", billnumberid);
                sqlp.Add("@billtype", billtype);
                sqlp.Add("@bid", bid);

                if (billtype == "129" || billtype == "128"
                    || billtype == "115" || billtype == "116")
                {
                    // For these types the flag is kept per line in Bill_AddebtBill, keyed by
                    // billnumberid and bid, and Bill_ARAPIndex is then derived from it: 1 when no
                    // line of the bill is still 0, otherwise 0. Example: a bill has two lines,
                    // both 0. Toggling the first gives 1 and 0, so the index stays 0. Toggling the
                    // second then gives 1 and 1, so the index becomes 1.
                    var sql = @"UPDATE Bill_AddebtBill SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid and bid = @bid 
                                 UPDATE Bill_ARAPIndex SET IsCheckAccount = 1 WHERE BillNumberID = @BillNumberID AND NOT EXISTS(SELECT BillNumberID FROM Bill_AddebtBill b WHERE b.IsCheckAccount = 0 AND b.BillNumberID = @BillNumberID)
                                 UPDATE Bill_ARAPIndex SET IsCheckAccount = 0 WHERE BillNumberID = @BillNumberID AND EXISTS(SELECT BillNumberID FROM Bill_AddebtBill b WHERE b.IsCheckAccount = 0 AND b.BillNumberID = @BillNumberID)";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "190" || billtype == "4"
                    || billtype == "66" || billtype == "450"
                    || billtype == "189")
                {
                    var sql = @"UPDATE Bill_ARAPIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "159")
                {
                    var sql = @"UPDATE Bill_CredenceIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "36" || billtype == "93")
                {
                    var sql = @"UPDATE Bill_FundIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "305" || billtype == "215")
                {
                    var sql = @"UPDATE Bill_RetailIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "145" || billtype == "160"
                    || billtype == "11" || billtype == "45")
                {
                    var sql = @"UPDATE Bill_SaleIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "181" || billtype == "312")
                {
                    var sql = @"UPDATE Bill_VIPChargeIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "34" || billtype == "6"
                    || billtype == "161")
                {
                    var sql = @"UPDATE Bill_BuyIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "804" || billtype == "805")
                {
                    var sql = @"UPDATE Bill_SubcontractIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                else if (billtype == "806")
                {
                    var sql = @"UPDATE Bill_SubcontractShareFeeIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid";
                    return db.ExecuteScalar<string>(sql, sqlp);
                }
                return "1";
            }
        }
    }
}

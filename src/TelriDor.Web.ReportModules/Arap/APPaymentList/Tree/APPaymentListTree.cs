/*
 * Drives the tree-style payment analysis report, the entry page of this group. Initialize sets the
 * default date ranges, the currency list and labels, and bill types that depend on the product
 * classification. It writes the bill types into pageParams before building the
 * APPaymentListTreeDataProvider. The provider's Query sends the filters to Web_BType_PaymentList
 * in tree mode, with IsLine 0 and a caller-given FromLevel. It substitutes a fixed bill-type list
 * when none is given, then blanks negative credits through Gettable. SetQueryParams copies every
 * filter except OperatorID from each incoming argument.
 */
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Tree
{
    public class APPaymentListTree : ReportBaseController<APPaymentListTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The default range runs from the first day of the month to the current date. The
            // second range starts at the fixed 1980-01-01 and ends today.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.CruDate;
            this.Context["cstartdate"] =  "1980-01-01";
            this.Context["cenddate"] = UserConfigSetting.CruDate;
            this.Context["accurrency"] = GetAC_CURRENCY();
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["billnames"] = GetBillNames();
            this.Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify;
            // The bill-type list is computed once and set on pageParams before the provider is
            // constructed below, so the provider is built from parameters that already carry it.
            string billtypes = GetBillTypes();
            this.Context["billtypes"] = billtypes;
            this.pageParams.BillTypes = billtypes;
            this.Context["DwHkListDataSource"] = new APPaymentListTreeDataProvider(this.pageParams);
            // showV3 is true for either of the two version checks.
            this.Context["showV3"] = VersionInfo.IsS6Version() || VersionInfo.IsS9Version();
            this.Context["showCombin"] = UserConfigSetting.CombinAtionProduct ;
            // The FY column shows only when expensetoar equals exactly 1.
            this.Context["showFY"] = UserConfigSetting.expensetoar ==1;
            this.Context["billtypes"] = this.pageParams.BillTypes;
            this.Context["search"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_SEARCH;
            this.Context["isprint"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_PRINT;
            this.Context["isexport"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_EXPORT;
            // The same two ProdcutClassify values as GetBillTypes pick the branch. Each
            // allbilltypes string here matches what GetBillTypes returns for that branch.
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")//产品版
            {
                this.Context["allbilltypes"] = "34,6,161,128,129,190,66,450,36,804,805,806,190,66,159";
                this.Context["showproduct"] = true;
                this.Context["showsubcontracttotal"] = UserConfigSetting.IsForeignCurrency;
            }
            else
            {
                
                this.Context["allbilltypes"] = "34,6,161,128,129,190,66,450,36,190,66,159";
                this.Context["showproduct"] = false;
                this.Context["showsubcontracttotal"] = false;
            }
        }

        /// <summary>
        /// Reads cid, fullname (aliased as cfullname) and rate from Ac_Currency. It then inserts a
        /// cid 0 entry first with no rate, so an all-currencies choice heads the list. The data is
        /// returned after the context is disposed.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var data = ctx.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                data.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                return data;
            }
        }
        /// <summary>
        /// 根据产品版类型判定单据类型变量
        /// </summary>
        /// <returns>返回单据字符串</returns>
        private string GetBillNames()
        {
            // Returns a newline-separated label list whose first entry is a heading. The product
            // branch adds three entries after the shared ones.
            string billname = "";
            if (SysDataSetting.ProdcutClassify == "1"|| SysDataSetting.ProdcutClassify == "999")
            {
                 //S6产品版及S9单据类型变量;
                billname = "单据类型列表\n费用单\n付款单\n往来核销单\n采购入库单\n采购退货单\n采购换货单\n业务凭证\n预付款单\n付款单\n应付增加单\n应付减少单\n预付款单\n委外完工验收单\n委外完工退货单\n委外加工费用单\n";
            }
            else//非产品版单据类型变量
            {
                billname = "单据类型列表\n费用单\n付款单\n往来核销单\n采购入库单\n采购退货单\n采购换货单\n业务凭证\n预付款单\n付款单\n应付增加单\n应付减少单\n预付款单n";

            }
            return billname;
        }
        /// <summary>
        /// 根据产品版名称获取单据类型值；
        /// </summary>
        /// <returns></returns>
        private string GetBillTypes()
        {
            // ProdcutClassify "1" or "999" yields the longer list with ids 804, 805 and 806 added;
            // every other value yields the shorter one.
            string billname = "";
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify=="999")
            {
                //S6产品版;
                billname = "34,6,161,128,129,190,66,450,36,804,805,806,190,66,159";
            }
            else//非产品版单据类型变量
            {
                billname = "34,6,161,128,129,190,66,450,36,190,66,159";
            }
            return billname;
        }
        public override ReportPageInfo GetPageInfo()
        {
            // PageID reuses the name of the search permission that Initialize exposes as search.
            return new ReportPageInfo() 
            {
                PageID = "LIMIT_BTYPEBANKPAYMONEY_SEARCH",
                PageTitle = "结算单位付款分析树形表" 
                
            };
        }
    }
    /// <summary>
    /// 结算单位付款分析_树形表数据源
    /// </summary>
    [Serializable]
    public class APPaymentListTreeDataProvider : MemoryDataProviderBase<APPaymentListTreePageParam>
    {
        /// <summary>
        /// Unlike the line and distribution providers, this one passes true as the base's third
        /// argument.
        /// </summary>
        public APPaymentListTreeDataProvider(APPaymentListTreePageParam argument) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true) { }

        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters dbParam = new TelriDor.DbConnection.SqlDbParameters(); 
            dbParam.Add("@OperatorID", this.queryParams.OperatorID);
            // A null BillTypes or the value "-1" falls back to the fixed list here; any other
            // value, such as "34,6", is passed through as given.
            dbParam.Add("@BillTypes", this.queryParams.BillTypes.AsEmptyIfNull() == "-1"|| this.queryParams.BillTypes == null ? "34,6,161,201,804,805,190,66,806,36,128,129,450" : this.queryParams.BillTypes.AsEmptyIfNull());
            dbParam.Add("@CID", this.queryParams.CID);
            // The dates are sent without AsEmptyIfNull, because SetQueryParams already normalizes
            // them.
            dbParam.Add("@StartDate", this.queryParams.StartDate);
            dbParam.Add("@EndDate", this.queryParams.EndDate);
            dbParam.Add("@CStartDate", this.queryParams.CStartDate.AsEmptyIfNull());
            dbParam.Add("@CEndDate", this.queryParams.CEndDate.AsEmptyIfNull());
            // The single BID string fills the procedure's @BIDS argument.
            dbParam.Add("@BIDS", this.queryParams.BID.AsEmptyIfNull());
            dbParam.Add("@SIDS", this.queryParams.SIDS.AsEmptyIfNull());
            dbParam.Add("@EIDS", this.queryParams.EIDS.AsEmptyIfNull());
            dbParam.Add("@ParID", this.queryParams.ParID.AsEmptyIfNull());
           dbParam.Add("@IsLine", 0);
            // FromLevel comes from the caller, where the line provider always sends 0.
            dbParam.Add("@FromLevel", this.queryParams.FromLevel);
            using (TelriDor.DbConnection.IDbContext ctx = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                // Here the fourth argument is 120, where the line provider passes null.
                var temp = ctx.QueryDataTable("Web_BType_PaymentList", dbParam, null, 120, CommandType.StoredProcedure);
                return Gettable(temp);
            }
        }
        /// <summary>
        /// Has the same rule as the line provider: any credit below zero becomes DBNull, and zero,
        /// positive and DBNull values stay. The table is changed in place and returned.
        /// </summary>
        public DataTable Gettable(DataTable t )
        {
            for (var i = 0; i < t.Rows.Count; i++)
            {
                //如果贷方小于零则置空
                if (t.Rows[i]["credit"] != DBNull.Value && Convert.ToDecimal(t.Rows[i]["credit"].ToString()) < 0)
                {
                    t.Rows[i]["credit"] = DBNull.Value;
                }
            }
            return t;
        }
        /// <summary>
        /// Every filter is taken from the argument. OperatorID is not, so it keeps the session EID
        /// set when queryParams was constructed.
        /// </summary>
        public override void SetQueryParams(APPaymentListTreePageParam argument)
        {
            this.queryParams.BillTypes = argument.BillTypes.AsEmptyIfNull();
            this.queryParams.CID = argument.CID;
            this.queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            this.queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            this.queryParams.CStartDate = argument.CStartDate.AsEmptyIfNull();
            this.queryParams.CEndDate = argument.CEndDate.AsEmptyIfNull();
            this.queryParams.BID = argument.BID;
            this.queryParams.SIDS = argument.SIDS.AsEmptyIfNull();
            this.queryParams.EIDS = argument.EIDS.AsEmptyIfNull();
            queryParams.ParID = argument.ParID.AsEmptyIfNull(); ;
            queryParams.FromLevel = argument.FromLevel;
        }
        /// <summary>
        /// These are the same summary columns as the line report except paymentcount.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("buyintotal");
            items.Add("buyinintotal");
            items.Add("buybackintotal");
            items.Add("subcontracttotal");
            items.Add("paymenttotal");
            items.Add("preferencemoney");
            items.Add("adjusttotal");
            items.Add("aptotal00");
            items.Add("termaptotal");
            items.Add("aptotal");
            items.Add("credit");
            items.Add("nbuyintotal");
            items.Add("nbuyinintotal");
            items.Add("nbuybackintotal");
            items.Add("nsubcontracttotal");
            items.Add("npaymenttotal");
            items.Add("npreferencemoney");
            items.Add("nadjusttotal");
            items.Add("naptotal00");
            items.Add("ntermaptotal");
            items.Add("naptotal");
            items.Add("ninvoicemoney");
            items.Add("invoicemoney");
        }
    }
   
    [Serializable]
    public class APPaymentListTreePageParam : PageBaseParams
    {
        public APPaymentListTreePageParam()
        {
            // The operator defaults to the session's EID whenever a parameter set is created.
            this.OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public String BillTypes { get; set; }
        public int CID { get; set; }
        public String StartDate { get; set; }
        public String EndDate { get; set; }
        /// <summary>
        /// BID is a string here, while the detail page's BID is an int.
        /// </summary>
        public String BID { get; set; }
        public String SIDS { get; set; }
        public String EIDS { get; set; }
        public String ParID { get; set; }
        public String CStartDate { get; set; }
        public String CEndDate { get; set; }
        public int FromLevel { get; set; } 
    }
}

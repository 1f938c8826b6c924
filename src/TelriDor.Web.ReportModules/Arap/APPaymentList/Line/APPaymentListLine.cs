/*
 * Builds a flat, line-style payment analysis report. The controller fills Context with dates,
 * filters, permission flags and display switches. It stores an APPaymentListLineDataProvider built
 * from the same page parameters. That provider's Query sends every filter to the stored procedure
 * Web_BType_PaymentList in line mode. It passes the result through Gettable, which blanks negative
 * credit values before the table is returned. SetQueryParams refreshes only the code, name and
 * date filters, and AddSummaryItems lists the columns to total.
 */
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Line
{
    public class APPaymentListLine : ReportBaseController<APPaymentListLinePageParam>
    {
        /// <summary>
        /// Every filter the page received is echoed into Context, which lets the view keep showing
        /// and resending them.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.Context["startdate"] = this.pageParams.StartDate;
            this.Context["enddate"] = this.pageParams.EndDate;
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["BillTypes"] = this.pageParams.BillTypes;
            this.Context["CID"] = this.pageParams.CID;
            this.Context["CStartDate"] = this.pageParams.CStartDate;
            this.Context["CEndDate"] = this.pageParams.CEndDate;
            this.Context["EIDS"] = this.pageParams.EIDS;
            this.Context["SIDS"] = this.pageParams.SIDS;
            this.Context["isprint"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_PRINT;
            this.Context["isexport"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_EXPORT;
            // The view gets TypeId under the key BTypeId, and the provider sends the same value as
            // @ParID.
            this.Context["BTypeId"] = this.pageParams.TypeId;
            this.Context["DwHkFxLineDataSource"] = new APPaymentListLineDataProvider(this.pageParams);
            // ProdcutClassify "1" and "999" both take the product branch. There showproduct is
            // true and showsubcontracttotal follows IsForeignCurrency; any other value hides both.
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")//产品版
            {
                this.Context["showproduct"] = true;
                this.Context["showsubcontracttotal"] = UserConfigSetting.IsForeignCurrency;
            }
            else
            {
                this.Context["showproduct"] = false;
                this.Context["showsubcontracttotal"] = false;
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "结算单位付款分析线性表" };
        }
    }
    [Serializable]
    public class APPaymentListLineDataProvider : MemoryDataProviderBase<APPaymentListLinePageParam>
    {
        /// <summary>
        /// The base receives the session connection string, the argument and false.
        /// </summary>
        public APPaymentListLineDataProvider(APPaymentListLinePageParam argument) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false) { }

        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters dbParam = new TelriDor.DbConnection.SqlDbParameters();
            dbParam.Add("@OperatorID", this.queryParams.OperatorID);
            dbParam.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            dbParam.Add("@CID", queryParams.CID);
            dbParam.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            dbParam.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            dbParam.Add("@CStartDate", queryParams.CStartDate.AsEmptyIfNull());
            dbParam.Add("@CEndDate", queryParams.CEndDate.AsEmptyIfNull());
            dbParam.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            dbParam.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            // TypeId, not the ParID property, supplies @ParID here.
            dbParam.Add("@ParID", queryParams.TypeId);
            dbParam.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());//客户
            dbParam.Add("@UserCode", queryParams.BTypeCode.AsEmptyIfNull());
            dbParam.Add("@FullName", queryParams.BTypeName.AsEmptyIfNull());
            // Line mode always sends fixed values of IsLine 1 and FromLevel 0, where the tree
            // provider sends 0 and a caller-chosen level.
            dbParam.Add("@IsLine", 1);
            dbParam.Add("@FromLevel", 0);
            dbParam.Add("@IsLine", 1);
            using (TelriDor.DbConnection.IDbContext ctx = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var temp = ctx.QueryDataTable("Web_BType_PaymentList", dbParam, null, null, CommandType.StoredProcedure);
                // The raw table is post-processed before the context is disposed and the rows are
                // handed back.
                return Gettable(temp);
            }
        }
        /// <summary>
        /// Walks every row in place and returns the same table. A credit that is not DBNull is
        /// parsed through its string form; if it is below zero it becomes DBNull. For example -5.00
        /// becomes empty, while 0 and 12.30 stay, and DBNull is left alone. A non-numeric credit
        /// string would make Convert.ToDecimal throw.
        /// </summary>
        public DataTable Gettable(DataTable t)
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
        /// Only the code, name and date filters are refreshed; CID, EIDS, SIDS, TypeId and the rest
        /// keep their current query values.
        /// </summary>
        public override void SetQueryParams(APPaymentListLinePageParam argument)
        {
            this.queryParams.BTypeCode = argument.BTypeCode.AsEmptyIfNull();
            this.queryParams.BTypeName = argument.BTypeName.AsEmptyIfNull();
            this.queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            this.queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }
        /// <summary>
        /// These are the columns totalled for the report, in both the plain and n-prefixed forms.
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
            items.Add("paymentcount");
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
    public class APPaymentListLinePageParam : PageBaseParams
    {
        /// <summary>
        /// The operator defaults to the session's EID, as in the other page parameter classes.
        /// </summary>
        public APPaymentListLinePageParam()
        {
            this.OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public String BillTypes { get; set; }
        public int CID { get; set; }
        public String StartDate { get; set; }
        public String EndDate { get; set; }
        public String EIDS { get; set; }
        public String SIDS { get; set; }
        public String TypeId { get; set; }
        public String BTypeCode { get; set; }
        public String BTypeName { get; set; }
        public String CStartDate { get; set; }
        public String CEndDate { get; set; }
        public String ParID { get; set; }
        //客户ids
        public String BIDS { get; set; }
    }
}

/*
 * Provides the grid data for the bill settlement and invoicing analysis. SetQueryParams copies the
 * filter values sent from the client onto the held queryParams. Query then normalizes the query
 * mode, may override the business-unit filter, sets the bill type, and calls the
 * Web_QueryCompleteTotalBill stored procedure with a fixed sort order. AddSummaryItems names the
 * local and foreign-currency total columns, then hands off to the base overload for more.
 * BillJsAnalyzePageParam carries the filters, and it takes the operator from the session when it
 * is constructed.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;


namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{
    #region 数据提供类

    [Serializable]
    public class BillJsAnalyzeDataProvider : ReportMemoryDataSource<BillJsAnalyzePageParam>
    {
        public BillJsAnalyzeDataProvider(BillJsAnalyzePageParam queryParams) : base(
          ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        /// <summary>
        /// Fields are copied one by one, so OperatorId, DiyConditon and the sort fields are not
        /// taken from argument; they keep the values already on queryParams.
        /// </summary>
        public override void SetQueryParams(BillJsAnalyzePageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Eid = argument.Eid;
            queryParams.did = argument.did;
            queryParams.sid = argument.sid;
            queryParams.KTypeId = argument.KTypeId;
            queryParams.BillCode = argument.BillCode;
            queryParams.radCx = argument.radCx;
            queryParams.radJs = argument.radJs;
            queryParams.CID = argument.CID;
            queryParams.BillTypeId = argument.BillTypeId;
            queryParams.Btype = argument.Btype;
            queryParams.IncludeQc = argument.IncludeQc;
            queryParams.GBTypeId = argument.GBTypeId;
            queryParams.BillType = argument.BillType;
            queryParams.IsInvoiceDone = argument.IsInvoiceDone;
        }

        protected override DataTable Query()
        {
            // A missing query mode is treated as "0". The first branch then runs, and radCx
            // reaches the procedure as "0" rather than null.
            if (queryParams.radCx == null)
            {
                queryParams.radCx = "0";
            }

            // The two branches differ in the business-unit pattern they set when expensetoar is 1:
            // "00001%" in this branch and "00002%" in the other. Either pattern replaces any Btype
            // the caller supplied.
            if (queryParams.radCx.ToString() == "0")
            {
                var typeString = "11,45,305,215,141,148,149,93,85,160,167,168,172,178,186,195,196,200,179,181,312,182,450,115,116,424,426";
                if (UserConfigSetting.Assets == 1)
                {
                    typeString += ",213";
                } 
                if (UserConfigSetting.expensetoar == 1)
                {
                    typeString += ",36";
                    queryParams.Btype = "00001%";

                }
                if (UserConfigSetting.IsInvoice)
                {
                    typeString += ",405";
                }
                if (UserConfigSetting.CombinAtionProduct)
                {
                    typeString += ",12,46";
                }
                // In both branches BillTypeId is taken from BillType, so any BillTypeId the caller
                // set is overwritten before the procedure call.
                queryParams.BillTypeId = queryParams.BillType;

            }
            else
            {
                var typeString = "34,6,145,151,150,84,161,170,36,450,128,129,130,131,423,804,805,806";
                if (UserConfigSetting.Assets == 1)
                {
                    typeString += ",212";
                }
                if (UserConfigSetting.expensetoar == 1)
                {
                    queryParams.Btype = "00002%";

                }

                if (UserConfigSetting.IsInvoice)
                {
                    typeString += ",404";
                }
               
                queryParams.BillTypeId = queryParams.BillType;

            }
            

            // Most values pass through unchanged. Ordering is fixed to the literal "billdate
            // asc,billcode" with OrderType "asc", rather than read from the page parameter fields.
            var parameters = new SqlDbParameters();
            parameters.Add("OperatorId", queryParams.OperatorId);
            parameters.Add("StartDate", queryParams.StartDate);
            parameters.Add("@GBTypeId", queryParams.GBTypeId);
            parameters.Add("EndDate", queryParams.EndDate);
            parameters.Add("eid", queryParams.Eid);
            parameters.Add("did", queryParams.did);
            parameters.Add("sid", queryParams.sid);
            parameters.Add("KTypeId", queryParams.KTypeId);
            parameters.Add("BillCode", queryParams.BillCode);
            parameters.Add("radCx", queryParams.radCx);
            parameters.Add("radJs", queryParams.radJs);
            parameters.Add("BillTypeId", queryParams.BillTypeId);
            parameters.Add("OrderField", "billdate asc,billcode");
            parameters.Add("OrderType", "asc");
            parameters.Add("CID", queryParams.CID);
            parameters.Add("Btype", queryParams.Btype);
            parameters.Add("IncludeQc", queryParams.IncludeQc);
            parameters.Add("IsInvoiceDone", queryParams.IsInvoiceDone);
            parameters.Add("@diyconditon", queryParams.DiyConditon);
            using (var dbContext = DbContextFactory.Create())
            {
                // The procedure's table is returned as is. The grid's totals come from the columns
                // listed in AddSummaryItems.
                DataTable dt = dbContext.QueryDataTable("Web_QueryCompleteTotalBill", parameters, null, 120);
                return dt;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // All twelve columns are listed unconditionally, unlike the reconciliation provider,
            // which adds its foreign-currency totals only in some cases.
            items.Add("totalmoney");//总金额
            items.Add("totaljsmoney");//已结算金额合计
            items.Add("chargeofftotal");//核销金额
            items.Add("totalwjsmoney");//未结算金额合计
            items.Add("preferencemoney");//优惠金额合计
            items.Add("invoicemoney");//已开票金额
            items.Add("ntotalmoney");//外币总金额
            items.Add("ntotaljsmoney");//外币已结算金额合计
            items.Add("nchargeofftotal");//外币核销金额
            items.Add("ntotalwjsmoney");//外币未结算金额合计
            items.Add("npreferencemoney");//外币优惠金额合计
            items.Add("ninvoicemoney");//外币已开票金额
            // The base overload adds further summary items according to its flags. The last flag
            // follows the user setting IsUseDefineTextSum.
            AddSummaryItems(items, true,false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "单据结算开票分析";
        }
    }
    #endregion

    #region 页面参数类
    [Serializable]
    public class BillJsAnalyzePageParam : PageBaseParams
    {
        /// <summary>
        /// Default sort values. Query sends its own literal values for both, so these fields do not
        /// change the procedure's ordering.
        /// </summary>
        public string OrderField = "billdate asc,billcode";
        public string OrderType = "asc";
        /// <summary>
        /// The operator ID comes from the session EID when the object is created. SetQueryParams
        /// does not copy it, so the held instance keeps this value.
        /// </summary>
        public BillJsAnalyzePageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId
        {
            get;
            set;
        }
        public string Btype
        {
            get;

            set;
        }

        public string cxfs
        {
            get;
            set;
        }

        public string BillTypeId
        {
            get;
            set;
        }

        public string BillType
        {
            get;
            set;
        }

        public string GBTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// Query mode. Query replaces null with "0" before the procedure call.
        /// </summary>
        public string radCx
        {
            get;
            set;
        }
        public string radJs
        {
            get;
            set;
        }

        public string jsfs
        {
            get;
            set;
        }

        public int CID
        {
            get;
            set;
        }

        public string BillCode
        {
            get;
            set;
        }

        public string KTypeId
        {
            get;
            set;
        }

        public int IncludeQc
        {
            get;
            set;
        }

        public string btypeid
        {
            get;
            set;
        }

        public string etypeid = "";

        public string Eid
        {
            get;
            set;
        }

        public string did
        {
            get;
            set;
        }


        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }

        public int sid
        {
            get;
            set;
        }

        public int IsInvoiceDone
        {
            get;
            set;
        }

        public String DiyConditon { get; set; } = "";
    }
    #endregion
}

/*
 * Supplies data tables to selector grids and a report list by copying page-parameter values into
 * SQL parameters and running one stored procedure or text query per call. Each provider keeps its
 * parameters in queryParams: SetQueryParams updates them, and Query reads them on the next load.
 * Query opens a database context and disposes it within that single call. Three classes call
 * stored procedures by name. The bill-type selector builds a SELECT over dbo.BillName whose type
 * lists depend on user settings and the product version.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Report;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class ShowSingleGridStockInTimetDataProvider : MemoryDataProviderBase<ShowSingleGridStockInTimePageParam>
    {
        public ShowSingleGridStockInTimePageParam saveparam = new ShowSingleGridStockInTimePageParam();
        public ShowSingleGridStockInTimetDataProvider(ShowSingleGridStockInTimePageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Returns stock-in-time quantities for one product. Apart from the operator and
        /// IsCombineds, each page-parameter value is forwarded unchanged under the procedure's
        /// parameter name.
        /// </summary>
        protected override DataTable Query()
        {
            // With no product ID there is nothing to look up. An empty table with no columns is
            // returned, and no database context is created.
            if (string.IsNullOrEmpty(this.queryParams.PtypeID)) { return new DataTable(); }
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            // The operator comes from the current session, not from the page parameters.
            sqlDbParameters.Add("@OperatorID", SessionManager.EID); 
            sqlDbParameters.Add("@strPtypeid", this.queryParams.PtypeID);
            sqlDbParameters.Add("@strKtypeid", this.queryParams.ktypeid);
            sqlDbParameters.Add("@strQty",this.queryParams.Qty);
            sqlDbParameters.Add("@strUnit", this.queryParams.IsUnittwo);
            sqlDbParameters.Add("@stypeid", this.queryParams.StypeID);
            sqlDbParameters.Add("@cargoidin", this.queryParams.CargoIDIn);
            sqlDbParameters.Add("@cargofullnamein", this.queryParams.CargoFullNameIn);
            sqlDbParameters.Add("@outcargoid", this.queryParams.outcargoid);
            sqlDbParameters.Add("@outcargofullname", this.queryParams.outcargofullname);

            sqlDbParameters.Add("@goodsnumbers", this.queryParams.Goodsnumbers);
            sqlDbParameters.Add("@ProduceDates", this.queryParams.ProduceDates);
            sqlDbParameters.Add("@ValidDates", this.queryParams.ValidDates);
            sqlDbParameters.Add("@ItemIDs", this.queryParams.ItemIDs);
            sqlDbParameters.Add("@isap", this.queryParams.IsAp);
            sqlDbParameters.Add("@IsCombineds", this.queryParams.IsAp);
            // IsCombineds is converted to 0/1 text. A single value with no separator maps "False"
            // to "0" and any other text to "1". A lone "|" becomes empty. A pipe-separated list
            // has each literal replaced, so "True|False" becomes "1|0", and an empty string stays
            // empty.
            if (this.queryParams.IsCombineds.Length > 0 && !this.queryParams.IsCombineds.Contains("|"))
            {
                sqlDbParameters.Add("@IsCombineds", this.queryParams.IsCombineds == "False" ? "0" : "1");
            }
            else if (this.queryParams.IsCombineds == "|")
            {
                sqlDbParameters.Add("@IsCombineds", "");
            }
            else sqlDbParameters.Add("@IsCombineds", this.queryParams.IsCombineds.Replace("False", "0").Replace("True", "1").Replace("false", "0").Replace("true", "1"));
            // The context lives only for this query and is disposed when the using block exits
            // with the returned table.
            using (var ectx = DbContextFactory.Create())
            {
                return ectx.QueryDataTable("Web_QueryStockInTimeQty", sqlDbParameters);
            }
        }
        /// <summary>
        /// ClearAll is called on the configured cache provider before the parameter object is
        /// replaced, so every parameter change empties that cache before the next query.
        /// </summary>
        public override void SetQueryParams(ShowSingleGridStockInTimePageParam argument)
        {
            Settings.CacheProvider.ClearAll();
            queryParams = argument;
        }

    }

    [Serializable]
    public class BillPTypeUnitConvertDataProvider : MemoryDataProviderBase<BillPTypeUnitConvertPageParam>
    {

        public BillPTypeUnitConvertDataProvider(BillPTypeUnitConvertPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }


        /// <summary>
        /// Looks up unit-conversion price information. All twelve values are passed to the
        /// procedure as they are, with no null normalization.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@MUID",this.queryParams.MUID);
            sqlDbParameters.Add("@PID", this.queryParams.PID);
            sqlDbParameters.Add("@CID",this.queryParams.CID);
            sqlDbParameters.Add("@SID",this.queryParams.SID);
            sqlDbParameters.Add("@BID", this.queryParams.BID);
            sqlDbParameters.Add("@DealBID", this.queryParams.DealBID);
            sqlDbParameters.Add("@BillType", this.queryParams.BillType);
            sqlDbParameters.Add("@KID", this.queryParams.KID);
            sqlDbParameters.Add("@EID", this.queryParams.EID);
            sqlDbParameters.Add("@BillDate", this.queryParams.BillDate);
            sqlDbParameters.Add("@VipCardNo", this.queryParams.VipCardNo);
            sqlDbParameters.Add("@InputPrice", this.queryParams.InputPrice);
            using (var ectx = DbContextFactory.Create())
            {
                return ectx.QueryDataTable("Web_QueryConvertUnitPriceInfo", sqlDbParameters);
            }
        }
        public override void SetQueryParams(BillPTypeUnitConvertPageParam queryParams)
        {
        }

    }

    [Serializable]
    public class BillTypeSelectorDataProvider : SelectorSpDataProviderBase<BillTypeSelectorPageParam>
    {
        #region Constructor
        public BillTypeSelectorDataProvider(BillTypeSelectorPageParam queryParams)
            : base(queryParams)
        {
        }
        #endregion

        /// <summary>
        /// The first and count arguments are not used, so the whole filtered list comes back from
        /// one query. BillType 419 selects one set of bill types and any other value selects the
        /// other set. Each set is extended by the IfSType, CombinAtionProduct and IsInvoice
        /// settings and by the version check.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            string procName = string.Empty;
            SqlDbParameters filterParams = new SqlDbParameters();
            // A null filter becomes empty, so the LIKE pattern reduces to '%%' and matches every
            // non-null bill name.
            filterParams.Add("@Filter", this.queryParams.Filter.AsEmptyIfNull());

            if (this.queryParams.BillType == 419)//盘点配置
            {
                string strBillTypes = string.Empty;
                strBillTypes = "305,11 ,160,140,6,161,146,17,21,202,9,87,72,16,168,172,183,421"; //基础+采购+分货订单+生产
                if (UserConfigSetting.IfSType)
                {
                    strBillTypes += ",187"; //组装及拆分
                }
                if (UserConfigSetting.CombinAtionProduct)
                {
                    strBillTypes += ",12"; //组装及拆分
                }
                if (!VersionInfo.IsS1OrS3Version())
                {
                    if (UserConfigSetting.IsInvoice)
                    {
                        strBillTypes += ",401,402"; //发票及折让
                    }
                    strBillTypes += ",139,173"; //安装+其他
                }
                strBillTypes += ",166,172"; // 初始化期供货单位往来 初始化客户往来
                // Only fixed numeric literals are formatted into the SQL text, while the filter
                // stays in @Filter. The command runs as CommandType.Text rather than as a stored
                // procedure.
                procName = string.Format("SELECT Billtype,CASE WHEN Billtype IN(421) THEN '期初'+BillName ELSE BillName END AS BillName FROM dbo.BillName WHERE Billtype in ({0}) AND billName LIKE '%' + @Filter + '%' AND billType NOT IN ({1})", strBillTypes, "165,167,169,170,171,175,421");
                using (var ectx = DbContextFactory.Create())
                {
                    return ectx.QueryDataTable(procName, filterParams, null, null, CommandType.Text);
                }

            }
            else
            {
                string strBillTypes = "14,16,17,21,34,45,71,88,142,144,160,161,201,215,165,422";  //基础+采购+分货订单
                if (UserConfigSetting.IfSType)
                {
                    strBillTypes += ",188"; //组装及拆分
                }
                if (UserConfigSetting.CombinAtionProduct)
                {
                    strBillTypes += ",46";
                }
                if (!VersionInfo.IsS1OrS3Version())
                {
                    if (UserConfigSetting.IsInvoice)
                    {
                        strBillTypes += ",400,403"; //发票及折让
                    }
                    strBillTypes += ",174,126"; //安装+其他   
                }
                // Types listed in the second placeholder are excluded even when they also appear
                // in the first list. For example, 165 is in both lists, so it never appears in the
                // result.
                procName = string.Format("SELECT Billtype,CASE WHEN Billtype IN(422) THEN '期初'+BillName ELSE BillName END AS BillName FROM dbo.BillName WHERE Billtype in ({0}) AND billName LIKE '%' + @Filter + '%' AND billType NOT IN ({1})", strBillTypes, "165,166,167,169,170,171,175,422,172,168");// 初始化期初库存// 客户初始应收 // 供应商初始应付
                using (var ectx = DbContextFactory.Create())
                {
                    var dt = ectx.QueryDataTable(procName, filterParams, null, null, CommandType.Text);
                    // The grid's item count is taken from the returned rows, with 0 used if Rows
                    // is null.
                    SetItemCount(dt.Rows?.Count ?? 0);
                    return dt;
                }
            }
        }
        /// <summary>
        /// Only BillType and Filter are copied into the existing parameter object, which is not
        /// replaced. A null filter is stored as empty.
        /// </summary>
        public override void SetQueryParams(BillTypeSelectorPageParam queryParams)
        {
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }

    [Serializable]
    public class LoadAllotApplyBillDataSourceProvider : ReportMemoryDataSource<LoadAllotApplyBillPageParam>
    {
     
        public LoadAllotApplyBillDataSourceProvider(LoadAllotApplyBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override System.Data.DataTable Query()
        {
            DataTable dt = new DataTable();
            // A null string becomes empty, a null SID becomes 0 and a null OrderStatus becomes
            // "0", so the procedure gets no nulls for these. StartDate, EndDate, BillCode and
            // IfAudit pass through unchanged.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@StartDate", this.queryParams.StartDate);
            param.Add("@EndDate", this.queryParams.EndDate);
            param.Add("@PIDS", this.queryParams.PIDs.AsEmptyIfNull());
            param.Add("@EID", this.queryParams.EID.AsEmptyIfNull());
            param.Add("@SID", this.queryParams.SID ?? 0);
            param.Add("@DID", this.queryParams.DID.AsEmptyIfNull());
            param.Add("@KInID", this.queryParams.KInID.AsEmptyIfNull());
            param.Add("@KOutID", this.queryParams.KOutID.AsEmptyIfNull());
            param.Add("@BillCode", this.queryParams.BillCode);
            param.Add("@OrderStatus", this.queryParams.OrderStatus == null ? "0" : this.queryParams.OrderStatus);
            param.Add("@IfAudit", this.queryParams.IfAudit);
            param.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            param.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            param.Add("@CheckEID", this.queryParams.CheckEID.AsEmptyIfNull());
            param.Add("@remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // IsNullOrEmpty covers both null and empty, and either one sends an empty string.
            param.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            using (var ectx = DbContextFactory.Create())
            {
                dt = ectx.QueryDataTable("Web_LoadAllotApplyBillIndex", param);
            }
            return dt; 
        }

        /// <summary>
        /// Unlike the bill-type selector, this replaces the whole parameter object, so every field
        /// takes the new values.
        /// </summary>
        public override void SetQueryParams(LoadAllotApplyBillPageParam queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// These three overrides return fixed values to the base report source: report name "22",
        /// report type "bill" and type 1.
        /// </summary>
        public override string reportName()
        {
            return "22";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }

}

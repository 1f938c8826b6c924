/*
 * Builds the rows for a balance bill selector by running one of two stored procedures over the
 * session connection and returning the result as a DataTable. Query and reportName both fill
 * SearchBillType with a comma-separated bill type list from GenSearchBillTypes when it is "0" or
 * empty. They write that list back into queryParams, so whichever runs first fixes it for later
 * calls. The list depends on BalanceType, BillType, the S1/S3 version checks and several user and
 * system settings.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using Galbenia;
using TelriDor.Web.Core;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectBalanceBillProvider : ReportMemoryDataSource<SelectBalanceBillParam>
    {
        public SelectBalanceBillProvider(SelectBalanceBillParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            // "0" and an empty value both mean no explicit filter, and the generated list is
            // stored back so that reportName returns the same text.
            if (queryParams.SearchBillType == "0" || queryParams.SearchBillType.IsNullOrEmpty())
            {
                queryParams.SearchBillType = GenSearchBillTypes();
            }
            DataTable returnDT = new DataTable();
            // An empty StartDate falls back to MonthProcDate and an empty EndDate to GetCruDate.
            // @OperatorId comes from the session rather than from queryParams, and @flag is "0"
            // for the 单据余额 bill type and "1" for every other type.
            var dbParams = new SqlDbParameters()
                .Add("@OperatorId", SessionManager.EID)
                .Add("@StartDate", string.IsNullOrEmpty(queryParams.StartDate) ? StypeMonthProcSetting.MonthProcDate : queryParams.StartDate)
                .Add("@EndDate", string.IsNullOrEmpty(queryParams.EndDate) ? ApplicationUtil.GetCruDate() : queryParams.EndDate)
                .Add("@BID", queryParams.BID)
                .Add("@EID", queryParams.EID)
                .Add("@KID", queryParams.KID)
                .Add("@BillTypeList", queryParams.SearchBillType)
                .Add("@BillCode", queryParams.BillCode.AsEmptyIfNull())
                .Add("@SID", queryParams.SID)
                .Add("@cid", queryParams.CID)
                .Add("@flag", queryParams.BillType == Models.BillType.单据余额 ? "0" : "1")
                .Add("@comment", queryParams.Comment.AsEmptyIfNull())
                .Add("@ischeckaccount", queryParams.IsCheckAccount)
                .Add("@IsInvoiceDone", queryParams.IsInvoiceDone)
                .Add("@DealBID", queryParams.DealBID)
                .Add("@BalanceType", queryParams.BalanceType)
                .Add("@ShowOverBill", queryParams.ShowOverBill)
                .Add("@Explain", queryParams.Explain)
                .Add("@DiyConditon", queryParams.DiyConditon)
                .Add("@maker", queryParams.maker);

            using (IDbContext db = DbContextFactory.Create())
            {
                // An IsAllModify of 1 selects the rebalance procedure, which is the only one given
                // @BillNumberId; any other value runs the new-bill procedure with the shared
                // parameters.
                if (queryParams.IsAllModify == 1)
                {
                    dbParams.Add("@BillNumberId", queryParams.BillnumberId);
                    returnDT = db.QueryDataTable("Web_BalanceQuery_ReBalance", dbParams, commandType: CommandType.StoredProcedure);
                }
                else
                {
                    returnDT = db.QueryDataTable("Web_BalanceQuery_NewBill", dbParams, commandType: CommandType.StoredProcedure);
                }
            }

            return returnDT;
        }

        /// <summary>
        /// 收款单应收款，只显示销售业务的单据
        /// </summary>
        protected string GenSearchBillTypes()
        {
            // The list stays empty when BalanceType is neither 1 nor 2, so the caller keeps an
            // empty filter and regenerates it on every call.
            string BillTypes = string.Empty;
            if (queryParams.BalanceType == 1)
            {
                if (queryParams.BillType == Models.BillType.单据余额)
                {
                    if (!VersionInfo.IsS1OrS3Version())
                    {
                        BillTypes = UserConfigSetting.Assets == 1 ? "34,6,161,145,151,150,36,84,212,170,128,129,404,450" : "34,6,161,145,151,150,36,84,170,128,129,404,450";
                    }
                    else
                    {
                        // S1 and S3 versions use this shorter list.
                        BillTypes = UserConfigSetting.Assets == 1 ? "34,6,161,145,36,84,212,128,129,450" : "34,6,161,145,36,84,128,129,450";
                    }
                    // This check overwrites the version-based list chosen above instead of adding
                    // to it, then appends 130 and 131. For example, Assets 1 with ProdcutClassify
                    // "999" gives "34,6,161,145,36,84,212,128,129,450,806,804,805,130,131".
                    if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                    {
                        BillTypes = UserConfigSetting.Assets == 1 ? "34,6,161,145,36,84,212,128,129,450,806,804,805" : "34,6,161,145,36,84,128,129,450,806,804,805";
                        BillTypes += ",130,131";//出库后含领料、退料
                    }
                }
                else
                {
                    if (!VersionInfo.IsS1OrS3Version())
                    {
                        BillTypes = UserConfigSetting.Assets == 1 ? "11,45,160,148,149,93,213,167,168,172,116,115,181,405,450" : "11,45,160,148,149,93,167,168,172,116,115,181,312,405,450";
                    }
                    else
                    {
                        BillTypes = UserConfigSetting.Assets == 1 ? "11,45,160,93,213,116,115,181,450" : "11,45,160,93,116,115,181,312,450";
                    }
                    // These two settings only append to the version-based list, each entry with a
                    // leading comma, so the finished list never starts with a comma.
                    if (UserConfigSetting.expensetoar == 1)
                    {
                        BillTypes += ",36";//销售费用单
                    }
                    if (UserConfigSetting.CombinAtionProduct)
                    {
                        BillTypes += ",12,46";//组装单、拆卸单
                    }

                }
            }
            else if (queryParams.BalanceType == 2)
            {
                if (queryParams.BillType == Models.BillType.单据余额)
                {
                    // When NotIsS3AndS1 returns false, the shorter five-entry list is used.
                    BillTypes = !VersionInfo.NotIsS3AndS1() ? "34,6,161,145,404" : "34,6,161,145,150,151,170,404";
                }
                else
                {
                    // Here BillTypes holds only a suffix with a leading comma, which the next step
                    // appends to the base list. With combination products on and NotIsS3AndS1
                    // true, the result is "11,45,160,405,12,46".
                    if (UserConfigSetting.CombinAtionProduct)
                    {
                        BillTypes = ",12,46";//组装单、拆卸单
                    }

                    BillTypes = VersionInfo.NotIsS3AndS1() ? "11,45,160,405" + BillTypes : "11,45,160" + BillTypes;
                }
            }

            return BillTypes;
        }

        /// <summary>
        /// Replaces the whole parameter object, so a SearchBillType generated for the old object is
        /// not carried over.
        /// </summary>
        public override void SetQueryParams(SelectBalanceBillParam queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// Keeps the base summary items and adds six result columns to them.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            base.AddSummaryItems(items);
            items.Add("ntotalmoney");
            items.Add("ntotalinmoney");
            items.Add("ninvoicemoney");
            items.Add("nchargeofftotal");
            items.Add("npreferencemoney");
            items.Add("nuncompletetotal");
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// The bill type list itself serves as the report name, generated and cached the same way
        /// Query does it when not yet set.
        /// </summary>
        public override string reportName()
        {
            if (queryParams.SearchBillType == "0" || queryParams.SearchBillType.IsNullOrEmpty())
            {
                queryParams.SearchBillType = GenSearchBillTypes();
            }

            return queryParams.SearchBillType;
        }
    }
}

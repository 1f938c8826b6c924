/*
 * Data source for the goods allot line report. SetQueryParams copies selected filter fields from
 * the incoming parameters into the provider's own queryParams. Query turns those fields into
 * arguments for the Web_QueryPTypeAllotLine stored procedure and returns its table. The base class
 * supplies paging and sorting, and AddSummaryItems lists the columns to total.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryLine
{
    /// <summary>
    /// 商品调拨查询线性表
    /// </summary>
    [Serializable]
    public class AllotQueryLineDataProvider : MemoryDataProviderBase<AllotQueryLinePageParam>//base class (provides paging, sort, query data)
    {
        /// <summary>
        /// Passes true as the base's third argument, as the list provider does and the detail
        /// provider does not.
        /// </summary>
        public AllotQueryLineDataProvider(AllotQueryLinePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            //detail first skip query
            this.IsFirstSkipQuery = false;
        }

        #region MemoryDataProviderBase抽象方法

        /// <summary>
        /// set queryParams through pageParams
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(AllotQueryLinePageParam argument)
        {
            // Only these ten fields are copied. BillType, SID and OperatorID keep whatever
            // queryParams already holds, so a different BillType on the argument does not reach
            // Query.
            queryParams.ETypeID = argument.ETypeID;
            queryParams.EndDate = argument.EndDate;
            queryParams.KInID = argument.KInID;
            queryParams.KOutID = argument.KOutID;
            queryParams.PCID = argument.PCID;
            queryParams.PID = argument.PID;
            queryParams.BrandID = argument.BrandID;
            queryParams.StartDate = argument.StartDate;
            queryParams.KtypeIDAll = argument.KtypeIDAll;
            queryParams.UnitConvert = argument.UnitConvert;
        }

        protected override DataTable Query()
        {
          
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            // Each string filter goes through AsEmptyIfNull before being sent.
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            // @ETypeID is filled from the ETypeID copied above.
            parameters.Add("@ETypeID", queryParams.ETypeID.AsEmptyIfNull());
            parameters.Add("@KInID", queryParams.KInID.AsEmptyIfNull());
            parameters.Add("@KOutID", queryParams.KOutID.AsEmptyIfNull());
            // Sorting is fixed to ascending with an empty field name, and @QueryType is always 0
            // here.
            parameters.Add("@SortFild", "");
            parameters.Add("@SortKind", "ASC");
            parameters.Add("@QueryType", 0);
            parameters.Add("@BillType", queryParams.BillType);
            // KtypeIDAll is a bool on this parameter class, not an int as on the detail
            // parameters.
            parameters.Add("@KtypeIDAll", queryParams.KtypeIDAll);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@unitconvert", queryParams.UnitConvert.AsEmptyIfNull());
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            //query master
            DataTable dataTable;
            using (var dbContext = DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("Web_QueryPTypeAllotLine", parameters, null, null, CommandType.StoredProcedure);
            }

            return dataTable;
        }

        /// <summary>
        /// Lists twelve columns to total; unlike the detail provider, it does not call the base
        /// AddSummaryItems overload.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("outqty");
            items.Add("outmoney");
            items.Add("inqty");
            items.Add("inmoney");
            items.Add("cjmoney");
            items.Add("onpassageqty");
            items.Add("onpassagemoney");
            items.Add("refundqty");
            items.Add("refundmoney");
            items.Add("receiveqty");
            items.Add("receivemoney");
            items.Add("allotcjmoney");
        }

        #endregion
    }
}

/*
 * Data source for the allot distribution statistics list. SetQueryParams copies the filter fields,
 * including BillType, from the incoming parameters into the provider's own queryParams. Query then
 * maps them to arguments for the Web_QueryPTypeAllot stored procedure and returns the resulting
 * table. OperatorID and SID are not copied, so they keep the values already held by the provider's
 * parameter object. The base class supplies paging and sorting, and AddSummaryItems names the
 * columns to total.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryList
{
    /// <summary>
    /// 调拨分布统计一览
    /// </summary>
    [Serializable]
    public class AllotQueryListDataProvider : MemoryDataProviderBase<AllotQueryListPageParam>//base class (provides paging, sort, query data)
    {
        /// <summary>
        /// Passes true as the third base argument, like the line provider.
        /// </summary>
        public AllotQueryListDataProvider(AllotQueryListPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        #region MemoryDataProviderBase抽象方法

        /// <summary>
        /// set queryParams through pageParams
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(AllotQueryListPageParam argument)
        {
            queryParams.ETypeID = argument.ETypeID;
            queryParams.EndDate = argument.EndDate;
            queryParams.KInTypeID = argument.KInTypeID;
            queryParams.KOutTypeID = argument.KOutTypeID;
            queryParams.PCID = argument.PCID;
            queryParams.PID = argument.PID;
            queryParams.BrandID = argument.BrandID;
            queryParams.StartDate = argument.StartDate;
            queryParams.KtypeIDAll = argument.KtypeIDAll;
            queryParams.ShowZero = argument.ShowZero;
            queryParams.UnitConvert = argument.UnitConvert;
            queryParams.PTypeId = argument.PTypeId;
            // Unlike in the line provider, BillType is copied here, so a changed bill type filter
            // reaches Query.
            queryParams.BillType = argument.BillType;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@ETypeID", queryParams.ETypeID.AsEmptyIfNull());
            // Warehouse filters use KInTypeID/KOutTypeID here, versus KInID/KOutID in the line and
            // detail reports.
            parameters.Add("@KInTypeID", queryParams.KInTypeID.AsEmptyIfNull());
            parameters.Add("@KOutTypeID", queryParams.KOutTypeID.AsEmptyIfNull());
            parameters.Add("@SortFild", "");
            parameters.Add("@SortKind", "ASC");
            parameters.Add("@QueryType", 0);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@KtypeIDAll", queryParams.KtypeIDAll);
            // ShowZero is sent as a bool; the parameter class describes it as showing zero-balance
            // goods.
            parameters.Add("@ShowZero", queryParams.ShowZero);
            parameters.Add("@SID", queryParams.SID);
            // UnitConvert is sent as is, without AsEmptyIfNull; it defaults to "3" on the
            // parameter class.
            parameters.Add("@unitconvert", queryParams.UnitConvert);
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            // PTypeId is sent alongside PID, both as strings.
            parameters.Add("@PTypeId", queryParams.PTypeId.AsEmptyIfNull());
            DataTable dataTable;
            using (var dbContext = DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("Web_QueryPTypeAllot", parameters, null, null, CommandType.StoredProcedure);
            }

            return dataTable;
        }

        /// <summary>
        /// Same twelve total columns as the line report, with no call to the base overload.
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

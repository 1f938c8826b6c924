/*
 * Serves the source bills matching the search form to an in-memory pager. Query maps the search
 * criteria onto Web_LoadPtypeFromBill parameters, uses the session EID as operator, and returns
 * the procedure's table unchanged. SetQueryParams copies most criteria from a newly submitted
 * params object into the ones this provider queries with.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Loaders
{
    [Serializable]
    public class BillIndexPagerDataProvider : MemoryDataProviderBase<SearchSourcePageParams>
    {
        public BillIndexPagerDataProvider(SearchSourcePageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }

        protected override DataTable Query()
        {
            var p = new SqlDbParameters();
            // Unlike the detail provider, the operator sent here is the session EID.
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            p.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            p.Add("@FromBillType", this.queryParams.FromBillType);
            p.Add("@frombillcode", this.queryParams.FromBillCode.AsEmptyIfNull());
            p.Add("@SType", this.queryParams.STypeId.AsEmptyIfNull());
            p.Add("@KType", this.queryParams.KTypeId.AsEmptyIfNull());
            p.Add("@EType", this.queryParams.ETypeID.AsEmptyIfNull());
            p.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            p.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            // Sent as the int itself; SearchSourceBill sets it to 1 before the first query.
            p.Add("@Ifcomplete", this.queryParams.IfComplete);
            p.Add("@checke", this.queryParams.Checke.AsEmptyIfNull());
            p.Add("@ptypeid", this.queryParams.PTypeId.AsEmptyIfNull());
            p.Add("@flag", this.queryParams.Flag.AsEmptyIfNull());
            // SearchSourceBill sets this to 3 before the first query.
            p.Add("@billstate", this.queryParams.BillState);
            p.Add("@btypeid", this.queryParams.BTypeId.AsEmptyIfNull());

            using (var db = DbContextFactory.Create())
            {
                // The table is returned from inside the using, so the context is disposed only
                // after the query has produced it.
                return db.QueryDataTable("Web_LoadPtypeFromBill", p, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 输入参数变更时，重置参数
        /// </summary>
        public override void SetQueryParams(SearchSourcePageParams queryParams)
        {
            this.queryParams.StartDate = queryParams.StartDate.AsEmptyIfNull();
            this.queryParams.EndDate = queryParams.EndDate.AsEmptyIfNull();
            // FromBillType is copied here, though the detail provider's SetQueryParams leaves it
            // alone.
            this.queryParams.FromBillType = queryParams.FromBillType;
            this.queryParams.FromBillCode = queryParams.FromBillCode.AsEmptyIfNull();
            this.queryParams.STypeId = queryParams.STypeId.AsEmptyIfNull();
            this.queryParams.KTypeId = queryParams.KTypeId.AsEmptyIfNull();
            this.queryParams.ETypeID = queryParams.ETypeID.AsEmptyIfNull();
            this.queryParams.Explain = queryParams.Explain.AsEmptyIfNull();
            this.queryParams.Comment = queryParams.Comment.AsEmptyIfNull();
            this.queryParams.IfComplete = queryParams.IfComplete;
            this.queryParams.PTypeId = queryParams.PTypeId.AsEmptyIfNull();
            this.queryParams.BillState = queryParams.BillState;
            this.queryParams.BTypeId = queryParams.BTypeId.AsEmptyIfNull();
            // Flag and BillNumberIds are not copied, so Query keeps sending the values they
            // already had.
            this.queryParams.Checke = queryParams.Checke.AsEmptyIfNull();
        }
    }
}

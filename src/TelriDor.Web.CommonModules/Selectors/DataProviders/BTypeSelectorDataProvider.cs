/*
 * Supplies rows for a selector backed by stored procedures. QueryExactly tries to find a single
 * exact match through GP_ExactMatchInfoQuery, and Query returns one page from Web_SearchOneB_T
 * together with the total row count. Both read the shared queryParams object, which SetQueryParams
 * updates in place between requests.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class BTypeSelectorDataProvider : SelectorSpDataProviderBase<BTypeSelectorPageParam>
    {
        public BTypeSelectorDataProvider(BTypeSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        /// <summary>
        /// 先进行编码精准匹配查询
        /// </summary>
        protected override DataTable QueryExactly()
        {
            // Null means no exact match was taken. It is returned when the client asks to skip
            // this step, when the filter is empty, or when the result does not qualify.
            if (this.queryParams.IsSkipExactQuery) return null;
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                using (var dbContext = DbContextFactory.Create())
                {
                    // The flag is always overwritten below from ChrBTypeLx and BidType. For
                    // example, ChrBTypeLx "1" gives 21 when BidType is 1 and 121 otherwise. Any
                    // ChrBTypeLx other than "1" or "2" gives 2 or 12.
                    int flag = 2;   //默认为客户，bid=2
                    if (this.queryParams.ChrBTypeLx == "1")
                        flag = this.queryParams.BidType == 1 ? 21 : 121;
                    else if (this.queryParams.ChrBTypeLx == "2")
                        flag = this.queryParams.BidType == 1 ? 22 : 122;
                    else
                        flag = this.queryParams.BidType == 1 ? 2 : 12;
                    var dbParams = new SqlDbParameters()
                            .Add("@Flag", flag)
                            .Add("@IsOutsourcing", this.queryParams.IsOutsourcing)
                            .Add("@filter", this.queryParams.Filter.AsEmptyIfNull())
                            .Add("@OperatorId", SessionManager.EID);

                    var result = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
                    // A result counts only when exactly one row comes back and its bid column is
                    // neither 2 nor 3.
                    if (result.Rows.Count == 1 && Convert.ToInt32(result.Rows[0]["bid"]) != 2 && Convert.ToInt32(result.Rows[0]["bid"]) != 3)
                        return result;
                }
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            using (var dbContext = DbContextFactory.Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // This turns the offset into a one-based page number. With count 20, first 0 gives
                // ceiling(1/20) = 1 and first 20 gives ceiling(21/20) = 2. count must not be zero,
                // or the decimal division throws DivideByZeroException.
                var page = Math.Ceiling((decimal)(first + 1) / count);
                dbParams.Add("@intPageNo", page);
                dbParams.Add("@intPageSize", count);
                dbParams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                dbParams.Add("@Filter", this.queryParams.Filter);
                dbParams.Add("@ParID", this.queryParams.ParId.AsEmptyIfNull());
                dbParams.Add("@ChrBTypeLx", this.queryParams.ChrBTypeLx.AsEmptyIfNull());
                dbParams.Add("@flag", this.queryParams.BidType);
                dbParams.Add("@Mode", this.queryParams.Mode);
                dbParams.Add("@OperatorID", this.queryParams.OperatorId);
                dbParams.Add("@SID", this.queryParams.Sid);
                dbParams.Add("@Cid", this.queryParams.Cid);
                dbParams.Add("@BillType", this.queryParams.BillType);
                dbParams.Add("@IsCarrier", this.queryParams.IsCarrier);
                dbParams.Add("@QueryType", this.queryParams.QueryType);
                dbParams.Add("@LinkManStr", this.queryParams.LinkManStr);
                dbParams.Add("@Areaid", this.queryParams.Areaid);
                dbParams.Add("@IsOutsourcing", this.queryParams.IsOutsourcing);
                var coll = dbContext.QueryDataTable("Web_SearchOneB_T", dbParams, null, null, CommandType.StoredProcedure, true);
                // The output value can only be read once the procedure has run, so this step must
                // come after QueryDataTable.
                this.SetItemCount(dbParams.Get<int>("@intRowCount"));
                return coll;
            }
        }
        public override void SetQueryParams(BTypeSelectorPageParam queryParams)
        {
            this.queryParams.IsFirst = false;
            // Filter is stored as empty rather than null, and Query passes it on without further
            // conversion. Fields not copied here, such as ChrBTypeLx, BidType, Mode and
            // IsOutsourcing, keep their constructor values.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.Areaid = queryParams.Areaid;
            this.queryParams.LinkManStr = queryParams.LinkManStr;
            this.queryParams.ParId = queryParams.ParId;
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
            this.queryParams.QueryType = queryParams.QueryType;
        }
    }
}

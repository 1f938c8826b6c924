/*
 * Supplies rows for a cargo-type selector. QueryExactly runs an inline SQL search limited to one
 * stock KID, and Query calls Web_CargoSelect. Both set the item count from the number of rows
 * returned, not from a procedure output. SetQueryParams updates only the filter-related fields of
 * the shared queryParams between requests.
 */
using System;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.PageParam;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class CargoTypeSelectorDataProvider : SelectorSpDataProviderBase<CargoTypeSelectorPageParam>
    {
        public CargoTypeSelectorDataProvider(CargoTypeSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        /// <summary>
        /// 先进行编码精准匹配查询
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (this.queryParams.IsSkipExactQuery) return null;
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                var dbParams = new SqlDbParameters()
                .Add("@Filter", this.queryParams.Filter)
                .Add("@Kid", this.queryParams.Kid);
                // Despite the method's name, the match is a substring LIKE on UserCode or
                // FullName, so any number of rows can come back and all are returned. Deleted rows
                // are excluded, and each row carries the stock's full name as kfullname.
                var con = "SELECT C.*,S.Fullname AS kfullname FROM Bas_CARGOTYPE C "+
                  "LEFT JOIN Bas_STOCK S ON C.KID = S.KID "+
                  "WHERE (C.UserCode like '%'+@Filter+'%' OR C.FullName like '%' + @Filter+ '%' ) "+
 $@" AND C.KID = @KID AND C.deleted = 0 ";
                using (var dbContext = DbContextFactory.Create())
                {
                    var dt = dbContext.QueryDataTable(con, dbParams, null, null, System.Data.CommandType.Text, true);
                    SetItemCount(dt.Rows.Count);
                    return dt;
                }
            }
            return null;
        }

        /// <summary>
        /// first and count are not passed to the procedure, so the whole result comes back and the
        /// item count equals its row count.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParams = new SqlDbParameters()
            .Add("@OperatorId", SessionManager.EID)
            .Add("@Filter", this.queryParams.Filter.AsEmptyIfNull())
            .Add("@IsZero", this.queryParams.IsZero)
            .Add("@KID", this.queryParams.Kid)
            .Add("@IsShowCargo", queryParams.IsShowStockQty)
            .Add("@PID", queryParams.Pid)
            .Add("@ItemId", queryParams.ItemId)
            .Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyIfNull()) //货号
            .Add("@GoodsNumberPrice", queryParams.GoodsNumberPrice.AsEmptyIfNull()) //货号带客户价格
            .Add("@Costing",queryParams.Costing);
            using (var dbContext = DbContextFactory.Create())
            {
                var coll = dbContext.QueryDataTable("Web_CargoSelect", dbParams, null, null, CommandType.StoredProcedure, true);
                SetItemCount(coll.Rows.Count);
                return coll;
            }
        }
        public override void SetQueryParams(CargoTypeSelectorPageParam queryParams)
        {
            // Kid, Pid, ItemId, GoodsNumber and the other procedure inputs are not updated here
            // and keep their constructor values.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsZero = queryParams.IsZero;
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
        }
    }
}

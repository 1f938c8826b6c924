/*
 * Serves the substitute-material relationship list page. SubstituteMaterialsRelationship builds
 * the index, detail and bom grid sources from one set of query parameters and passes the
 * permission settings to the page. Its Delete web method sends the selected ids to the application
 * service. The index and detail sources each call a stored procedure for one page. They turn the
 * pager's first row and count into a page number and read the total row count from an output
 * parameter. They keep any sums in sumData, which later summary calls read back.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;
using System;
using System.Collections.Generic;
using System.Data;
using Common = TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Base.SubstituteMaterials
{
    [NeedLogin]
    public class QuerySubstituteMaterials : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

    [NeedLogin]
    public class SubstituteMaterialsRelationship : ParamsPagerController<SubstituteMaterialsRelationshipQuery>
    {
        readonly ISubstituteMaterialsAppService _substituteMaterialsApp;

        public SubstituteMaterialsRelationship()
        {
            _substituteMaterialsApp = Resolve<ISubstituteMaterialsAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // All three sources receive the same pageParams object, so the grids filter on the
            // same query.
            Context["index"] = new SubstituteMaterialsRelationshipIndexDataSource(pageParams);
            Context["detail"] = new SubstituteMaterialsRelationshipDetailDataSource(pageParams);
            Context["bom"] = new SubstituteMaterialsRelationshipBomDataSource(pageParams);
            Context["isAdd"] = LimitSetting.LIMIT_SUBSTITUTESREL_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_SUBSTITUTESREL_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_SUBSTITUTESREL_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_SUBSTITUTESREL_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SUBSTITUTESREL_BASE_EXPORT;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
        }

        /// <summary>
        /// 删除替代料关系
        /// </summary>
        [WebMethod]
        public BillResultOutput Delete(List<int> refIds)
        {
            // The ids reach the service as one comma-joined string. For example, [3, 7] becomes
            // "3,7", and an empty list becomes an empty string.
            string strreIds = string.Join(",", refIds);
            return _substituteMaterialsApp.Delete(strreIds);
        }       
    }

    /// <summary>
    /// Feeds the main relationship grid. Each page comes from Web_SubstituteMaterialsIndexQuery,
    /// filtered by operator, relationship code, original material ids and BOM pairs.
    /// </summary>
    [Serializable]
    public class SubstituteMaterialsRelationshipIndexDataSource : SpDataProviderBase<SubstituteMaterialsRelationshipQuery>
    {
        public SubstituteMaterialsRelationshipIndexDataSource(SubstituteMaterialsRelationshipQuery pQuery) : base(ConnectionUtils.GetSessionConnectionString, pQuery)
        {
        }

        public override void SetQueryParams(SubstituteMaterialsRelationshipQuery argument)
        {
            // Replaces the stored parameters, so the next Query call runs with the new filter.
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();

            // The pager gives a zero-based first row, which is turned into a one-based page. For
            // example, first=40 and count=20 gives ceil(41/20)=3. A count of 0 stays on page 1.
            decimal pageNo = 1;
            if (count != 0)
            {
                pageNo = Math.Ceiling(((decimal)first + 1) / (decimal)count);
            }

            // 处理BomInfo
            string BomIds = string.Empty;
            string BomTypes = string.Empty;
            if (!string.IsNullOrEmpty(queryParams.BomInfo))
            {
                // BomInfo is read as a comma list of id:type pairs split into two parallel lists.
                // For example, "5:1,8:2" builds "5,8," and "1,2,", which become "5,8" and "1,2"
                // once the trailing commas are trimmed.
                string[] strArr = queryParams.BomInfo.Split(',');
                foreach (string item in strArr)
                {
                    BomIds += item.Split(':')[0] + ",";
                    BomTypes += item.Split(':')[1] + ",";
                }
            }

            // The procedure receives the operator id from SessionManager.EID along with the query
            // filters.
            dbParameters.Add("@OperatorId", SessionManager.EID);
            dbParameters.Add("@RelationshipCode", queryParams.RelationshipCode);
            dbParameters.Add("@OriginalPids", queryParams.OriginalPid);
            dbParameters.Add("@BomIds", BomIds.TrimEnd(','));
            dbParameters.Add("@BomTypes", BomTypes.TrimEnd(','));
            dbParameters.Add("@PageNo", pageNo);
            // With a count of 0, the procedure receives page 1 and a page size of 0.
            dbParameters.Add("@PageSize", count);
            dbParameters.Add("@OrderBy", queryParams.OrderBy);
            // The procedure returns the total row count through this output parameter, and
            // SetItemCount uses it for paging.
            dbParameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable paramDt;

            // The context is disposed right after the call. The output parameters are read
            // afterwards from dbParameters, which still holds their values.
            using (var db = DbContextFactory.Create())
            {
                paramDt = db.QueryDataTable("Web_SubstituteMaterialsIndexQuery", dbParameters, commandType: CommandType.StoredProcedure);
            }
            // The index grid has no totals, so sums left over from an earlier query are cleared.
            sumData.Clear();
            SetItemCount(dbParameters.Get<int>("@StockColumnCount"));
            return paramDt;
        }
    }

    /// <summary>
    /// Feeds the rows of one relationship selected by RefId. The rows come with original and
    /// substitute quantity totals that are shown as summary items.
    /// </summary>
    [Serializable]
    public class SubstituteMaterialsRelationshipDetailDataSource : SpDataProviderBase<SubstituteMaterialsRelationshipQuery>
    {
        public SubstituteMaterialsRelationshipDetailDataSource(SubstituteMaterialsRelationshipQuery pQuery) : base(ConnectionUtils.GetSessionConnectionString, pQuery)
        {
        }

        public override void SetQueryParams(SubstituteMaterialsRelationshipQuery argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();

            // This uses the same zero-based to one-based page rule as the index source. For
            // example, first=0 and count=20 gives page 1.
            decimal pageNo = 1;
            if (count != 0)
            {
                pageNo = Math.Ceiling(((decimal)first + 1) / (decimal)count);
            }

            // Only RefId is sent as a filter. The code, material and BOM filters used by the index
            // source are not passed to this procedure.
            dbParameters.Add("@refId", queryParams.RefId);
            dbParameters.Add("@PageNo", pageNo);
            dbParameters.Add("@PageSize", count);
            // The output decimals use precision 28 and scale 8 so the quantity totals are not
            // truncated.
            dbParameters.Add("@sum_SubstituteQty", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            dbParameters.Add("@sum_OriginalQty", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            dbParameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable paramDt;

            using (var db = DbContextFactory.Create())
            {
                paramDt = db.QueryDataTable("Web_SubstituteMaterialsDetailQuery", dbParameters, commandType: CommandType.StoredProcedure);
            }

            // Sums are set only when the page has rows; otherwise they stay empty and
            // AddSummaryItems adds nothing.
            sumData.Clear();
            if (paramDt.Rows.Count > 0)
            {
                // The sum keys must match the ones read in AddSummaryItems.
                sumData.Add("sum_OriginalQty", dbParameters.Get<decimal>("@sum_OriginalQty"));
                sumData.Add("sum_SubstituteQty", dbParameters.Get<decimal>("@sum_SubstituteQty"));
            }

            // The count is read from the output parameter after the query, so it covers every
            // matching row and not just this page.
            SetItemCount(dbParameters.Get<int>("@StockColumnCount"));
            return paramDt;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sum)
        {
            // An empty sum adds nothing, so the keys below are looked up only after a page with
            // rows has filled both of them.
            if (sum.Count <= 0) return;
            // The grid column keys are lower case and differ from the sum keys.
            items.Add("originalqty", sum["sum_OriginalQty"]);
            items.Add("substituteqty", sum["sum_SubstituteQty"]);
        }


        /// <summary>
        /// Returns the sumData filled by the last Query, so the totals match the page that was
        /// fetched most recently.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from the stored rowCount, defaulting to 0, and not from another
            // query.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
}

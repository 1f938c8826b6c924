/*
 * Paged data source for the branch line list. The constructor stores the query parameters and
 * fills defaults for a missing parent code and user code. DoQuery later packs these values into a
 * name/value HashObject for BaseUtils.SearchBase, reading the session EID at query time.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences;
using TelriDor.Web.DataValidate.Bases;
using System.Data;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.DataSources
{
    /// <summary>
    /// 分支机构列表数据源
    /// </summary>
    public class StypeLinePagerDataSource : DbPagerDataSource<StypeLinePageQueryParams>
    {
        /// <summary>
        /// 构造分支机构列表数据源
        /// </summary>
        /// <param name="pageparams"></param>
        /// <param name="connectionString"></param>
        public StypeLinePagerDataSource(StypeLinePageQueryParams pageparams,string connectionString)
        {
            this.queryParams = pageparams;
            this.queryParams.Mode = 20;
            // A null ParID becomes "00000", and DoQuery applies the same default to an empty one.
            // A null UserCode becomes an empty string, so the search never receives null for it.
            this.queryParams.ParID = pageparams.ParID == null ? "00000" : pageparams.ParID;
            this.queryParams.UserCode = pageparams.UserCode == null ? "" : pageparams.UserCode;
        }

        /// <inheritdoc/>
        protected override DataTable DoQuery()
        {
            // Keys and values pair up by position, so both arrays must keep the same order and the
            // same length of eleven entries. KTypeID is always sent as "00000", and FiltVal,
            // BarCode, StartDate and EndDate as empty strings.
            return BaseUtils.SearchBase(new HashObject(new string[]
            {
                "EID",
                "Mode" ,
                "UserCode",
                "FullName",
                "KTypeID",
                "ParID",
                "ifdeleted",
                "FiltVal",
                "BarCode",
                "StartDate",
                "EndDate",
            },
           new object[]
           {
               SessionManager.EID,
               BaseTypeOfSearch.Stype,
               queryParams.UserCode,
               queryParams.FullName,
               "00000",
               queryParams.ParID == "" || queryParams.ParID == null ? "00000":queryParams.ParID,
               queryParams.IfDeleted,
                "",
                "",
               "",
                ""
           }));
        }
    }
}

/*
 * Parameters and data source for the cargo-type selector. Query loads the list through
 * Web_CargoSelector with no paging arguments, while QueryExactly runs inline SQL looking for one
 * non-deleted cargo type whose code or full name equals the filter, optionally limited to given
 * KID values. SetQueryParams replaces the four filter values on later requests.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using System.Web;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportCargoTypeSelector
{
    [Serializable]
    public class ReportCargoTypeSelectorPageParam : PageBaseParams
    {
        public string TypeID { get; set; }
        public string Filter { get; set; }
        public int IfStop { get; set; }
        public bool IfMult { get; set; }
        public string KID { get; set; }
       
    }
    
    [Serializable]
    class ReportCargoTypeSelectorDataProvider : QueryExactlyDataProviderBase<ReportCargoTypeSelectorPageParam>
    {
        public ReportCargoTypeSelectorDataProvider(ReportCargoTypeSelectorPageParam queryParams)
              : base(queryParams)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            // Null Filter, TypeID and KID are sent as empty strings; SetQueryParams copies them
            // raw, so nulls are normalised here.
            param.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            param.Add("@TypeId", queryParams.TypeID.AsEmptyIfNull());
            param.Add("@IfStop", queryParams.IfStop);
            param.Add("@KID", queryParams.KID.AsEmptyIfNull());
            DataTable dt = null;
            using (IDbContext db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_CargoSelector", param, null, null);
            }
            return dt;
        }
        public override void SetQueryParams(ReportCargoTypeSelectorPageParam queryParams)
        {
            this.queryParams.TypeID = queryParams.TypeID;
            this.queryParams.Filter = queryParams.Filter;
            this.queryParams.IfStop = queryParams.IfStop;
            this.queryParams.KID = queryParams.KID;
        }
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Filter", queryParams.Filter);
                param.Add("@Kid", queryParams.KID.AsEmptyIfNull());
                // Equality, not like: the filter must equal the user code or full name exactly,
                // and the join adds the stock's full name as kfullname.
                string SQL = "SELECT C.*,S.Fullname AS kfullname FROM Bas_CARGOTYPE C " +
                             "  LEFT JOIN Bas_STOCK S ON C.KID = S.KID "+
                             "  WHERE (C.UserCode =@Filter OR C.FullName =@Filter ) " +
                             "  AND C.deleted = 0 ";
                // KID "0" or empty means no stock limit; otherwise it is a comma list such as
                // "3,7", split by F_SPLIT into the allowed KIDs.
                if (queryParams.KID.IsNotNullOrEmpty() && queryParams.KID!="0")
                {
                    SQL += "AND  C.KID in (SELECT A FROM F_SPLIT(@KID, ','))";
                }
                DataTable dt = null;
                using (IDbContext db = this.DbContextFactory.Create())
                {
                    dt = db.QueryDataTable(SQL, param, null, null,System.Data.CommandType.Text);
                }
                // Returns the table only when exactly one cargo type matches; otherwise null.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }
    }
}

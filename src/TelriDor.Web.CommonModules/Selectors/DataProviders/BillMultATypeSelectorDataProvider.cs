/*
 * Backs a selector with two stored procedures. Query sends the page parameters to
 * Web_MultAtypeSelect, adding optional parameters only for some pre types and bill types.
 * QueryExactly asks GP_ExactMatchInfoQuery for a single row matching the typed filter.
 * SetQueryParams copies only the filter and the skip flag from a later argument, so the other
 * criteria keep the values given to the constructor.
 */
using System;
using Galbenia.Web.Script;
using DbParameterSet = TelriDor.DbConnection.SqlDbParameters;
using System.Data;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class BillMultATypeSelectorDataProvider : MemoryDataProviderBase<BillMultATypeSelectorPageParam>
    {
        public BillMultATypeSelectorDataProvider(BillMultATypeSelectorPageParam queryParams) :
            base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        protected override DataTable Query()
        {
            // Text values go through AsEmptyIfNull so the procedure gets empty strings instead of
            // nulls, while Cid and BillType are sent as their string forms.
            var queryParas = new DbParameterSet
            {
                { "@chvPOS", queryParams.Filter.AsEmptyIfNull() },
                { "@chvMode", queryParams.Mode.AsEmptyIfNull() },
                { "@OperatorID", queryParams.OperatorId },
                { "@pretype", queryParams.PreType },
                { "@ifAtypeAll", queryParams.ifAtypeAll },
                { "@sid", queryParams.SID },
                { "@cid", queryParams.Cid.ToString().AsEmptyIfNull() },
                { "@bid", queryParams.BID },
                { "@billnumberid", queryParams.BillNumberId.AsEmptyIfNull() },
                { "@billtype",queryParams.BillType.ToString()}
            };

            // @vipids is only sent when PreType is 1 or 2; for any other value the parameter is
            // left out of the call entirely.
            if (queryParams.PreType == 1 || queryParams.PreType == 2)
            {
                queryParas.Add("@vipids", queryParams.VipIds.AsEmptyIfNull());
            }

            // BillType is compared by its string form, so a value whose text is "34" or "11" adds
            // @startModify; every other bill type omits it.
            if (queryParams.BillType.ToString() == "34"
                || queryParams.BillType.ToString() == "11")
            {
                queryParas.Add("@startModify", queryParams.startModify);
            }

            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_MultAtypeSelect",
                                         queryParas,
                                         commandType: CommandType.StoredProcedure);
            }
        }

        protected override DataTable QueryExactly()
        {
            // A null result here stands for no exact match, so the flag turns the lookup off
            // without touching the database.
            if (queryParams.IsSkipExactQuery) return null;

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                DataTable dt;
                // Flag 5 is fixed, and the operator comes from the session EID rather than from
                // queryParams.OperatorId, which Query uses.
                var queryParas = new DbParameterSet
                {
                    { "@Flag", 5},
                    { "@filter",queryParams.Filter.AsEmptyIfNull()},
                    { "@OperatorId" ,SessionManager.EID},
                    { "@BillType", queryParams.BillType }
                };

                using (var db = DbContextFactory.Create())
                {
                    dt = db.QueryDataTable("GP_ExactMatchInfoQuery",
                                           queryParas,
                                           commandType: CommandType.StoredProcedure);
                    // Only a single row counts as an exact match: zero rows, or two rows for an
                    // ambiguous filter, fall through to the null return.
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Filter is normalised to an empty string, so QueryExactly's IsNotNullOrEmpty check skips
        /// the lookup when no filter was given.
        /// </summary>
        public override void SetQueryParams(BillMultATypeSelectorPageParam argument)
        {
            queryParams.Filter = argument.Filter.AsEmptyIfNull();
            queryParams.IsSkipExactQuery = argument.IsSkipExactQuery;
        }

    }

}

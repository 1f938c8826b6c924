/*
 * Loads the measuring units set up for one product type, so that a selector can list them. The
 * type id comes from the page parameters. SetQueryParams copies that id from a new argument, and
 * Query reads it to build a single parameterized statement whose result table is returned whole.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class BasicNumberInputDataProvider : MemoryDataProviderBase<BasicNumberInputPageParam>
    {
        public BasicNumberInputDataProvider(BasicNumberInputPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        /// <summary>
        /// Returns only units that are in use and have rate type 0, and only for product types
        /// whose UnitsType is 1. The CASE makes isdefaultunit hold just 1 or 0. Sorting that flag
        /// descending puts the default unit first.
        /// </summary>
        protected override DataTable Query()
        {
            var pms = new SqlDbParameters();
            var sql = @"SELECT u.UserCode ,
                                                                u.FullName ,
                                                                t.RateType ,
                                                                t.Rate ,
                                                                CASE WHEN t.IsDefaultUnit = 1 THEN 1
                                                                     ELSE 0
                                                                END AS isdefaultunit ,
                                                                t.UnitsId,
                                                                t.IsUse
                                                        FROM    PType_Units u
                                                                INNER JOIN PType_Units_Ext t ON u.UnitsId = t.UnitsId
                                                                INNER JOIN ptype p ON p.typeid = t.PtypeID
                                                        WHERE   p.UnitsType = 1
                                                                AND p.typeid = @typeid
                                                                AND t.IsUse = 1
                                                                AND t.RateType = 0
                                                        ORDER BY t.IsDefaultUnit DESC";
            // The type id is sent as a parameter, not spliced into the SQL text.
            pms.Add("@typeid", queryParams.PtypeID.AsEmptyIfNull());
            // The context is disposed as soon as the table has been read.
            using (var dbContext = DbContextFactory.Create())
            {
                return dbContext.QueryDataTable(sql, pms);
            }
        }

        public override void SetQueryParams(BasicNumberInputPageParam argument)
        {
            // Only PtypeID is taken from the argument. Any other values it carries are ignored.
            queryParams.PtypeID = argument.PtypeID.AsEmptyIfNull();
        }
    }
}

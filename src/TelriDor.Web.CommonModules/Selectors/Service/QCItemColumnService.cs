/*
 * Exact-match lookup for a selector column backed by GP_ExactMatchInfoQuery_PQItem instead of the
 * shared procedure. It honours the page's skip flag, needs a non-empty filter, and returns the
 * table only when exactly one row matches.
 */
using System;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using JalviTec.ORM;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 质检项目选择器服务类
    /// </summary>
    public class QCItemColumnService : WebService
    {

        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(""); }
        }


        /// <summary>
        /// 精确查询质检项目
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactly(QCItemSelecotrPageParam queryParams)
        {
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // This procedure receives no @Flag. @Type comes from the page param, and @IfStop
                // is always sent as 0.
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());               
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@Type", queryParams.Type);
                parameters.Add("@IfStop", 0);              
              
                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    DataTable dbPtype = dbContext.QueryDataTable("GP_ExactMatchInfoQuery_PQItem", parameters, commandType: CommandType.StoredProcedure);

                    // Zero or several rows fall through to null, so the caller auto-fills only an
                    // unambiguous match.
                    if (dbPtype.Rows.Count == 1)
                    {
                        return dbPtype;
                    }
                }
            }
            return null;
        }
    }
}

/*
 * Exposes product price and product info saving as web methods on a report page controller, plus a
 * lookup of product units. The constructor resolves the price application service once. Save and
 * SavePTypeInfo pass their DTOs straight to that service. ChangeUnits instead opens its own
 * database context and calls a stored procedure with the session operator and the requested type
 * and unit ids.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.PtypePriceInfo;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using JalviTec.ORM;
namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo
{
    public abstract class PmPIFPageHelper<P> : ReportBaseController<P> where P : IPageParams, new()
    {

        private static IDependencyProvider Dependencies
        {
            get
            {
                return BasicConfigModuleDependencyProvider.Default;
            }
        }


        public IPmPriceAppService PmPriceAppService
        {
            get;
        }
        public PmPIFPageHelper()
        {
            // The getter-only property can be set only here, so every web method on one controller
            // instance uses the service resolved at construction.
            PmPriceAppService = Resolve<PmPriceAppService>();
        }



        [WebMethod]
        public bool Save(PmPriceBatchDto dto)
        {
            return PmPriceAppService.Save(dto);
        }



        [WebMethod]
        [NeedSyncProxy()]
        public DataTable ChangeUnits(IHashObject PageParams)
        {
            // The context is disposed when the using block ends, after the stored procedure's
            // table has been returned.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                // The operator id comes from the session, not from the page parameters.
                p.Add("@OperatorId", SessionManager.EID);
                // PageParams must contain non-null typeid and unitid entries, because ToString is
                // called on them before the empty check; an empty value is passed on as an empty
                // string.
                p.Add("@typeid",
                    string.IsNullOrEmpty(PageParams["typeid"].ToString()) ? "" : PageParams["typeid"].ToString());
                p.Add("@UnitsId",
                    string.IsNullOrEmpty(PageParams["unitid"].ToString()) ? "" : PageParams["unitid"].ToString());
                // Column names are lowered, so callers read the result with lowercase keys.
                return
                    context.QueryDataTable("Web_QueryPtypeInfoUnits", p, commandType: CommandType.StoredProcedure,
                        columnNameToLower: true);
            }
        }
        /// <summary>
        ///保存商品信息
        /// </summary>
        [WebMethod]
        public int SavePTypeInfo(SavePTypeInfoInput dto)
        {
            return PmPriceAppService.SavePtypeInfo(dto);
        }





    }
}

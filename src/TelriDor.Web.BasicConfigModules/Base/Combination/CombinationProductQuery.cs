/*
 * Serves the combination product list page. The constructor resolves the query application
 * service, and Initialize puts the grid data source and a set of action flags into the page
 * Context. Each batch web method turns the selected ID list into a comma-separated string before
 * handing it to that service. Stop and start return nothing, while delete, audit and reverse audit
 * pass the service's integer result back unchanged. The page parameters feed only the grid data
 * source, and the batch methods take their IDs straight from the request.
 */
using TelriDor.Web.BasicConfigModules.Application.Services.Combination;
using TelriDor.Web.Core.Operator.BasicConfig;
using TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Combination.DataSources;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Base.Combination
{

    /// <summary>
    /// 组合商品查询.
    /// </summary> 
    [NeedLogin]
    public class CombinationProductQuery : IocResolveBasicConfigPage<CombinationProductQueryPageAction, CombinationProductQueryPageParams>
    {
        public ICombinationProductQueryAppService CombinationProductQueryAppService { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CombinationProductQuery"/> class.
        /// 构造函数.
        /// </summary>
        public CombinationProductQuery()
        {
            // Resolved once per page instance in the constructor, so every web method called on
            // the same instance uses this one service object.
            CombinationProductQueryAppService = Resolve<ICombinationProductQueryAppService>();
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The data source is given the current pageParams, so the grid reflects whatever
            // filter values that params object holds at this point.
            Context["GridDataSource"] = new CombinationProductQueryDataSource(pageParams);
            // Every action flag is set to true unconditionally, so nothing in this method hides
            // the add, edit, stop, start, delete, audit or reverse-audit actions.
            Context["CanAdd"] = true;
            Context["CanEdit"] = true;
            Context["CanStop"] = true;
            Context["CanStart"] = true;
            Context["CanDelete"] = true;
            Context["CanAudit"] = true;
            Context["CanReverseAudit"] = true;
        }

        /// <summary>
        /// 批量停用.
        /// </summary>
        /// <param name="idList">ID集合.</param>
        [WebMethod]
        [IgnoreValidation]
        public void CombinationProductBatchStop(List<int> idList)
        {
            // IDs reach the service as one comma-separated string, so [3, 7, 9] becomes "3,7,9"
            // and an empty list becomes an empty string. A null list makes string.Join throw
            // ArgumentNullException.
            string ids = string.Join(",", idList);
            CombinationProductQueryAppService.CombinationProductBatchStop(ids);
        }

        /// <summary>
        /// 批量启用.
        /// </summary>
        /// <param name="idList">ID集合.</param>
        [WebMethod]
        [IgnoreValidation]
        public void CombinationProductBatchStart(List<int> idList)
        {
            // Joins the IDs the same way as the batch stop; only the service call differs.
            string ids = string.Join(",", idList);
            CombinationProductQueryAppService.CombinationProductBatchStart(ids);
        }

        /// <summary>
        /// 批量删除.
        /// </summary>
        /// <param name="idList">ID集合.</param>
        /// <returns>返回批量删除结果.</returns>
        [WebMethod]
        [IgnoreValidation]
        public int CombinationProductBatchDelete(List<int> idList)
        {
            // The int from the service is returned to the caller as is, and this page does not
            // interpret it.
            string ids = string.Join(",", idList);
            // 批量删除.
            return CombinationProductQueryAppService.CombinationProductBatchDelete(ids);
        }

        /// <summary>
        /// 批量审核.
        /// </summary>
        /// <param name="idList">ID集合.</param>
        /// <returns>返回审核结果.</returns>
        [WebMethod]
        [IgnoreValidation]
        public int CombinationProductBatchAudit(List<int> idList)
        {
            // Same joining and pass-through of the service result as batch delete.
            string ids = string.Join(",", idList);
            // 批量审核.
            return CombinationProductQueryAppService.CombinationProductBatchAudit(ids);
        }

        /// <summary>
        /// 批量反审.
        /// </summary>
        /// <param name="idList">ID集合.</param>
        /// <returns>返回反审结果.</returns>
        [WebMethod]
        [IgnoreValidation]
        public int CombinationProductBatchReverseAudit(List<int> idList)
        {
            string ids = string.Join(",", idList);
            // 批量反审.
            return CombinationProductQueryAppService.CombinationProductBatchReverseAudit(ids);
        }
    }
}

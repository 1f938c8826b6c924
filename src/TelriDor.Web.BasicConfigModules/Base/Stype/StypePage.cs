/*
 * Generic base for the branch pages. It sends save, delete, start, stop and custom-value requests
 * to IStypeAppService, which the constructor resolves once. Start, Stop and BatchDelete first
 * expand the given typeid through BaseUtils.GetSubLeafs and act on every id returned. Each method
 * that changes data clears the whole script cache after the service call returns;
 * GetCustomValueDto only reads.
 */
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Application.Services.Stype;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Operator.BasicConfig;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// 分支系统内部页面操作
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="P"></typeparam>
    public class StypePage<T, P> : IocResolveBasicConfigPage<T, P> where T : IPageLimit where P : PageBaseParams
    {
        /// <summary>
        /// 分支系统相关操作
        /// </summary>
        public IStypeAppService StypeAppService { get; }

        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// 构造
        /// </summary>
        public StypePage()
        {
            // Resolved once per page instance, so every web method on the page uses this same
            // service object.
            StypeAppService = Resolve<IStypeAppService>();
        }

        /// <summary>
        /// 保存分公司信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public SaveStypeOutput Save(SaveStypeInput dto)
        {
            // The cache is cleared only after SaveStype returns. If the save throws, the cache is
            // left as it was.
            var result = StypeAppService.SaveStype(dto);
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 批量删除分支系统
        /// </summary>
        /// <param name="deletedTypeIds">操作类型表分支机构的typeId</param>
        /// <returns></returns>
        [WebMethod]
        public DeleteStypeOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // UserId is the session EID as text, and DeleteTime is the server's local time when
            // the request is built. isDeleteCategory is false for direct calls and true from the
            // batch paths.
            var result = StypeAppService.DeleteStype(new DeleteStypeInput()
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 批量删除操作类型分支机构
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Example: if GetSubLeafs returns rows with typeid A and B, both go to one Delete call
            // with isDeleteCategory true, and Total is 2. The cache is cleared inside Delete and
            // again here.
            var deletedIds = BaseUtils.GetSubLeafs(typeId, "Bas_Stype")
                .Select(item => item.GetValue<string>("typeid")).ToList();
            var result = Delete(deletedIds, true);
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput()
            {
                Total = deletedIds.Count,
                Failed = result.Failed,
                Message = result.Message,
                Id = result.Id
            };
        }

        /// <summary>
        /// 启用操作类型分支机构
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        [NeedSyncProxy]
        public int Start(string startedorstopedTypeIds)
        {
            // The whole set returned by GetSubLeafs is started in one call. The service's integer
            // result is returned unchanged.
            List<string> ids = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Bas_SType")
                .Select(item => item.GetValue<string>("typeid")).ToList();
            var result = StypeAppService.StopOrStart(new StartOrStopInput() {
                StartedOrStopedTypeIds= ids,
                IsStart=1
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 停用操作类型分支机构
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        [NeedSyncProxy]
        public int Stop(string startedorstopedTypeIds)
        {
            List<string> ids = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Bas_SType")
                .Select(item => item.GetValue<string>("typeid")).ToList();
            // Same expansion as Start, with IsStart 0.
            var result = StypeAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = ids,
                IsStart = 0
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 记录自定义信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id)
        {
            return StypeAppService.GetCustomValueDto(id);
        }
    }
}

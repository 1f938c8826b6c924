/*
 * Exposes department maintenance to the page's Ajax layer. Each [WebMethod] builds an input for
 * the department application service that the constructor resolves, forwards the call and returns
 * the service's result. Every method that changes data (save, delete, batch delete, start, stop)
 * clears the whole cache provider after the service call, so cached lookups are rebuilt on their
 * next read. BatchDelete reuses Delete for the rows below a department. QueryStopInfo calls a
 * stored procedure directly instead of going through the service.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;
using TelriDor.Web.BasicConfigModules.Application.Services.Department;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    /// <summary>
    /// P is the page's parameter type, passed through to ParamsPagerController, and it must derive
    /// from PageBaseParams.
    /// </summary>
    public class DepartmentPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        /// <summary>
        /// 部门服务
        /// </summary>
        public IDepartmentAppService DepartmentAppService { get; }

        /// <summary>
        /// Set per instance to BasicConfigModuleDependencyProvider.Default, and protected and
        /// writable so derived pages can replace it.
        /// </summary>
        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// constructor
        /// </summary>
        public DepartmentPage()
        {
            // Resolved once per page instance, so every web method on that instance uses the same
            // service through the get-only property.
            DepartmentAppService = Resolve<IDepartmentAppService>();
        }

        #region 对外接口

        /// <summary>
        /// 保存部门
        /// </summary>
        [WebMethod]
        public SaveDepartmentOutput Save(SaveDepartmentInput dto)
        {
            // Overwrites whatever import type the client sent with a fixed value, so every save
            // from this page reaches the service with the same ImportType.
            dto.ImportType = -999;
            var result = DepartmentAppService.SaveDepartment(dto);
            // Cleared only after SaveDepartment returns; if the save throws, the cache is left as
            // it was.
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 删除部门
        /// </summary>
        [WebMethod]
        public DeleteDepartmentOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // The deleting user and the delete time come from the server session and clock, not
            // from the client. isDeleteCategory stays false unless a caller such as BatchDelete
            // passes true.
            var result = DepartmentAppService.DeleteDepartment(new DeleteDepartmentInput
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now,
            });
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 批量删除部门
        /// </summary>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Collects the typeid of each row that GetSubLeafs returns for typeId in
            // Bas_Department, and this list is both the delete input and the reported Total.
            var subdepertments = BaseUtils.GetSubLeafs(typeId, "Bas_Department").Select(item => item.GetValue<string>("typeid")).ToList();
            // Passes true for isDeleteCategory, and Delete clears the cache itself, so the clear
            // below runs a second time.
            var result = Delete(subdepertments, true);
            Settings.CacheProvider.ClearAll();
            // Total counts the ids sent, not the ids removed: 5 collected ids with result.Failed =
            // 2 give Total 5 and Failed 2.
            return new BatchHandleOutput
            {
                Total = subdepertments.Count,
                Failed = result.Failed,
                Message = result.Message,
                Id = result.Id
            };
        }

        /// <summary>
        /// 启用部门
        /// </summary>
        [WebMethod, NeedSyncProxy, IgnoreValidation]
        public int Start(string startedorstopedTypeIds)
        {
            // The ids travel as one string that is not parsed here. IsStart = 1 selects start,
            // Stop sends 0 through the same call, and the int result comes back unchanged.
            var result = DepartmentAppService.StopOrStart(new StartOrStopInput
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1
            });
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 停用部门
        /// </summary>
        [WebMethod, NeedSyncProxy, IgnoreValidation]
        public int Stop(string startedorstopedTypeIds)
        {
            var result = DepartmentAppService.StopOrStart(new StartOrStopInput
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0
            });
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 取自定义项
        /// </summary>
        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id)
        {
            return DepartmentAppService.GetCustomValueDto(id);
        }

        /// <summary>
        /// 取停用记录
        /// </summary>
        [WebMethod]
        public DataTable QueryStopInfo()
        {
            // The context is created per call and disposed by the using block once the table is
            // returned.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                // All parameters are fixed except the session EID: ParId "00000%", showDisable and
                // IsAll set to 1, and empty create-date bounds, so the client cannot narrow this
                // query.
                parameters.Add("@ParId", "00000%");
                parameters.Add("@EID", SessionManager.EID);
                parameters.Add("@showDisable", 1);
                parameters.Add("@StartOfCreateDate", "");
                parameters.Add("@EndOfCreateDate", "");
                parameters.Add("@IsAll", 1);

                return conn.QueryDataTable("Web_BaseInfo_QueryDepartment", parameters, null, null, CommandType.StoredProcedure);
            }
        }
    }
    #endregion 对外接口
}

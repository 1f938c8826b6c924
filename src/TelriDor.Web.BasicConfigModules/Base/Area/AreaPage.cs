/*
 * Base controller shared by the area pages, typed by their page parameter class. It resolves
 * IAreaAppService at construction and exposes web methods that save areas, delete them or whole
 * category subtrees, start or stop categories, and fetch custom values or stop information. Every
 * method that changes data clears the whole settings cache after the service call, so cached area
 * data is dropped before the next read.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Services.Area;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.Area
{
    public class AreaPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        public IAreaAppService AreaAppService { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaPage()
        {
            // Resolved once per controller instance and used by every web method below.
            AreaAppService = Resolve<IAreaAppService>();
        }

        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// 保存及修改
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        public SaveAreaOutput Save(SaveAreaInput dto)
        {
            // The client's ImportType is overwritten with -999 for every save made through this
            // page, before the service sees it.
            dto.ImportType = -999;
            var result = AreaAppService.SaveArea(dto);
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="deletedTypeIds"></param>
        /// <param name="isDeleteCategory"></param>
        /// <returns></returns>
        [WebMethod]
        public DeleteAreaOutput Delete(List<string> deletedTypeIds,bool isDeleteCategory = false)
        {
            //如果删除功能和大类管理共用，则isDeleteCategory为true,否则默认为false
            var result = AreaAppService.DeleteArea(new DeleteAreaInput()
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now,
            });
            // The deleting operator comes from the session EID and the time from the server clock,
            // whatever the client sends; the cache is cleared on every call, including those from
            // BatchDelete and DeleteAll.
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="typeId"></param>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // GetSubLeafs expands typeId to the leaf categories under it; their ids are deleted
            // together in one call with isDeleteCategory true.
            var typeIds = BaseUtils.GetSubLeafs(typeId, "Bas_AreaType")
                .Select(item=>item.GetValue<string>("typeid")).ToList();
            var output = Delete(typeIds,true);
            Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput() {
                Total = typeIds.Count,
                Failed = output.Failed,
                Message = output.Message,
                Id = output.Id
            };
        }

        /// <summary>
        /// 启用大类
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        [WebMethod]
        [NeedSyncProxy]
        [IgnoreValidation]
        public int Start(string startedorstopedTypeIds)
        {
            // The id string is passed through as received and IsStart 1 marks a start; Stop sends
            // the same input with 0, and the int the service returns goes back to the caller.
            var output = AreaAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1
            });
            Settings.CacheProvider.ClearAll();
            return output;
        }

        /// <summary>
        /// 停用大类
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        [WebMethod]
        [NeedSyncProxy]
        [IgnoreValidation]
        public int Stop(string startedorstopedTypeIds)
        {
            var output = AreaAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0
            });
            Settings.CacheProvider.ClearAll();
            return output;

        }

        /// <summary>
        /// 获取浏览、打印所需数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id)
        {
            // Read only, so no cache clear follows.
            return AreaAppService.GetCustomValueDto(id);
        }

        /// <summary>
        /// 查询停用信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryStopInfo()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var para = new SqlDbParameters();
                // Reads from parent "00000" for the session operator with ifDeleted and IsAll both
                // 1, unlike the list data source, which passes the page's Deleted value and IsAll
                // 0.
                para.Add("@ParId", "00000");
                para.Add("@EID", SessionManager.EID);
                para.Add("@ifDeleted", 1);
                para.Add("@IsAll", 1);
                return db.QueryDataTable("Web_BaseInfo_QueryArea", para);
            }
        }
    }
}

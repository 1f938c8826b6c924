/*
 * Base page controller for the employee category tree, shared by the employee pages through its
 * type parameter P. Write actions (save, delete, start, stop) go through the IETypeAppService
 * resolved in the constructor. After each one the whole cache provider is cleared, so later reads
 * see the change, and Save also sends a push message. Read actions call stored procedures
 * directly. BatchDelete and DeleteAll expand a category into its leaf type ids and reuse Delete
 * for them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Etype;
using TelriDor.Web.BasicConfigModules.Application.Services.Etype;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.Employee;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.DbConnection;


namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    /// <summary>
    /// 员工信息管理（分类树）基类
    /// </summary>
    public class ETypePage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        /// <summary>
        /// Resolved once in the constructor; every service-backed web method below uses this
        /// instance.
        /// </summary>
        public IETypeAppService EtypeAppService { get; }

        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        public ETypePage()
        {
            EtypeAppService = Resolve<IETypeAppService>();
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public SaveEtypeOutput Save(SaveEtypeInput dto)
        {
            dto.ImportType = -999;
            SaveEtypeOutput ret = EtypeAppService.SaveEtype(dto);
            Settings.CacheProvider.ClearAll();
            //推送消息
            TelriDor.PushMessageSDK.SendPostMessage pushMessage = new TelriDor.PushMessageSDK.SendPostMessage();
            // A positive incoming Id marks an edit, so the message goes out as update with that
            // Id. Otherwise the record is new, and its Id is taken from the service result.
            if (dto.Id > 0)
            {

                pushMessage.QQDSendMessage(dto.Id, "employee", "update", 0, 0, 0);
            }
            else
            {
                pushMessage.QQDSendMessage(ret.Id, "employee", "add", 0, 0, 0);
            }
            return ret;
        }

        [WebMethod]
        public DataTable QueryStopInfo()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Lists employees under the fixed parent id through Web_BaseInfo_QueryEtype, with
                // ifDeleted and IsAll set to 1. The session EID, the account id and the app root
                // path are passed along as well.
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@ParId", "00001");
                para.Add("@EID", SessionManager.EID);
                para.Add("@ifDeleted", 1);
                para.Add("@IsAll", 1);
                para.Add("@rootURL", WebUtils.AppRootPath);
                para.Add("@AccountID", SessionManager.AccountId());

                return db.QueryDataTable("Web_BaseInfo_QueryEtype", para, null, null,
                    System.Data.CommandType.StoredProcedure);
            }


        }

        /// <summary>
        /// 未启停用删除
        /// </summary>
        [WebMethod]
        public DeleteEtypeOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // The delete input records the session EID as the user and the current time as the
            // delete time. isDeleteCategory is passed through unchanged.
            DeleteEtypeOutput ret = EtypeAppService.DeleteEtype(new DeleteEtypeInput()
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
            Settings.CacheProvider.ClearAll();
            return ret;
        }
        /// <summary>
        /// 按类型批量删除
        /// </summary>
        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Expands typeId into the leaf type ids of its subtree in Bas_Employee and deletes
            // them all in one Delete call, with isDeleteCategory true. Total is the number of
            // leaves found, so an empty category gives Total 0.
            var typeids = BaseUtils.GetSubLeafs(typeId, "Bas_Employee").Select(item => item.GetValue<string>("typeid")).ToList();
            DeleteEtypeOutput ret = Delete(typeids, true);
            Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput()
            {
                Total = typeids.Count,
                Failed = ret.Failed,
                Message = ret.Message,
                Id = ret.Id
            };
        }

        /// <summary>
        /// 全部删除
        /// </summary>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            // Each item is handled the way BatchDelete handles one typeId, with its own Delete
            // call, and its result also carries the item's fullname. A missing typeid is read as
            // an empty string.
            List<BatchHandleOutput> dtos = new List<BatchHandleOutput>();
            foreach (IHashObject item in data)
            {
                var typeids = BaseUtils.GetSubLeafs(item.GetValue<string>("typeid", string.Empty), "Bas_Employee").Select(e => e.GetValue<string>("typeid")).ToList();
                DeleteEtypeOutput ret = Delete(typeids, true);
                dtos.Add(new BatchHandleOutput()
                {
                    Total = typeids.Count,
                    Failed = ret.Failed,
                    Message = ret.Message,
                    Id = ret.Id,
                    FullName = item.GetValue<string>("fullname", "")
                });
            }

            return dtos;
        }

        /// <summary>
        /// 启用
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        [IgnoreValidation]
        public int Start(string startedorstopedTypeIds)
        {
            // IsStart 1 enables the listed ids, and Stop below sends the same input with IsStart
            // 0. The ids stay one string and are passed on as given.
            int ret = EtypeAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1
            });
            Settings.CacheProvider.ClearAll();
            return ret;

        }

        /// <summary>
        /// 停用
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        [IgnoreValidation]
        public int Stop(string startedorstopedTypeIds)
        {
            int ret = EtypeAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0
            });
            Settings.CacheProvider.ClearAll();
            return ret;
        }

        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id)
        {
            return EtypeAppService.GetCustomValueDto(id);
        }

        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            // Web_GetParentPath is called with the Employee flag of BaseTypeOfDeleteBaseInfo. The
            // path column of the first row is returned, or null when no table or no row comes
            // back.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@operaterid", SessionManager.EID);
                para.Add("@typeid", typeid);
                para.Add("@flag", (int)BaseTypeOfDeleteBaseInfo.Employee);
                var dirTable = db.Select("Web_GetParentPath", para, null, null,
                    System.Data.CommandType.StoredProcedure);
                return dirTable?.FirstOrDefault()?.GetValue<string>("path");
            }
        }
    }
}

/*
 * Generic base for the quality-inspection item pages, typed by their page-parameter class. The
 * constructor resolves IQcItemAppService once and exposes it to derived pages. Web methods for
 * save, delete, start and stop forward to that service, and batch delete, start and stop then
 * clear every CacheProvider entry. It also reads stopped items straight from Bas_PQItems and
 * passes custom-field requests to CustomDesignHelper.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using static Galbenia.Web.Script.Settings;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Services.QcItem;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    public class QcItemPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;
        public QcItemPage()
        {
            // The service is resolved in the constructor, so it is ready before any web method
            // runs; the list and line pages also call it directly.
            QcItemAppService = base.Resolve<IQcItemAppService>();
        }

        public IQcItemAppService QcItemAppService { get; }
        #region 基础资料项目设置方法

        [WebMethod]
        public SaveQcItemOutput Save(SaveQcItemInput dto)
        {
            // Any ImportType sent by the client is overwritten, so saves from these pages are
            // always marked with -999.
            dto.ImportType = -999;
            return QcItemAppService.SaveQcItem(dto);
        }

        [WebMethod]
        public DeleteQcItemOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // The deleting user is the current session EID and the time is the server's local
            // time; callers supply only the type IDs and the category flag.
            return QcItemAppService.DeleteQcItem(new DeleteQcItemInput
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
        }

        [WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Expands the type into its leaf type IDs in bas_pqitems, then deletes them as a
            // category.
            var typeids = BaseUtils.GetSubLeafs(typeId, "bas_pqitems").Select(i => i.GetValue<string>("typeid")).ToList();
            var output1 = Delete(typeids, true);
            // The cache is cleared after the delete whatever the Failed count, so no cached entry
            // outlives the delete.
            CacheProvider.ClearAll();
            return new BatchHandleOutput
            {
                Total = typeids.Count,
                Failed = output1.Failed,
                Message = output1.Message,
                Id = output1.Id
            };
        }

        [WebMethod]
        [NeedSyncProxy]
        [IgnoreValidation]
        public int Start(string startedorstopedTypeIds)
        {
            // IsStart 1 starts the listed IDs, while Stop sends 0; the ID string is passed on as
            // received.
            var hou = QcItemAppService.StopOrStart(new QcItemStartOrStopInput
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1
            });
            CacheProvider.ClearAll();
            return hou;
        }

        [WebMethod]
        [NeedSyncProxy()]
        [IgnoreValidation]
        public int Stop(string startedorstopedTypeIds)
        {
            var hou = QcItemAppService.StopOrStart(new QcItemStartOrStopInput
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0
            });
            // Cleared after every stop, just as after a start.
            CacheProvider.ClearAll();
            return hou;
        }

        /// <summary>
        /// 基础资料——品检项目查询停用信息
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public DataTable QueryStopInfo()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns every stopped item (deleted = 1) except the row with typeid '00000',
                // sorted by usercode.
                var sqlCmd = @"SELECT PQID,TypeID
              ,parid
              ,Level
              ,sonnum
              ,soncount
              ,FullName
              ,Name
              ,UserCode
              ,Comment
              ,EID
              ,IsBuy
              ,IsSelfmade
              ,IsSubcontract
              ,deleted
              ,PyCode
              ,pqnorm FROM dbo.Bas_PQItems   WHERE typeid <> '00000' AND deleted = 1  order by usercode";
                var tb = db.QueryDataTable(sqlCmd);
                return tb;
            }
        }

        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id)
        {
            return QcItemAppService.GetCustomValueDto(id);
        }

        [WebMethod]
        public Base.CustomDesign.Dtos.CustomDesignDto GetCustomData(string field)
        {
            // The first argument is fixed at "100"; only the field name comes from the caller.
            return CustomDesignHelper.GetCustomData("100", field);
        }


        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            return CustomDesignHelper.GetCodeValue(codeTypeID);
        }
        #endregion
    }
}

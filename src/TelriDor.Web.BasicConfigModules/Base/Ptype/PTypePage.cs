/*
 * Base controller for product pages, generic over the page parameters. It resolves the product
 * application service once in its constructor. Its web methods either call that service (buy stop
 * and start, enable and disable, delete, save, custom fields) or query the database directly
 * through short-lived contexts (category path, search height, user range, max BOM code). Save also
 * pushes change messages when all-channel mode is on, and BatchDelete reuses Delete on every leaf
 * under a category.
 */
using Galbenia.Language;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    /// <summary>
    /// 商品基础页面
    /// </summary>
    /// <typeparam name="P">页面参数</typeparam>
    public class PTypePage<P> : ParamsPagerController<P>
        where P : PageBaseParams
    {

        /// <summary>
        /// 操作商品数据的领域服务
        /// </summary>
        public IPTypeAppService PtypeAppService { get; }

        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// 构造
        /// </summary>
        public PTypePage() : base()
        {
            // Resolved once per controller instance, so every web method below shares the same
            // service.
            PtypeAppService = Resolve<IPTypeAppService>();
        }

        /// <summary>
        /// 获取商品类型的路径
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbDataParams = new SqlDbParameters();
                dbDataParams.Add("@operaterid", SessionManager.EID);
                dbDataParams.Add("@typeid", typeid);
                // Calls stored procedure Web_GetParentPath with flag 4 for the given type id and
                // the session user. It returns the "path" column of the first row, or null when no
                // rows come back.
                dbDataParams.Add("@flag", 4);
                return dbContext.Select("Web_GetParentPath", dbDataParams, null, null, System.Data.CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
            }
        }
        /// <summary>
        /// 获取查询区域的高度
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int getsearchheight()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbDataParams = new SqlDbParameters();
                dbDataParams.Add("@id", "1");

                // Counts the custom columns of config module 1 that are in use, which sizes the
                // search area.
                var height= dbContext.QueryFirstOrDefault<int>("select COUNT(*) from Sys_Column_UserDefine where ConfigModuleID=@id and IsUsed=1", dbDataParams);
                // With ProdcutClassify "0" the height grows by 30 for every two used columns. For
                // example, 5 columns give 410 + 30 * 2 = 470, because integer division drops the
                // remainder. Otherwise the height is fixed at 486.
                return SysDataSetting.ProdcutClassify == "0" ? 410+30*(height/2) : 486;
            }
        }

        /// <summary>
        /// 获取用户操作权限范围
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns> 
        [WebMethod]
        public UserRangeDto GetUserRange(string typeid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbDataParams = new SqlDbParameters();
                dbDataParams.Add("@typeid", typeid);
                dbDataParams.Add("@eid", SessionManager.EID);
                // Joins the user's range rows (flag 1) to every product whose id starts with a
                // range id, then to each product whose id is a prefix of those. Only rows whose id
                // starts with typeid are kept, so ids act as prefix-coded paths.
                var res = dbContext.SelectFirstRow(@"SELECT DISTINCT P2.TypeId ,flag,IsAll,IsAddNew,IsCanModify,IsClassify,IsStop,IsDelete
				FROM	Sys_PType_L L
				INNER JOIN Bas_ptype  P ON P.TypeId LIKE L.TypeId +'%'
                INNER JOIN Bas_ptype P2 ON P.TYPEID LIKE P2.TYPEID +'%'
				 WHERE L.EID = @eid
                AND P2.typeId like @typeid +'%'
                AND L.flag = 1", dbDataParams);
                // With no range rows, the user's global product permissions are returned with
                // IsAll true. Otherwise only the first row's flags are read, each with true as its
                // fallback value.
                if (res == null)
                    return new UserRangeDto
                    {
                        IsAddNew = LimitSetting.LIMIT_PTYPE_BASE_ADD,
                        IsCanModify = LimitSetting.LIMIT_PTYPE_BASE_MODIFY,
                        IsDelete = LimitSetting.LIMIT_PTYPE_BASE_DELETE,
                        IsAll = true,
                        IsClassify = LimitSetting.LIMIT_PTYPE_BASE_CLASSIFY,
                        IsStop = LimitSetting.LIMIT_PTYPE_BASE_STOP
                    };
                else
                    return new UserRangeDto
                    {
                        IsAddNew = res.GetValue<bool>("isaddnew", true),
                        IsCanModify = res.GetValue<bool>("iscanmodify", true),
                        IsDelete = res.GetValue<bool>("isdelete", true),
                        IsAll = res.GetValue<bool>("isall", true),
                        IsClassify = res.GetValue<bool>("isclassify", true),
                        IsStop = res.GetValue<bool>("isstop", true)
                    };
            }
        }


        /// <summary>
        /// 获取最大的bomcode
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxBomcode()
        {
            // BomCode is sorted as text, so the top value is the greatest string, and "9" ranks
            // above "10". A null result becomes an empty string.
            var sql = "select top 1 BomCode from Bas_BomIndex order by BomCode desc";
            string id = "";
            using (var instance = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                id = instance.ExecuteScalar<string>(sql);
            }
            if (id != null)
            {
                return id;
            }
            else
            {
                return "";
            }

        }

        public string ReturnUserRange()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbDataParams = new SqlDbParameters();
                dbDataParams.Add("@eid", SessionManager.EID);

                // Reads the session user's MangerPTypeID and falls back to "00000" when the value
                // is missing. This method is not exposed as a web method.
                return dbContext.SelectFirstRow("SELECT MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @eid", dbDataParams).GetValue<string>("mangerptypeid", "00000");
            }
        }


        /// <summary>
        /// 停购
        /// </summary>
        /// <param name="stopedBuyId"></param>
        /// <returns></returns>
        [WebMethod]
        public int StopBuy(int stopedBuyId)
        {
            // StopBuy and StartBuy differ only in IsStop, where 1 stops and 0 resumes. Both pass
            // the session user as operator and return the service's int unchanged.
            return PtypeAppService.StopOrStartBuy(new StartOrStopBuyInput
            {
                StartedOrStopedBuyId = stopedBuyId,
                IsStop = 1,
                OperatorEID = SessionManager.EID
            });
        }

        /// <summary>
        /// 启购 
        /// </summary>
        /// <param name="startedBuyId"></param>
        /// <returns></returns>
        [WebMethod]

        public int StartBuy(int startedBuyId)
        {
            return PtypeAppService.StopOrStartBuy(new StartOrStopBuyInput
            {
                StartedOrStopedBuyId = startedBuyId,
                IsStop = 0,
                OperatorEID = SessionManager.EID
            });
        }

        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        public StartOrStopOutput Start(string startedorstopedTypeIds)
        {
            // Start and Stop pass the id string through as given, with IsStart 1 or 0, and leave
            // its parsing to the service.
            return PtypeAppService.StopOrStart(new StartOrStopInput
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1,
            });
        }

        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        public StartOrStopOutput Stop(string startedorstopedTypeIds)
        {
            return PtypeAppService.StopOrStart(new StartOrStopInput
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0,
            });
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="deletedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        public DeletePtypeOut Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // Stamps the deletion with the session user id as text and the server's local time.
            return PtypeAppService.DeletePtype(new DeletePtypeInput
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [WebMethod]
        public Application.Dto.Common.BatchHandleOutput BatchDelete(string typeId)
        {
            // Collects the type id of every leaf under typeId in Bas_PType and deletes them all
            // with category deletion turned on.
            var subLeafs = BaseUtils.GetSubLeafs(typeId, "Bas_PType").Select(item => item.GetValue<string>("typeid")).ToList();
            var deleteRes = Delete(subLeafs, true);
            // Total is the number of leaves found, while Failed and Id both copy the Id from the
            // delete result.
            return new Application.Dto.Common.BatchHandleOutput
            {
                Total = subLeafs.Count,
                Failed = deleteRes.Id,
                Message = deleteRes.Message,
                Id = deleteRes.Id
            };

        }


        /// <summary>
        /// 获取自定义字段对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public Application.Dto.Common.CustomValueDto GetCustomValueDto(int id)
        {
            return PtypeAppService.GetCustomValueDto(id);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public SavePtypeOutput Save(SavePtypeInput dto)
        {
            dto.ImportType = -999;
            // Trims every unit's EntryCode before saving, so Units and each EntryCode must be
            // non-null.
            for (var i = 0; i < dto.Units.Count; i++)
            {
                dto.Units[i].EntryCode = dto.Units[i].EntryCode.Trim();
            }
            var res = PtypeAppService.SavePtype(dto);

            // When isallchannel is on, a positive dto.Id means an existing product was edited, so
            // an "update" message is sent. Otherwise a positive res.Id means a new product: an
            // "add" message goes out, and the parent looked up from ParId also gets an "update".
            // The messages are sent only after the save returns.
            if (UserConfigSetting.isallchannel)
            {
                TelriDor.PushMessageSDK.SendPostMessage sendPost = new TelriDor.PushMessageSDK.SendPostMessage();
                if (dto.Id > 0)
                {
                    sendPost.QQDSendMessage(dto.Id, "goods", "update", 0, 0, 0);
                }
                else if (res.Id > 0)
                {
                    sendPost.QQDSendMessage(res.Id, "goods", "add", 0, 0, 0);

                    var indexItem = new List<Domain.Model.Common.DeleteEntity>();
                    indexItem.Add(new Domain.Model.Common.DeleteEntity() { Typeid = dto.ParId });
                    var iteMId = PtypeAppService.GetPtypeId(indexItem, false);
                    if (iteMId.Count > 0)
                    {
                        sendPost.QQDSendMessage(iteMId[0], "goods", "update", 0, 0, 0);
                    }
                }

            }

            return res;
        }

    }
}

/*
 * Web methods behind the stock page. Each one forwards to IStockAppService or runs a direct
 * database query scoped to the session's EID. Methods that change stock data (save, delete, batch
 * delete, start, stop) clear the whole script cache afterwards, so later reads reload from the
 * database. Save can also push add or update messages through SendPostMessage when
 * UserConfigSetting.isallchannel is on, using GetCargoId and GetStockIds to find related records.
 * The service is resolved once in the constructor and shared by every method of the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Core.Pages;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    public class StockPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        /// <summary> 
        /// 库存商品Service
        /// </summary>
        public IStockAppService StockAppService { get; }

        protected  IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;
        public StockPage()
        {
            // The service is resolved through the base class when the page is created. Every web
            // method below depends on it being set.
            this.StockAppService = base.Resolve<IStockAppService>();
        }

        [WebMethod()]
        public SaveStockOutput Save(SaveStockInput dto)
        {
            // ImportType is overwritten before saving, whatever the client sent.
            dto.ImportType = -999;
            var result = StockAppService.SaveStock(dto);
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            // Notifications are sent only after the save has run. The message direction follows
            // dto.Id: a positive incoming Id means an existing record was modified; otherwise the
            // service-assigned result.Id is used, and only if it is positive.
            if (UserConfigSetting.isallchannel)
            {
                SendPostMessage post = new SendPostMessage();
                //修改
                if (dto.Id > 0)
                {
                    post.QQDSendMessage(dto.Id, "whs", "update",0,0,0);
                }
                else
                {
                    //新增
                    if (result.Id > 0)
                    {
                        post.QQDSendMessage(result.Id, "whs", "add",0,0,0);
                        // After a new stock record is added, its default cargo type (isDefault =
                        // 1) is looked up. A second "add" message is sent only if one exists.
                        int cardId = GetCargoId(result.Id);
                        if (cardId>0)
                        {
                            post.QQDSendMessage(cardId, "whspt", "add",0,0,0);
                        }
                        List<DeleteEntity> deleteEntities = new List<DeleteEntity>();
                        // The parent id Parid is wrapped as a DeleteEntity so GetStockIds can
                        // return ids under that parent. Only the first returned id gets an
                        // "update" message.
                        deleteEntities.Add(new DeleteEntity() { Typeid = dto.Parid });
                        var updateId = StockAppService.GetStockIds(deleteEntities, false) ;
                        if (updateId.Count > 0)
                        {
                            post.QQDSendMessage(updateId[0], "whspt", "update", 0, 0, 0);
                        }
                    }
                }

            }
           
            return result;

        }
        [WebMethod()]
        public DeleteStockOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // The delete is stamped with the session EID and the server's local time. The service
            // reports failures in the returned output rather than throwing here.
            var result = StockAppService.DeleteStock(new DeleteStockInput()
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }



        [WebMethod()]
        public DataTable QueryStopInfo()
        {
            using (var dbHelper = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The stored procedure is called with fixed ParId, ifDeleted = 1 and IsAll = 1.
                // Only EID varies, taken from the session.
                var parameters = new SqlDbParameters
                {
                    {"@ParId", "00000"},
                    {"@EID", SessionManager.EID},
                    {"@ifDeleted", 1},
                    {"@IsAll",1 }

                };
                var list = dbHelper.QueryDataTable("Web_BaseInfo_QueryStock", parameters, null, null, CommandType.StoredProcedure);
                return list;
            }
        }



        [WebMethod()]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // Only the leaf rows under typeId in Bas_Stock are collected. Their typeid values go
            // to Delete with isDeleteCategory set to true.
            var leafs = BaseUtils.GetSubLeafs(typeId, "Bas_Stock");
            var deleteIds = leafs.Select(item => item.GetValue<string>("typeid")).ToList();
            var output = Delete(deleteIds, true);
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            // Total is the number of leaf ids gathered, not the number actually deleted. Failed
            // and Message come from the service's result.
            return new BatchHandleOutput()
            {
                Total = deleteIds.Count,
                Failed = output.Failed,
                Message = output.Message,
                Id = output.Id,
            };
        }

        [WebMethod()]
        public List<HashObject> DeleteAllStock(HashObjectList data)
        {
            // Passes the rows straight to StockAppService.DeleteAll, the same call DeleteAll makes
            // below.
            return StockAppService.DeleteAll(data);
        }

        [WebMethod()]
        public List<HashObject> DeleteAll(HashObjectList data)
        {
            return StockAppService.DeleteAll(data);
        }

        [WebMethod()]
        [NeedSyncProxy()]
        [IgnoreValidation()]
        public int Start(string startedorstopedTypeIds)
        {
            // The ids arrive as one string, passed through unparsed. IsStart = 1 means start, and
            // Stop sends 0 through the same service call.
            var result = StockAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        [WebMethod()]
        [NeedSyncProxy()]
        [IgnoreValidation()]
        public int Stop(string startedorstopedTypeIds)
        {
            var result = StockAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        [WebMethod()]
        public CustomValueDto GetCustomValueDto(int id)
        {
            return StockAppService.GetCustomValueDto(id);
        }

        [WebMethod()]
        public bool DoNegativeStockChange(NegativeStockDto dto)
        {
            return StockAppService.DoNegativeStockChange(dto);
        }

        [WebMethod()]
        [NeedSyncProxy()]
        public bool GetGoodsStocksTotal()
        {
            using (var dbHelper = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // TOP 1 1 stops at the first row with a negative CostTotal. The method returns
                // true only when the scalar equals 1, meaning at least one such row exists.
                var sql = $@"SELECT TOP 1 1 FROM Ini_Main_GoodsStocks WHERE CostTotal<0";
                var result = dbHelper.ExecuteScalar<int>(sql) == 1;
                return result;
            }
        }
        /// <summary>
        ///默认档口
        /// </summary>
        public int GetCargoId(int kid)
        {
            // The value is the cargoid of the row for this KID flagged isDefault = 1. KID is bound
            // as a parameter.
            string sql = $@"select cargoid from Bas_CargoType where KID=@KId and isDefault =1";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@KId", kid);
            // cargoId starts at 0 and is replaced by the scalar result. Save treats only values
            // above 0 as a found default.
            int cargoId = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                cargoId = db.ExecuteScalar<int>(sql, parameters);
            }
            return cargoId;
        }
    }
}

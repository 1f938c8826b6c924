/*
 * Application service for product (Ptype) records. Writes are checked here, mapped from DTOs to
 * entities by the injected mapper, and handed to the domain service. When
 * UserConfigSetting.isallchannel is on, the affected PIDs are collected before a delete or status
 * change, and SendPostMessage notifications go out only if the domain call reports 0. Reads of
 * product detail, images, units, stock types and the external product list skip the domain
 * service: each opens and disposes its own database scope from IocInstance. GetPtypeInfo loads one
 * base row and then lets GetEntryCodes and GetPTypeUnits add keys to that same IHashObject.
 * Failures come back either as result objects with code -1 or as rethrown Exceptions whose message
 * carries a prefix.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Services.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Ptype
{
    /// <summary>
    /// Every call passes through ParameterValidationInterceptor. Several methods carry
    /// [IgnoreValidation], and those that take a validatable dto check dto.IsValid themselves
    /// before doing any work.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PTypeAppService : IPTypeAppService, ITransientDependency
    {
        /// <summary>
        /// Ptype商品领域服务
        /// </summary>
        public IPTypeDomainService PtypeDomainService { get; }

        /// <summary>
        /// 映射领域
        /// </summary>
        public ICreateMapper mapper { get; }

        #region 日志属性

        /// <summary>
        /// 仓储PTYPE日志工厂【商品】
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        #endregion
        #region 构造函数

        /// <summary>
        /// 默认无参数构造函数
        /// </summary>
        public PTypeAppService()
        {
            
        }

        /// <summary>
        /// 带参构造
        /// </summary>
        /// <param name="ptypeDomainService">商品领域服务</param> 
        public PTypeAppService(IPTypeDomainService ptypeDomainService,ICreateMapper mapper)
        {   
            // Both dependencies are get-only and are assigned only here. An instance built with
            // the parameterless constructor keeps them null, so SavePtype, DeletePtype and every
            // other method that uses the mapper or the domain service needs this constructor.
            this.mapper = mapper;
            PtypeDomainService = ptypeDomainService;          
        }
        #endregion

        #region 实现PTYPE接口操作

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto">业务实体数据传输对象</param>     
        /// <returns>返回json</returns>
        public SavePtypeOutput SavePtype(SavePtypeInput dto)
        {
            // Invalid input returns code -1 with the first error's message. If Errors is empty,
            // FirstOrDefault yields null and the message is null.
            if (!dto.IsValid)
            {
                return SavePtypeOutput.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage, "");
            }

            // Any exception from mapping or from the domain calls is logged against dto.UserCode
            // and returned as code -1 with the exception text, not rethrown.
            try
            {
                // The configuration registers maps for SavePtypeInput, MultCodeDto and the
                // CustomValueDto-to-CustomValueEntity pair before mapping, so the nested
                // multi-code and custom-value data in the dto can be mapped with the product.
                var Ptype = mapper.Map<TB_Bas_Ptype>(dto, config => 
                {
                    config.CreateAutoAttributeMaps(typeof(SavePtypeInput));
                    config.CreateAutoAttributeMaps(typeof(MultCodeDto));
                    config.CreateMap<TelriDor.Web.BasicConfigModules.Application.Dto.Common.CustomValueDto, CustomValueEntity>();
                });//映射到实体
                int result = 0;
                // Id greater than 0 means an edit of an existing product; 0 or less means a new
                // one. For example, Id 0 takes the AddPtype branch and stamps Maker instead of
                // Reviser.
                if (dto.Id > 0)//修改
                {
                    // IsServiceOld is an int flag where 1 means the product was a service item, so
                    // the check runs only when the flag changes. For example, IsService true with
                    // IsServiceOld 0 compares true != false, runs CheckUpdateService, and on
                    // failure appends text saying the service flag cannot be changed.
                    if(dto.IsService!= (dto.IsServiceOld == 1) ){
                        string error="";
                        if(!PtypeDomainService.CheckUpdateService(Ptype.Id,dto.TypeId, ref error)){
                            return SavePtypeOutput.Result(-1, error+",无法更改是否服务类商品","");
                        }
                    }
                    // This check runs on every edit, whether or not the stock type changed. A
                    // false result blocks the update with a message that the stock-class attribute
                    // differs between the old and new stock type.
                    if (!PtypeDomainService.CheckStockTypeToggle(Ptype.Id,dto.oldStockType))
                    {
                        return SavePtypeOutput.Result(-1,"存货类型修改前后存货类属性不一致，不能进行修改","");
                    }

                    // The session's EID is recorded as reviser on edits and as maker on adds.
                    Ptype.Reviser = SessionManager.EID;
                    result = PtypeDomainService.UpdatePtype(Ptype);
                }
                else
                {
                    Ptype.Maker = SessionManager.EID;
                    result = PtypeDomainService.AddPtype(Ptype);
                }
                // mType 5 or 6 changes only the success text for adds, to say a subordinate was
                // added. Edits get the same text either way, and the domain result is passed
                // through unchanged as the code.
                if (dto.mType == 5 || dto.mType == 6)
                {
                    return SavePtypeOutput.Result(result, dto.Id <= 0 ? "商品新增下级添加成功！" : "商品修改成功！", "");
                }

                return SavePtypeOutput.Result(result, dto.Id <= 0 ? "商品添加成功！" : "商品修改成功！" , "");
            }
            catch (Exception ex)
            {
                this.Logger.Error(dto.UserCode,ex);
                return SavePtypeOutput.Result(-1, ex.Message, "");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto">业务实体数据传输对象</param> 
        /// <returns>返回json</returns>
        [IgnoreValidation]
        public DeletePtypeOut DeletePtype(DeletePtypeInput dto)
        {
            // Validation is checked here by hand because the method is marked IgnoreValidation.
            if (!dto.IsValid)
            {
                return DeletePtypeOut.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage, 0, "");
            }

            // One DeleteEntity is built per type id, and all of them share dto.IsDeleteCategory as
            // the delete-children flag.
            List<DeleteEntity> entites = new List<DeleteEntity>();
            try
            {
                foreach (var item in dto.DeletedTypeIds)
                {

                    entites.Add(new DeleteEntity()
                    {
                        Typeid = item,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }
                List<int> oldids = null;
                List<int> newids = null;
                // The PIDs must be read before Delete runs, because both queries read Bas_PType
                // rows. oldids are the PIDs of the deleted types, and newids are the PIDs of their
                // parent rows.
                if (UserConfigSetting.isallchannel)
                {
                    oldids = GetPtypeId(entites);
                    newids = GetPtypeId(entites, true);
                }

                // The domain Delete signals success with 0. Any other value becomes code -1 with
                // the failure text and is also returned as the count; for example, builder 2 gives
                // Result(-1, failure text, 2, "").
                int builder = PtypeDomainService.Delete(entites);
                // Notifications go out only in all-channel mode and only after success. Deleted
                // products get "delete" and their parents get "update", and ids of 0 or less are
                // skipped.
                if (UserConfigSetting.isallchannel && builder == 0)
                {
                    SendPostMessage sendPost = new SendPostMessage();
                    foreach (int i in oldids)
                    {
                        if (i > 0)
                        {
                            sendPost.QQDSendMessage(i, "goods", "delete");
                        }
                    }

                    foreach (int i in newids)
                    {
                        if (i > 0)
                        {
                            sendPost.QQDSendMessage(i, "goods", "update");
                        }
                    }
                }
                return DeletePtypeOut.Result(builder > 0 ? -1 : 0, builder > 0 ? "商品删除失败！" : "商品删除成功！", builder, "");
            }
            catch (Exception ex)
            {
                // Exceptions here are not logged. They return code -1 with count 0.
                return DeletePtypeOut.Result(-1, ex.Message, 0, "");
            }
        }


        /// <summary>
        /// 逐个删除商品，返回删除失败的项
        /// </summary>
        /// <param name="list">待删除的商品</param>
        /// <returns>删除失败的项</returns>
        [IgnoreValidation]
        public List<HashObject> DeleteAll(List<HashObject> list)
        {   
            // Each product is deleted on its own, so one failure does not stop the rest. The list
            // returned holds only the objects DeleteSingle reported as failed.
            List<HashObject> returnlist = new List<HashObject>();
            foreach (HashObject item in list )
            {
                // Type id and full name come from the lowercase "typeid" and "fullname" keys, and
                // children are always included in the delete.
                DeleteEntity entity = new DeleteEntity()
                {
                    Typeid=item.GetValue<string>("typeid"),
                    FullName = item.GetValue<string>("fullname"),
                    IsDeleteson = true
                };
                List<DeleteEntity> entites = new List<DeleteEntity>();
                entites.Add(entity);
                List<int> oldids = null;
                List<int> newids = null;
                // As in DeletePtype, the PIDs of the product and its parent are captured before
                // the row is removed.
                if (UserConfigSetting.isallchannel)
                {
                    oldids = GetPtypeId(entites);
                    newids = GetPtypeId(entites, true);
                }
                
                // A null result from DeleteSingle means success, and only then are notifications
                // sent. A non-null result is collected and no messages go out for that item.
                HashObject ret = PtypeDomainService.DeleteSingle(entity);
                if(ret!=null){
                    returnlist.Add(ret);
                }else if(UserConfigSetting.isallchannel){
                    SendPostMessage sendPost = new SendPostMessage();
                    foreach (int i in oldids)
                    {
                        if (i > 0)
                        {
                            sendPost.QQDSendMessage(i, "goods", "delete");
                        }
                    }

                    foreach (int i in newids)
                    {
                        if (i > 0)
                        {
                            sendPost.QQDSendMessage(i, "goods", "update");
                        }
                    }
                }
            }
            return returnlist;
        }
        /// <summary>
        /// 启用禁用商品采购
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回行数</returns>
        public int StopOrStartBuy(StartOrStopBuyInput dto)
        {
            // The session's EID is passed as the operator alongside the ids and the stop flag.
            try
            {
                return PtypeDomainService.StopOrStopBuy(dto.StartedOrStopedBuyId, dto.IsStop, SessionManager.EID);
            }
            catch (Exception ex)
            {
                // On failure the ids and message are logged, then a new Exception is thrown whose
                // prefix depends on IsStop: 1 reads as a stop-purchase failure, anything else as
                // an enable-purchase failure.
                Logger.Error(dto.StartedOrStopedBuyId + ex.Message);
                throw new Exception(dto.IsStop == 1 ? "商品信息停止采购失败：" + ex.Message : "商品信息启用采购失败：" + ex.Message);
            }
        }
        /// <summary>
        /// 停用启用
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回结果</returns>
        [IgnoreValidation]
        public StartOrStopOutput StopOrStart(StartOrStopInput dto)
        {
            // Validation is done by hand because of IgnoreValidation.
            if (!dto.IsValid)
            {
                return StartOrStopOutput.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage, "");
            }

            List<StartOrStopEntity> entites = new List<StartOrStopEntity>();
            try
            {
                DataTable dt = null;
                // The base ids to notify are fetched before the status change, using the same ids
                // and IsStart value, and only in all-channel mode.
                if (UserConfigSetting.isallchannel){
                    dt = PtypeDomainService.GetStopOrStartBaseIds(dto.StartedOrStopedTypeIds, dto.IsStart);
                }
                // The whole StartedOrStopedTypeIds value goes into a single entity's Typeid,
                // unlike DeletePtype, which builds one entity per id.
                entites.Add(new StartOrStopEntity()
                {
                    Typeid = dto.StartedOrStopedTypeIds,
                    IsStart = dto.IsStart
                });
                int result = PtypeDomainService.StopOrStop(entites);
                // On success (result 0), each row's "Id" column is converted to int and every
                // positive id gets an "update" message, for both stop and start.
                if(UserConfigSetting.isallchannel && result == 0){
                    SendPostMessage sendPost = new SendPostMessage();
                    foreach (DataRow item in dt.Rows)
                    {
                        int i = Convert.ToInt32(item["Id"]);
                        if (i > 0)
                        {
                            sendPost.QQDSendMessage(i, "goods", "update");
                        }
                    }
                }
                // IsStart 0 selects the stop text; any other value selects the enable text. The
                // domain result is returned as the code.
                return StartOrStopOutput.Result(result, dto.IsStart == 0 ? "商品停用成功！" : "启用商品成功！" , "");
            }
            catch (Exception ex)
            {
                // Exceptions are rethrown with a stop or enable prefix chosen by the same IsStart
                // test.
                throw new Exception(dto.IsStart == 0 ? "商品信息停用失败：" + ex.Message : "商品信息启用失败" + ex.Message);
            }
        }

        /// <summary>
        /// 批量启用批号
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回结果</returns>
        public BatchHandleOutput BatchStartGoodsNumber(BatchHandleInput dto)
        {
            try
            {
                // Each type id becomes a bare TB_Bas_Ptype with only Typeid set, and the domain
                // result is wrapped in BatchHandleOutput. Any failure is rethrown with a
                // batch-number prefix.
                List<TB_Bas_Ptype> entites = new List<TB_Bas_Ptype>();
                dto.TypeIds.ForEach(m =>
                {
                    entites.Add(new TB_Bas_Ptype() { Typeid = m });
                });
                return BatchHandleOutput.Result(PtypeDomainService.BatchStartGoodsNumber(entites));
            }
            catch (Exception ex)
            {
                throw new Exception("批量启用批号失败：" + ex.Message);
            }
        }
        /// <summary>
        /// 批量启用条码
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回结果</returns>
        public BatchHandleOutput BatchStartEntryCode(BatchHandleInput dto)
        {
            try
            {
                // Same shape as BatchStartGoodsNumber, but the domain call enables entry codes and
                // failures carry an entry-code prefix.
                List<TB_Bas_Ptype> entites = new List<TB_Bas_Ptype>();
                dto.TypeIds.ForEach(m =>
                {
                    entites.Add(new TB_Bas_Ptype() { Typeid = m });
                });
                return BatchHandleOutput.Result(PtypeDomainService.BatchStartEntryCode(entites));
            }
            catch (Exception ex)
            {
                throw new Exception("批量启用条码失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 批量启用强制序列号
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回结果</returns>
        public BatchHandleOutput BatchStartForceSerial(BatchHandleInput dto)
        {
            try
            {
                // Same shape again, for the forced-serial flag, with its own failure prefix.
                List<TB_Bas_Ptype> entites = new List<TB_Bas_Ptype>();
                dto.TypeIds.ForEach(m =>
                {
                    entites.Add(new TB_Bas_Ptype() { Typeid = m });
                });
                return BatchHandleOutput.Result(PtypeDomainService.BatchStartForceSerial(entites));
            }
            catch (Exception ex)
            {
                throw new Exception("批量启用强制序列号失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 获取商品自定义列
        /// </summary>
        /// <param name="id">自定义列id</param>
        /// <returns>返回商品自定义列</returns>
        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                var entity = PtypeDomainService.GetCustomValueDto(id);
                // A missing custom value returns null instead of being passed to the mapper.
                if (entity==null)
                {
                    return null;
                }

                return mapper.Map<CustomValueDto>(entity);
            }
            catch (Exception ex)
            {
                throw new Exception("获取自定义列失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto">业务实体数据传输对象</param>     
        /// <returns>返回json</returns>
        [IgnoreValidation]
        public int SaveOrder(List<PTypeOrderInput> dto)
        {
            // Select is deferred, so each PTypeOrderEntity is mapped only when SaveOrder
            // enumerates the sequence, and mapped again on any further enumeration. Exceptions are
            // not caught here.
            var entites = dto.Select(t =>
            {
                return mapper.Map<PTypeOrderEntity>(t);
            });//映射到实体

            return PtypeDomainService.SaveOrder(entites);
        }

        /// <summary>
        /// 批量修改商品
        /// </summary>
        /// <param name="dto">修改数据</param>
        /// <returns>校验结果</returns>
        public ResultInfo BatchModify(BatchModifyDto dto)
        {
            try
            {
                // The dto is mapped first and the unit checks run afterwards. Errors build up in
                // info, so both unit rules are reported together before anything is saved.
                ResultInfo info = new ResultInfo();
                var entity = mapper.Map<BatchModifyEntity>(dto);
                if (dto.Units != null)
                {
                    // A fixed-rate unit (RateType 0) with rate 0 is rejected, naming the 1-based
                    // row of the first such unit. For example, Units [{0,5},{0,0}] gives FindIndex
                    // 1, reported as row 2.
                    if (dto.Units.Any(s => s.RateType == 0 && s.UnitRate == 0))
                    {
                        info.Error(string.Format("多单位第{0}行换算率必须大于0!", dto.Units.FindIndex(s => s.RateType == 0 && s.UnitRate == 0) + 1));
                    }
                }
                if (dto.Units != null)
                {
                    // At most one floating-rate unit (RateType 1) is allowed; two or more add an
                    // error.
                    if (dto.Units.Count(s => s.RateType == 1) > 1)
                    {
                        info.Error("浮动单位存在两条或两条以上");
                    }
                }
                // The domain BatchModify runs only when no error was recorded. The info returned
                // afterwards carries no error.
                if (info.IsError())
                {
                    return info;
                }
                PtypeDomainService.BatchModify(entity);
                return info;
            }
            catch (Exception ex)
            {
                throw new Exception("批量修改失败：" + ex.Message);
            }
        }
        /// <summary>
        /// 获取完善的商品信息
        /// </summary>
        /// <param name="dto">商品数据</param>
        /// <returns>返回商品信息</returns>
        public object GetPtypeInfo(SavePtypeInput dto)
        {
            IHashObject entry = null;
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", dto.Id);
                param.Add("@EID", SessionManager.EID);
                // The row is limited to the given PID and to type ids returned by F_TreeP for the
                // session EID, so a product outside that set looks the same as a deleted one. The
                // LEFT JOIN leaves ProducingArea and Comment null when no assist row exists.
                entry = scope.SelectFirstRow(@"SELECT
                                                 a.PID as ID,
                                                 a.typeId,
                                                 a.ParId,
                                                 a.Bid,
                                                 a.PyCode,
                                                 a.UserCode,
		                                         a.FullName,
                                                 a.Standard,
		                                         a.Type,
                                                 assit.ProducingArea,
                                                 a.IfUseEntryCode,
                                                 a.IfUseGoodsNum,
                                                 a.IsService,
                                                 a.CostingMethod,
                                                 assit.Comment,
                                                 a.BaseUnitId,
                                                 a.SaleUnitId,
                                                 a.BuyUnitId,
                                                 a.StockUnitId,
                                                 a.Name,
                                                 a.PCID,
                                                 a.IfSerial,
                                                 a.WithPic
                                        From Bas_Ptype a
                                        LEFT JOIN dbo.Bas_PType_Assist assit ON assit.pid=a.PID
                                        WHERE A.PID=@PID AND A.TypeID IN (SELECT TypeID FROM dbo.F_TreeP(@EID))"
                                        , param);
            }
            // No row, whether deleted or out of scope, is reported as an exception rather than a
            // null result.
            if(entry==null){
                throw new Exception("商品已被删除或不在管辖范围内!");
            }
            // Each helper opens its own scope and writes into entry: "entrycodes" only when codes
            // exist, and "units" always.
            GetEntryCodes(entry,dto.Id);
            GetPTypeUnits(entry,dto.Id);
            return entry;
        }
        /// <summary>
        /// 获取商品图片
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回图片地址</returns>
        public List<BaseImageOutput> GetPtypeImage(PtypeImageInput dto)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {   
                // Ids are joined with commas and split again in SQL by f_split, so [3,7] becomes
                // "3,7".
                string pids = string.Join(",", dto.ids);                    
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PIDs", pids);
                param.Add("@EID", SessionManager.EID);
                param.Add("@rootURL",dto.Url);
                param.Add("@AccountID", SessionManager.AccountId());
                // A product with withpic null or 0 gets an empty url. With a default picture
                // stored under StorageType 0, the url is built from @rootURL, the account id, the
                // PID and the picture _id; otherwise the stored FilePath is used. Only the picture
                // marked IsDefault=1 is joined.
                return scope.Query<BaseImageOutput>(@"SELECT
                                                 p.PID as ID,                                                 
                                                 CASE WHEN ISNULL(p.withpic,0)=0 THEN '' ELSE   
                                                      CASE BP.StorageType WHEN 0 THEN  @rootURL+'/FxBasic/Base/Common/BaseImage.gspx?accountid='+CAST(@AccountID as  NVARCHAR)+'&style=ptype&pid='+convert(nvarchar,bpp.pid)+'&_id='+convert(nvarchar,bpp._id) ELSE  BP.FilePath END END AS url 
                                        From Bas_Ptype p
                                        LEFT JOIN  Bas_PType_Picture BPP ON BPP.PID=p.PID AND BPP.IsDefault=1
		                                LEFT JOIN Bas_Picture BP ON BPP.PicID=BP.PicID
                                        WHERE p.PID in ( select a from f_split(@PIDs,',')) " , param).ToList();
            }
        }
        /// <summary>
        /// 获取辅助计量单位
        /// </summary>
        /// <param name="entry">业务实体</param>
        /// <param name="Id">商品id</param>
        protected void GetAssistUnit(IHashObject entry, int Id)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", Id);
                // Up to three auxiliary units are read for the product, highest rate first, each
                // joined to its unit-assist row for IsUse.
                IHashObjectList list = scope.Select(
                                            @"
                                            SELECT TOP 3  a.pid ,  a.uid ,
                                                    a.unitrate ,
                                                    ( SELECT    FullName
                                                      FROM      dbo.Bas_PType_Unit
                                                      WHERE     UId = a.uid
                                                    ) AS fullname,
                                                    ( SELECT    UserCode
                                                      FROM      Bas_PType_Unit
                                                      WHERE     UId = a.uid
                                                    ) AS usercode ,
                                                    pa.IsUse
                                            FROM    Bas_PType_AuxiliaryUnits a
                                            INNER JOIN Bas_PType_Unit_Assist pa ON a.pid = pa.pid AND a.uid = pa.uid
                                            WHERE   a.pid = @PID ORDER BY  a.unitrate  DESC",
                                            param
                                            );
                if (list != null)
                {
                    // The unit ids and names are written as parallel comma-joined strings in the
                    // same order. For example, uids 4 and 2 give "4,2".
                    entry["saleauxiliaryunitid"] = string.Join(",", list.Select(item => item.GetValue<int>("Uid")));
                    entry["saleauxiliaryunitfullname"] = string.Join(",", list.Select(item => item.GetValue<string>("fullname")));
                }
                else//获取默认值
                {
                    // When the first query returns null, the unit with Uid 1 is used as a default
                    // row with rate 1, RateType 0 and isbaseunit 1. The two comma-joined keys are
                    // not set in that case.
                    list = scope.Select(@"SELECT  UserCode ,
                                                    FullName,
                                                    0 AS RateType,
                                                    1 AS unitrate,
                                                    1 AS isbaseunit,
                                                    Uid
                                                    FROM    Bas_PType_Unit
                                                    WHERE   Uid = 1");
                }
                // "assistunits" receives whichever list was chosen, the query result or the
                // default.
                entry["assistunits"] = list;
            }
        }

        /// <summary>
        /// 获取完善的商品信息中的计量单位
        /// </summary>
        /// <param name="entry">数据项</param>
        /// <param name="Id">PID</param>
        protected void GetPTypeUnits(IHashObject entry, int Id)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", Id);
                // Rows come out base unit first, but __rowIndex is numbered by Uid order. For
                // example, base Uid 5 and other Uid 2 return Uid 5 with index 2, then Uid 2 with
                // index 1. Prices are formatted by F_DecimalDisplay with 'price', and UnitRate
                // comes from the unit-assist row.
                var units = scope.Select(@"SELECT  ROW_NUMBER() OVER (ORDER BY pp.Uid) AS __rowIndex,
                                            PP.Uid as OldUnitid,
                                            u.UserCode,
                                            u.FullName,
                                            pp.UId,
                                            pp.RateType,
                                            pua.UnitRate,
                                            NULL AS UnitRateSecond,
                                            pp.IsBaseUnitID,
                                            pp.EntryCode,
                                            dbo.F_DecimalDisplay(pp.ReferCostPrice,'price') AS ReferCostPrice,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice1,'price') AS PreBuyPrice1,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice2,'price') AS PreBuyPrice2,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice3,'price') AS PreBuyPrice3,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice4,'price') AS PreBuyPrice4,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice5,'price') AS PreBuyPrice5,
                                            dbo.F_DecimalDisplay(pp.TopBuyPrice,'price') AS TopBuyPrice,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice1,'price') AS PreSalePrice1,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice2,'price') AS PreSalePrice2,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice3,'price') AS PreSalePrice3,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice4,'price') AS PreSalePrice4,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice5,'price') AS PreSalePrice5,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice6,'price') AS PreSalePrice6,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice7,'price') AS PreSalePrice7,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice8,'price') AS PreSalePrice8,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice9,'price') AS PreSalePrice9,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice10,'price') AS PreSalePrice10,
                                            dbo.F_DecimalDisplay(pp.RetailPrice,'price') AS RetailPrice,
                                            dbo.F_DecimalDisplay(pp.TopSalePrice,'price') AS TopSalePrice,
                                            dbo.F_DecimalDisplay(pp.LowSalePrice,'price') AS LowSalePrice,
                                            pua.IsUse
                                            FROM Bas_PType_Unit as u
                                            INNER JOIN Bas_PType_Price pp on  pp.Uid = u.Uid
                                            INNER JOIN dbo.Bas_PType_Unit_Assist pua ON pua.PID = pp.PID AND pua.UId = pp.UID
                                            WHERE pp.PID = @PID ORDER BY pp.IsBaseUnitID desc", param);
                entry["units"] = units;
            }
        }

        /// <summary>
        /// 获取完善的商品信息中的条码
        /// </summary>
        /// <param name="entry">数据项</param>
        /// <param name="Id">PID</param>
        protected void GetEntryCodes(IHashObject entry, int Id)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", Id);
                // Codes are ordered so the default entry code for each unit comes first.
                var codes = scope.Select(@" SELECT uid,EntryCode,IsDefaultEntryCode FROM  Bas_PType_EntryCode AS t WHERE T.PID=@PID ORDER BY t.IsDefaultEntryCode DESC", param);
                // The "entrycodes" key is set only when at least one code row exists; with zero
                // rows it stays absent from entry.
                if (codes?.Count != 0)
                {
                    SqlDbParameters param1 = new SqlDbParameters();
                    HashObject returnData = new HashObject();
                    // Codes are grouped by unit id, and each group becomes one MultCodeDto stored
                    // in returnData under that uid as a string key.
                    foreach (var codelist in codes.GroupBy(item => item.GetValue<int>("uid")).ToList())
                    {
                        MultCodeDto codedto = new MultCodeDto();
                        codedto.Codes = codelist.Select(n => n.GetValue<string>("entrycode")).ToList();
                        param1.Add("@PID", Id);
                        param1.Add("@uid", codelist.FirstOrDefault().GetValue<string>("uid"));
                        //查询默认编码
                        var defaultCodes = scope.SelectFirstRow(@" SELECT uid,EntryCode,IsDefaultEntryCode FROM  Bas_PType_EntryCode AS t WHERE T.PID=@PID AND t.IsDefaultEntryCode = 1 AND  t.UId = @uid ", param1);
                        codedto.DefaultCode = defaultCodes?.GetValue<string>("entrycode", "") ?? "";
                        codedto.UId = codelist.FirstOrDefault().GetValue<int>("uid");
                        returnData[codelist.FirstOrDefault().GetValue<string>("uid")] = codedto;
                    }
                    entry["entrycodes"] = returnData;
                }
            }
        }

        /// <summary>
        /// 检查传入的计量单位id是否在商品中使用,未使用返回"0"，否则返回错误信息
        /// </summary>
        /// <param name="pid">商品id</param>
        /// <param name="uid">计量单位id</param>
        /// <returns>检查结果</returns>
        public string Check(int pid, int uid)
        {
            try
            {
                using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", pid);
                    param.Add("@UID", uid);
                    // The procedure's return value is not inspected. The method returns "0"
                    // whenever the call completes and the exception text when it throws, so a unit
                    // in use shows up only as an error raised by the call.
                    var result = scope.ExecuteReturnValueProcedure("GP_UnitIsUsed", param);
                }
                return "0";
            }
            catch (Exception ex)
            {
                return ex.Message;

            }
        }
        /// <summary>
        /// 对外开放的商品接口
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <param name="intRowCount">总行数</param>
        /// <returns>返回商品列表</returns>
        public List<ApiPtypeModel> GetPtypeList(SavePtypeInput dto, out int intRowCount)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@ParId", "00000");
                param.Add("@OperateID", SessionManager.EID);
                param.Add("@Deleted", 1);
                param.Add("@rootURL", WebUtils.AppRootPath);
                param.Add("@AccountID", SessionManager.AccountId());
                param.Add("@BrandTypeidS",string.Empty);
                param.Add("@BtypeIDs", string.Empty);
                param.Add("@ifUseDoubleUnit", UserConfigSetting.DoubleUnit);
                // A null dto sends page number, page size and DataVersion as 0.
                param.Add("@intPageNo", dto == null ? 0 : dto.intPageNo);
                param.Add("@intPageSize", dto == null ? 0 : dto.intPageSize);                
                param.Add("@DataVersion", dto == null ? 0 : dto.DataVersion);
                param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                // ToList reads the whole result before @intRowCount is read from the output
                // parameter, so the procedure has finished by the time the total row count is
                // read.
                var list = scope.Query<ApiPtypeModel>("Web_SearchPtypeBase", param, commandType: CommandType.StoredProcedure).ToList();
                intRowCount = param.Get<int>("@intRowCount");
                return list;
            }
        }
        /// <summary>
        /// 对外开放的计量单位接口
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回计量单位列表</returns>
        public List<ApiPtypeUnitOutput> GetPtypeUnitList(PtypeUnitInput dto)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns every row of Bas_Ptype_Unit, ordered by UserCode.
                var list = scope.Query<ApiPtypeUnitOutput>(@"SELECT UId,UserCode,FullName,Comment FROM Bas_Ptype_Unit order by UserCode").ToList();
                return list;
            }
        }


        /// <summary>
        /// 对外开放的存货类型接口
        /// </summary>
        /// <param name="dto">对象数据</param>            
        /// <returns>返回存货类型列表</returns>
        public List<ApiPtypeStockOutput> GetPtypeStockList(PtypeStockInput dto)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Account names come from left joins, so they are null when an account id has no
                // match. Type 0 is labelled goods (finished products), type 1 raw materials
                // (semi-finished), and any other value service (labour).
                var list = scope.Query<ApiPtypeStockOutput>(@"select pst.*,ac1.FullName as gainitemname,ac2.FullName as costitemname,ac3.FullName as accountitemname,case  pst.type when  0 then '商品(产成品)' when 1 then '原材料(半成品)' else '服务(劳务)' end as typename 
                                from bas_ptypestocktype pst 
                                left join Ac_Bas_Account ac1 on pst.gainitemid = ac1.id 
                                left join Ac_Bas_Account ac2 on pst.costitemid = ac2.Id 
                                left join Ac_Bas_Account ac3 on pst.accountitemid = ac3.Id order by usercode").ToList();
                return list;
            }
        }
        /// <summary>
        /// 批量删除/停用，获取商品信息
        /// </summary>
        /// <param name="entites">商品实体</param>
        /// <param name="IsDelete">为true时获取上级商品id</param>
        [IgnoreValidation]
        public List<int> GetPtypeId(List<DeleteEntity> entites, bool IsDelete = false)
        {
            using (var scope = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Type ids are comma-joined for f_split. Without IsDelete the query returns the
                // PIDs of those types. With IsDelete it returns the PID of each type's parent row,
                // found where the parent's typeid equals a.parid.
                List<string> typeids = entites.Select(s=>s.Typeid).ToList();
                string ids = string.Join(",", typeids);
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@typeids", ids);
                string strsql = "SELECT PID FROM Bas_PType where typeid  in ( select a from f_split(@typeids,','))";
                // In parent mode, a type whose parid matches no row adds nothing. Siblings sharing
                // a parent each add that parent's PID, so it appears once per sibling and is
                // notified once per occurrence.
                if(IsDelete){
                    strsql = @"select  b.PID from  Bas_PType a inner join Bas_PType b on a.parid = b.typeid
                            where a.typeid in ( select a from f_split(@typeids,','))";
                }
                return scope.Query<int>(strsql, param).ToList();
            }
        }

        #endregion
    }
}

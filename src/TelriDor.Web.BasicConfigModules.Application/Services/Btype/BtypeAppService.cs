/*
 * Saves, deletes, stops, starts and lists btype records, mostly by delegating to
 * IBtypeDomainService. A few methods query the database directly through a context resolved from
 * IocInstance. When UserConfigSetting.isallchannel is on, the write methods first collect the BIDs
 * they affect, through GetBtypeId or GetStopOrStartBaseIds. After a successful write they send
 * "add", "update" or "delete" messages for those ids through SendPostMessage.QQDSendMessage. The
 * lookups run before the write, so they read the rows as they were. The delete paths return code
 * -1 outputs on failure, while the other methods let exceptions propagate or rewrap them.
 */
using System;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Services.Btype;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Mapping;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System.Data;
using System.Collections.Generic;
using JalviTec.ORM;
using Galbenia;
using System.Data.SqlTypes;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Btype
{
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class BtypeAppService : IBtypeAppService, ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; set; }

        protected ICreateMapper mapper { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;
        public BtypeAppService(IBtypeDomainService domainService, IDbContextFactory dbFactory, ICreateMapper mapper)
        {
            this.mapper = mapper;
            btypeDomainService = domainService;
            DbContextFacotry = dbFactory;
        }

        /// <summary>
        /// Set only in the constructor. Every domain operation in this class goes through it.
        /// </summary>
        protected IBtypeDomainService btypeDomainService { get; }


        public DeleteBtypeOut Delete(BtypeDeleteInput dto)
        {
            try
            {
                // Wraps the single TypeId in a list so it can be passed to GetBtypeId, which takes
                // a list.
                var requestentity = new List<DeleteEntity>();
                requestentity.Add(new DeleteEntity()
                {
                    Typeid = dto.TypeId,
                    IsDeleteson = dto.IsDeleteCategory
                });

                List<int> pids = null;
                List<int> sids = null;
                // pids receives the BIDs of the rows with this typeid, and sids receives their
                // parents' BIDs. Both stay null when isallchannel is off.
                if (UserConfigSetting.isallchannel)
                {
                    pids = GetBtypeId(requestentity);//推送删除的，父级节点
                    sids = GetBtypeId(requestentity, true);//推送更新的，子级节点
                }
                var result = btypeDomainService.Delete(dto.TypeId);
                // isallchannel is tested first, so the null lists are never read when the setting
                // is off. Only the first id in each list gets a message.
                if ( UserConfigSetting.isallchannel && result && pids.Count > 0)
                {
                    var model = new SendPostMessage();
                    if (pids.Count > 0)
                    {
                        //发送删除广播-自己的
                        model.QQDSendMessage(pids[0], "btype", "delete", 0, 0, 0);
                    }
                    if (sids.Count > 0)
                    {
                        //更新父级，父级的子级符数量
                        model.QQDSendMessage(sids[0], "btype", "update", 0, 0, 0);
                    }
                }
                // A true result maps to code 0 and the success message, and false maps to -1 and
                // the failure message.
                return DeleteBtypeOut.Result(result ? 0 : -1, result ? "信息删除成功！" : "信息删除失败！", 0,"");
            }
            catch (Exception ex)
            {
                return DeleteBtypeOut.Result(-1, ex.Message, 0,"");
            }
        }

        public SaveBtypeOutput Save(SaveBtypeInput dto)
        {
            Logger.Debug(string.Format("BtypeAppService Begin-----{0}", DateTime.Now));

            if (!dto.IsValid)
            {
                return SaveBtypeOutput.Failed(dto.Errors);
            }

            // Stops early when the parent is stopped, before any mapping or database work happens.
            if(this.btypeDomainService.CheckIdIsStop(dto.ParId))
            {
                return SaveBtypeOutput.Failed_ParIdStop();
            }

            var entity = MultMapConvertUtils<SaveBtypeInput, BtypeEntity>.MultMapEntity(dto);

            var cData = this.ConvertCustomField(dto.CustomData);

            // A null result from ConvertCustomField is replaced by an empty entity, so
            // Bas_BType_UserDefine is always set before Update or Insert.
            if (cData == null)
                cData = new TB_Bas_BType_UserDefine_Entity();

            entity.Bas_BType_UserDefine = cData;

            var result = new BtypeResult();

            // A positive BID means the record already exists and is updated. Otherwise it is
            // inserted and gets its id from result.Id.
            if (dto.BID > 0)
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@BID", entity.Btype.BID);
                    var sonCountResult = dbContext.SelectFirstRow("SELECT * FROM dbo.Bas_BType WHERE BID=@BID", dbParameters);

                    // The stored soncount overwrites whatever the mapped entity held, so the
                    // update keeps the child count already on record.
                    if (sonCountResult != null && sonCountResult.ContainsKey("soncount"))
                        entity.Btype.Soncount = sonCountResult.GetValue<int>("soncount");

                    if (sonCountResult!=null&& sonCountResult.ContainsKey("isoutsourcing"))
                    {
                        var isoutsourcing = sonCountResult.GetValue<int>("isoutsourcing");
                        // The CheckSubcontractUser check runs only when the stored row has
                        // isoutsourcing 1 and the incoming entity turns it off. Any exception it
                        // throws is not caught here and leaves Save before the update.
                        if (isoutsourcing == 1&&!entity.Btype.IsOutsourcing)
                        {
                            btypeDomainService.CheckSubcontractUser(dto.BID);
                        }
                    }

                }
                result = btypeDomainService.Update(entity, dto.Type);
            }
            else
            {
                result = btypeDomainService.Insert(entity, dto.Type);
            }
            
            //增加的广播
            if ( UserConfigSetting.isallchannel && result.Code == "SUCCESS")
            {
                var model = new SendPostMessage();
                if(dto.BID>0)
                {
                    model.QQDSendMessage(dto.BID, "btype", "update", 0, 0, 0);
                }
                else
                {
                    model.QQDSendMessage(result.Id, "btype", "add", 0, 0, 0);

                    //判断如果非根节点
                    var requestentity = new List<DeleteEntity>();
                    requestentity.Add(new DeleteEntity()
                    {
                        Typeid = dto.ParId
                    });
                    // Looks up the BID of the row whose typeid equals the new record's ParId. If
                    // no row matches, the list is empty and no parent update is sent.
                    var ids = GetBtypeId(requestentity);
                    if (ids.Count > 0)
                    {
                        model.QQDSendMessage(ids[0], "btype", "update", 0, 0, 0);
                    }
                }
            }

            return SaveBtypeOutput.ToResult(result);
        }

        private TB_Bas_BType_UserDefine_Entity ConvertCustomField(CustomValueDto cData)
        {
            // Builds a separate AutoMapper configuration for this one map on each call,
            // independent of the injected mapper.
            IMapper mapper = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<CustomValueDto, TB_Bas_BType_UserDefine_Entity>();
            }).CreateMapper();
            return mapper.Map<CustomValueDto, TB_Bas_BType_UserDefine_Entity>(cData);
        }

        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                var result = this.btypeDomainService.GetCustomValueDto(id);
                return this.mapper.Map<CustomValueDto>(result);
            }
            catch (Exception ex)
            {
                throw new Exception("获取自定义列失败：" + ex.Message);
            }
        }

        public void BatchModify(TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.BatchModifyDto dto)
        {
            try
            {
                // The DTO type comes from the Ptype namespace, and the injected mapper turns it
                // into a BatchModifyEntity.
                var entity = mapper.Map<BatchModifyEntity>(dto);
                this.btypeDomainService.BatchModify(entity);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with a prefix, and only the original message is kept.
                throw new Exception("批量修改失败：" + ex.Message);
            }
        }

        public DeleteBtypeOut DeleteBtype(DeleteBtypeInput dto)
        {
            if (!dto.IsValid)
            {
                // The null-conditional operator gives a null message when IsValid is false but
                // Errors is empty.
                return DeleteBtypeOut.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage, 0, "");
            }

           
            var res = new List<DeleteEntity>();
            try
            {
                foreach (var typeid in dto.DeletedTypeIds)
                {
                    res.Add(new DeleteEntity()
                    {
                        Typeid = typeid,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }

                #region 删除前操作
                //是否启用广播
                
                List<int> pids=null;
                List<int> sids=null;
                if (UserConfigSetting.isallchannel)
                {
                    pids = GetBtypeId(res);//推送删除的，父级节点
                    sids = GetBtypeId(res, true);//推送更新的，子级节点
                }
                #endregion
                //删除数量
                var result = this.btypeDomainService.BatchDelete(res);

                #region 推送消息
                if ( UserConfigSetting.isallchannel && result == 0)
                {
                    //发送删除信息
                    var req = new SendPostMessage();
                    // Unlike Delete, which sends only the first id, this sends a message for every
                    // positive id in both lists.
                    foreach (var item in pids)
                    {
                        if (item > 0)
                        {
                            //发送删除广播-自己的，有n级的话发送n次，本节点有问题，可以直接传父节点
                            req.QQDSendMessage(item, "btype", "delete", 0, 0, 0);
                        }
                    }

                    foreach (var item in sids)
                    {
                        if (item > 0)
                        {
                            //发送更新广播，子集的父节点数量子集，有n级的话发送n次，本节点有问题，可以直接传父节点
                            req.QQDSendMessage(item, "btype", "update", 0, 0, 0);
                        }
                    }
                   
                   
                }
                #endregion


                return DeleteBtypeOut.Result(result > 0 ? -1 : 0, result > 0 ? "往来删除失败！" : "往来删除成功！", result, "");
            }
            catch (Exception ex)
            {
                return DeleteBtypeOut.Result(-1, ex.Message, 0, "");
            }
        }

        /// <summary>
        /// 检查是否存在重复的往来代码、往来简称
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SaveBtypeOutput ExistsUsercodeOrFullname(SaveBtypeInput dto)
        {
            try
            {
                // This requires the injected service to be the concrete BtypeDomainService. Only
                // BtypeResultException is caught below.
                var domainService = this.btypeDomainService as BtypeDomainService;

                // New records (BID 0 or less) are checked against all existing codes and names.
                // Edits use the AsModify variants, which also receive the record's BID.
                if (dto.BID <= 0)
                {
                    //检查往来代码
                    domainService.CheckUserCodeIsRepeat(string.Empty, dto.Usercode);

                    //检查简称
                    domainService.CheckFullNameIsRepeat(string.Empty, dto.Fullname);
                }
                else
                {
                    //修改检查往来代码
                    domainService.CheckUserCodeIsRepeatAsModify(dto.BID, dto.Usercode);

                    //修改检查简称
                    domainService.CheckFullNameIsRepeatAsModify(dto.BID, dto.Fullname);
                }
            }
            catch (BtypeResultException ex)
            {
                // The Check methods report duplicates by throwing. The exception is turned into
                // the output returned to the caller.
                return SaveBtypeOutput.ToResult(ex);
            }

            // With no exception, an empty output means both the code and the name passed.
            return new SaveBtypeOutput();
        }

        public bool Stop(BtypeStopInput dto)
        {

            // Starts as an empty table, so the message loop below does nothing when isallchannel
            // is off.
            var pids = new DataTable();
            //查询子级
            if (UserConfigSetting.isallchannel)
            {
                // The second argument is 0 here and 1 in Start. The ids are fetched before Stop
                // changes the rows.
                pids = btypeDomainService.GetStopOrStartBaseIds(dto.TypeId, 0);
            }
                
            var res= btypeDomainService.Stop(dto.TypeId);

            if (UserConfigSetting.isallchannel && res)
            {
                //发送提交消息
                var PostModel = new SendPostMessage();
                foreach (var item in pids.Rows)
                {
                    // Each returned row must have an "id" column convertible to int. Ids of 0 or
                    // less are skipped.
                    var id = Convert.ToInt32(((DataRow)item)["id"]);
                    if (id > 0)
                    {
                        //通知其他渠道小助手
                        PostModel.QQDSendMessage(id, "btype", "update", 0, 0, 0);
                    }
                }
            }
            return res;
        }

        public bool Start(BtypeStartInput dto)
        {
            var pids = new DataTable();
            //查询子级
            if (UserConfigSetting.isallchannel)
            {
                // Same flow as Stop, but the lookup passes 1 and each row's "Id" column is read.
                pids = btypeDomainService.GetStopOrStartBaseIds(dto.TypeId,1);
            }

            var res=btypeDomainService.Start(dto.TypeId);

            if (UserConfigSetting.isallchannel && res)
            {
                //发送提交消息
                var PostModel = new SendPostMessage();

                foreach (var item in pids.Rows)
                {
                    var id = Convert.ToInt32(((DataRow)item)["Id"]);
                    if (id > 0)
                    {
                        //通知其他渠道小助手
                        PostModel.QQDSendMessage(id, "btype", "update", 0, 0, 0);
                    }
                }
            }

            return res;
        }

        public object GetBtypeInfo(SaveBtypeInput dto)
        {
            return btypeDomainService.GetBtypeInfo(dto.BID);
        }
        /// <summary>
        /// Joins the typeids into one comma-separated parameter, which the SQL splits again with
        /// f_split. For example, typeids A and B become "A,B". By default the query returns the
        /// BIDs of rows with those typeids. With IsDelete true it returns the BIDs of their parents
        /// instead, joined through parid.
        /// </summary>
        public List<int> GetBtypeId(List<DeleteEntity> entites,bool IsDelete=false)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var arrTypeids = entites.Select(s => s.Typeid).ToList();
                var Typeids = string.Join(",", arrTypeids);
                
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@typeids", Typeids);
                var sql = @"SELECT BID FROM Bas_Btype where typeid  in ( select a from f_split(@typeids,','))";
                if (IsDelete)
                {
                    sql = @"select  b.BID from  Bas_Btype a inner join Bas_Btype b on a.parid = b.typeid
                            where a.typeid in ( select a from f_split(@typeids,','))";
                }
                return dbContext.Query<int>(sql, parameters).ToList();

            }
        }

        public List<ApiBtypeModel> GetApiBtypeList(SaveBtypeInput dto)
        {
            // Calls the Web_SearchBTypeline stored procedure with fixed filter values. EID and
            // AccountID come from the session and rootURL from WebUtils.AppRootPath.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@EID", SessionManager.EID);
                parameters.Add("@ParID", "00001");
                parameters.Add("@UserCode", string.Empty);
                parameters.Add("@FullName", string.Empty);
                parameters.Add("@parentname", string.Empty);
                parameters.Add("@Tel1", string.Empty);
                parameters.Add("@Tel2", string.Empty);
                parameters.Add("@Tel3", string.Empty);
                parameters.Add("@Ifdeleted", 1);
                parameters.Add("@Mode", 2);
                parameters.Add("@PageNo", 1);
                parameters.Add("@PageCount", 999999999);
                parameters.Add("@PageSize", 999999999);
                parameters.Add("@IsBsearchFlag", 2);
                parameters.Add("@StartDate", null);
                parameters.Add("@EndDate", null);
                parameters.Add("@PageNumber", 0);
                parameters.Add("@PageRows", 0);
                parameters.Add("@PageNumberCount", 0);
                parameters.Add("@AccountID", SessionManager.AccountId());
                parameters.Add("@showpath", 0);
                parameters.Add("@companyids", null);
                parameters.Add("@addr", null);
                parameters.Add("@rootURL", WebUtils.AppRootPath);
                parameters.Add("@linkname", null);
                parameters.Add("@linkcall", null);
                parameters.Add("@linkaddr", null);
                parameters.Add("@linktel", null);
                parameters.Add("@linkmobil", null);
                parameters.Add("@etypeids", null);
                parameters.Add("@arids", null);

                return dbContext.Query<ApiBtypeModel>("Web_SearchBTypeline", parameters, commandType: CommandType.StoredProcedure).ToList();
            }
           
        }

        public List<ApiBtypeModel> GetApiBtypeList(SaveBtypeInput dto, out int rowCount)
        {
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Reads every record with SonNum 0, sorted by Usercode, into memory before any
                // paging.
                var list =dbContext.Queryable<TelriDor.Repository.Entitys.Bas.BtypeEntity>().Where(s => s.SonNum == 0)
                        .Select(pp => new ApiBtypeModel()
                        {
                            BID = pp.BID,
                            Typeid = pp.TypeId,
                            ParId = pp.ParId,
                            Usercode = pp.UserCode,
                            Fullname = pp.FullName
                        }).OrderBy(s => s.Usercode).ToList();
                // rowCount is the total before paging, so callers get the full count along with a
                // single page.
                rowCount = list.Count();
                if (dto.intPageSize > 0)
                {
                    // Paging happens in memory. For example, page 3 with size 20 skips 40 and
                    // takes 20. A page number of 1 or less starts at the first row, because Skip
                    // treats negative counts as zero.
                    list = list.Skip((dto.intPageNo - 1) * dto.intPageSize).Take(dto.intPageSize).ToList();
                }
                return list;
            }
        }
                
    }
}

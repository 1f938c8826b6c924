/*
 * Saves, deletes, enables and disables employee records and reads them back. Writes go to the
 * injected domain service, and reads run SQL on short-lived database contexts of their own. When
 * UserConfigSetting.isallchannel is on, each successful write also pushes messages through
 * SendPostMessage. GetEtypeId looks up the affected EIDs, in some cases before the write so the
 * rows can still be found, and an update is also sent for the parent employee. Validation errors
 * come back as -1 result codes from save and delete but are thrown from StopOrStart.
 */
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Logging;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Etype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using TelriDor.Web.BasicConfigModules.Domain.Services.Etype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.PushMessageSDK;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Etype
{
    /// <summary>
    /// Calls made through the container are wrapped by ParameterValidationInterceptor, and most
    /// methods here also check dto.IsValid themselves.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ETypeAppService : IETypeAppService, ITransientDependency
    {
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 职员领域服务
        /// </summary>
        public IETypeDomainService EtypeDomainService { get; }

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// The domain service performs all writes; mapper turns input DTOs into entities and
        /// entities back into DTOs.
        /// </summary>
        public ETypeAppService(IETypeDomainService ptypeDomainService, ICreateMapper mapper)
        {
            EtypeDomainService = ptypeDomainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存职员信息
        /// </summary>
        public SaveEtypeOutput SaveEtype(SaveEtypeInput dto)
        {
            // Invalid input returns -1 with only the first validation message, and nothing is
            // written.
            if (!dto.IsValid)
            {
                return SaveEtypeOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage);
            }
            try
            {
                // Runs before mapping so the entity gets the sentinel dates and default numbers
                // instead of unset values.
                EtypeAppHelper.FormatData(dto);

                //映射实体
                var ent = mapper.Map<TB_Bas_Employee_Entity>(dto);
                int result = 0;
                // A positive Id means an existing employee to update; zero or a negative Id means
                // a new one to add.
                if (dto.Id > 0)
                {
                    result = EtypeDomainService.UpdateEtype(ent);
                }
                else
                {
                    result = EtypeDomainService.AddEtype(ent);
                }

                string message = "";
                // The message depends on both Id and OperateType. A combination that matches none
                // of the three branches, such as a positive Id with add, returns an empty message
                // along with the write result.
                if (dto.Id <= 0 && dto.OperateType == (int)EditOperateType.add)
                {
                    message = "职员添加成功！";
                }
                else if (dto.Id > 0 && dto.OperateType == (int)EditOperateType.edit)
                {
                    message = "职员修改成功！";
                }
                else if (dto.Id <= 0 && dto.OperateType == (int)EditOperateType.addchildnode)
                {
                    message = "职员新增下级添加成功！";
                }

                // Messages are sent only after the write has returned without throwing. An
                // exception while sending lands in the catch and makes the whole call return -1
                // even though the write already happened.
                if (UserConfigSetting.isallchannel)
                {
                    SendPostMessage sendmessage = new SendPostMessage();
                    if (dto.Id > 0)
                    {
                        sendmessage.QQDSendMessage(dto.Id, "employee", "update");
                    }
                    else if (ent.Id > 0)
                    {
                        sendmessage.QQDSendMessage(ent.Id, "employee", "add");
                        // The new employee's Parid is passed as a typeid, so the lookup returns
                        // the EID of the parent row; only the first match receives an update
                        // message.
                        List<DeleteEntity> Entitys = new List<DeleteEntity>();
                        Entitys.Add(new DeleteEntity() { Typeid = dto.Parid });
                        var EIDs = GetEtypeId(Entitys);//获取上级的eid
                        if (EIDs.Count > 0)
                        {
                            sendmessage.QQDSendMessage(EIDs[0], "employee", "update");
                        }
                    }
                }
                return SaveEtypeOutput.Result(result, message);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the domain service, returns -1 with the
                // exception text as the message.
                return SaveEtypeOutput.Result(-1, ex.Message);
            }
        }


        [IgnoreValidation]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Passes the list straight to the domain service with no IsValid check; the method is
            // marked IgnoreValidation.
            return EtypeDomainService.DeleteAll(list);
        }

        /// <summary>
        /// 删除职员信息
        /// </summary>
        public DeleteEtypeOutput DeleteEtype(DeleteEtypeInput dto)
        {
            if (!dto.IsValid)
            {
                return DeleteEtypeOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, 0);
            }

            // Builds one DeleteEntity for each requested typeid, all sharing the same
            // IsDeleteCategory flag.
            List<DeleteEntity> entites = new List<DeleteEntity>();
            try
            {
                foreach (string typeid in dto.DeletedTypeIds)
                {
                    entites.Add(new DeleteEntity()
                    {
                        Typeid = typeid,
                        IsDeleteson = dto.IsDeleteCategory,
                    });
                }

                List<int> EIds = null, UpEIds = null;
                // Both lookups run before Delete so they see the rows as they were before
                // deletion. The first gets the EIDs of the rows being deleted, the second the EIDs
                // of their parents.
                if (UserConfigSetting.isallchannel)
                {
                    EIds = GetEtypeId(entites);//操作id
                    UpEIds = GetEtypeId(entites, true);//上级id                
                }
                // A result of 0 counts as success; any positive value counts as failure and is
                // passed back as the third output field.
                int result = EtypeDomainService.Delete(entites);
                //发送消息
                if (UserConfigSetting.isallchannel && result == 0)
                {
                    // EIds and UpEIds are non-null here because this branch needs isallchannel,
                    // the same flag that filled them above.
                    SendPostMessage sendmessage = new SendPostMessage();
                    foreach (int eid in EIds)
                    {
                        if (eid > 0)
                        {
                            sendmessage.QQDSendMessage(eid, "employee", "delete");
                        }
                    }
                    foreach (int eid in UpEIds)
                    {
                        if (eid > 0)
                        {
                            sendmessage.QQDSendMessage(eid, "employee", "update");
                        }
                    }
                }
                // Example: a result of 0 gives code 0 and the success message; a result of 3 gives
                // code -1, the failure message and 3 as the count.
                return DeleteEtypeOutput.Result(result > 0 ? -1 : 0, result > 0 ? "职员删除失败！" : "职员删除成功！", result);
            }
            catch (Exception ex)
            {
                return DeleteEtypeOutput.Result(-1, ex.Message, 0);
            }
        }

        /// <summary>
        /// 启用、停用，暂开
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int StopOrStart(StartOrStopInput dto)
        {
            // Unlike save and delete, invalid input throws here, before the try block, so its
            // message gets no prefix.
            if (!dto.IsValid)
            {
                throw new MessageException(dto.Errors.FirstOrDefault().ErrorMessage);
            }

            List<StartOrStopEntity> entites = new List<StartOrStopEntity>();
            try
            {
                DataTable EidT = null;
                if (UserConfigSetting.isallchannel)
                {
                    // The EIDs to notify are read before the status change, using the same type
                    // ids and IsStart flag.
                    EidT = EtypeDomainService.GetStopOrStartBaseIds(dto.StartedOrStopedTypeIds, dto.IsStart);
                }
                // A single entity carries the whole StartedOrStopedTypeIds value rather than one
                // entity per id.
                entites.Add(new StartOrStopEntity()
                {
                    Typeid = dto.StartedOrStopedTypeIds,
                    IsStart = dto.IsStart,
                });
                var result = EtypeDomainService.StopOrStop(entites);
                // Update messages are sent only when the status change returns 0, one for each
                // positive Id in the rows read earlier.
                if (UserConfigSetting.isallchannel && result == 0)
                {
                    SendPostMessage sendmessage = new SendPostMessage();
                    foreach (DataRow dr in EidT.Rows)
                    {
                        var eid = Convert.ToInt32(dr["Id"]);
                        if (eid > 0)
                        {
                            sendmessage.QQDSendMessage(eid, "employee", "update");
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // IsStart 0 picks the stop-failure prefix and any other value the start-failure
                // prefix; the inner exception text is appended.
                throw new Exception((dto.IsStart == 0 ? "职员信息停用失败：" : "职员信息启用失败") + ex.Message);
            }

        }


        /// <summary>
        /// 获取自定义值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                // Loads the entity through the domain service and maps it to CustomValueDto;
                // failures are rethrown with a prefix.
                var ent = EtypeDomainService.GetCustomValueDto(id);
                return mapper.Map<CustomValueDto>(ent);
            }
            catch (Exception ex)
            {
                throw new Exception("获取自定义列失败" + ex.Message);
            }
        }


        public object GetEtypeInfo(SaveEtypeInput dto)
        {
            // Each query method creates and disposes its own context, so no connection outlives
            // the call.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramters = new SqlDbParameters();
                paramters.Add("@eid", dto.Id);
                paramters.Add("@manageEid", SessionManager.EID);
                // Joins the employee row to its assist row and keeps it only if its typeid is
                // among those F_BaseGetManETypeAll returns for the session employee. The
                // 2050-01-01 dates and the MaxPre value of -1 written by EtypeAppHelper.FormatData
                // are turned back into null here.
                var result = ctx.SelectFirstRow(@"select e.eid,e.typeId,e.Parid,e.level,e.soncount,e.sonnum,e.FullName,e.[Name],e.UserCode,dfullname=(select top 1 fullname from bas_department d where d.did=e.did),EA.Tel,EA.Address,EA.Comment,EA.Sex,EA.Nation,EA.Knowledge,EA.Blood,EA.Health,EA.IDcard,
                       sfullname=(select fullname from bas_stype s where s.sid=e.sid),e.sid,
						case when EA.Birthday='2050-01-01' then null else EA.Birthday end as Birthday,EA.Marriage,EA.Job,EA.Job2,
						case when EA.JobTime='2050-01-01' then null else EA.JobTime end as JobTime,EA.Tel2,EA.Mob,EA.Mail,EA.political,EA.nat_place,EA.college,EA.for_language,EA.reg_place,EA.com_level,EA.weight,EA.stature,EA.fam_status,EA.informer,EA.speciality,EA.for_lan_level,EA.PostCode,
						e.DID,e.PyCode,case when EA.MaxPre =-1 then null else EA.maxpre end as maxpre,EA.qq,EA.msn,EA.blog,EA.mblog ,EA.BuyerMinvalue as buyerminvalue,EA.SaleMinvalue as saleminvalue,EA.BonusRate as tichengrate from bas_Employee e inner join Bas_Employee_Assist EA on e.eid=EA.eid where e.eid= @eid
                        and e.typeid in (select typeid from  F_BaseGetManETypeAll(@manageEid))", paramters);
                // A missing row is an error only for a positive Id; with an Id of zero or less,
                // the method returns null.
                if (dto.Id > 0 && result == null)
                {
                    throw new Exception("职员已被删除或不在管辖范围内！");
                }

                return result;
            }
        }

        /// <summary>
        /// 获取职员列表
        /// </summary>
        public List<ApiEtypeModel> GetEtypeList(SaveEtypeInput dto)
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramters = new SqlDbParameters();
                // Every parameter is fixed or comes from the session and app settings, so the dto
                // argument has no effect on the query.
                paramters.Add("@ParId", "00001");
                paramters.Add("@EID", SessionManager.EID);
                paramters.Add("@ifDeleted", 1);
                paramters.Add("@IsAll", 0);
                paramters.Add("@rootURL", WebUtils.AppRootPath);
                paramters.Add("@AccountID", SessionManager.AccountId()); //默认账套ID

                var result = ctx.Query<ApiEtypeModel>("Web_BaseInfo_QueryEtype", paramters, null, true, null, CommandType.StoredProcedure).ToList();

                return result;
            }
        }

        public List<ApiEtypeModel> GetApiEtypeList(SaveEtypeInput dto, out int rowCount)
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Reads only rows whose SonNum is 0, keeps five fields, sorts by UserCode and
                // loads all of them into memory before paging.
                var result = ctx.Queryable<EmployeeEntity>().Where(s => s.SonNum == 0).Select(pp => new ApiEtypeModel()
                {
                    EID = pp.EID,
                    Typeid = pp.TypeId,
                    Parid = pp.ParId,
                    UserCode = pp.UserCode,
                    FullName = pp.FullName
                }).OrderBy(s => s.UserCode).ToList();

                // rowCount is the total before paging, so callers can work out the number of
                // pages.
                rowCount = result.Count;
                // Example: intPageNo 3 with intPageSize 20 skips 40 rows and takes 20. A page size
                // of 0 or less returns every row.
                if (dto.intPageSize > 0)
                {
                    //执行分页
                    result = result.Skip((dto.intPageNo - 1) * dto.intPageSize).Take(dto.intPageSize).ToList();
                }

                return result;
            }
        }

        /// <summary>
        /// 获取上级职员
        /// </summary>
        /// <param name="entites"></param>
        /// <param name="IsDelete"></param>
        /// <returns></returns>
        public List<int> GetEtypeId(List<DeleteEntity> entites, bool IsDelete = false)
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Example: type ids A and B become the single parameter "A,B", which f_split
                // splits again on the server.
                List<string> Typeids = entites.Select(s => s.Typeid).ToList();

                var strids = string.Join(",", Typeids);
                SqlDbParameters paramters = new SqlDbParameters();
                paramters.Add("@typeids", strids);


                string sql = "SELECT EID FROM bas_Employee where typeid  in ( select a from f_split(@typeids,','))";

                //更新类型为节点时，需要的是父类的EID
                if (IsDelete)
                {
                    // With IsDelete, the self-join links each given row to its parent through
                    // parid and returns the parent's EID. Two children of the same parent yield
                    // that EID twice, so callers send its update message twice.
                    sql = @"select  b.EID from  bas_Employee a inner join bas_Employee b on a.parid = b.typeid
                            where a.typeid in ( select a from f_split(@typeids,','))";
                }
                // The list can be empty, for example when no typeid matches or when a row has no
                // parent.
                return ctx.Query<int>(sql, paramters).ToList();
            }
        }
    }
}

/*
 * Handles saving, deleting, starting and stopping departments, plus department lookups. Writes go
 * to the department domain service, while some reads use SQL directly through short-lived
 * DbContext instances resolved from IocInstance. When UserConfigSetting.isallchannel is set,
 * writes are followed by SendPostMessage pushes of type dept. Saves push the saved id, and on add
 * also the parent. Deletes and start/stop push only after the domain returns 0, using ids
 * collected before the write ran. GetDtypeId turns typeids into the DIDs these pushes need.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;
using TelriDor.Web.BasicConfigModules.Domain.Services.Department;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Transactions;
using JalviTec.ORM;
using TelriDor.Repository.Entitys.Bas;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Department
{
    /// <summary>
    /// 部门管理应用层
    /// </summary>
	[Interceptor(typeof(ParameterValidationInterceptor))]
	public class DepartmentAppService : IDepartmentAppService, ITransientDependency
    {
        /// <summary>
        ///  部门管理领域服务
        /// </summary>
        public IDepartmentDomainService DepartmentDomainService { get; }

        /// <summary>
        ///  Automapper 接口
        /// </summary>
		public ICreateMapper mapper { get; set; }

        /// <summary>
        ///  记录日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        ///  部门管理应用层构造方法 
        /// </summary>
        /// <param name="ptypeDomainService"></param>
		public DepartmentAppService(IDepartmentDomainService ptypeDomainService)
		{
			this.DepartmentDomainService = ptypeDomainService;
			this.mapper = mapper;
		}

        /// <summary>
        /// 保存部门业务
        /// </summary>
        /// <param name="dto">接口传入的数据</param>
        /// <returns></returns>
		public SaveDepartmentOutput SaveDepartment(SaveDepartmentInput dto)
		{
			// Invalid input returns code -1 with only the first validation message, before any
			// mapping or database work.
			if (!dto.IsValid)
            {
				return SaveDepartmentOutput.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage);
			}
			try
			{
				//将接口数据转为部门实体
				TB_Bas_Department_Entity entity = mapper.Map<TB_Bas_Department_Entity>(dto);
				// A positive Id updates the existing department and zero or a negative Id adds a
				// new one. Either way, the domain's return value becomes the output code.
				int result = 0;
                //修改
				if (dto.Id > 0)
                {
					result = DepartmentDomainService.UpdateDepartment(entity);
				}
                else //新增
                {
					result = DepartmentDomainService.AddDepartment(entity);
				}
				//推送数据到其他渠道
				if (UserConfigSetting.isallchannel)
				{
					SendPostMessage qQDSendMessage = new SendPostMessage();
					// An update pushes the id sent by the caller. An add pushes entity.Id as read
					// after AddDepartment returns, and only if it is positive by then.
					if (dto.Id > 0)
					{
						qQDSendMessage.QQDSendMessage(dto.Id, "dept", "update");
					}
					else
					{
						//部门ID大于0
						if (entity.Id > 0)
                        {
							//推送新增的部门
							qQDSendMessage.QQDSendMessage(entity.Id, "dept", "add");
							//部门父ID
							List<DeleteEntity> deleteEntity = new List<DeleteEntity>();
							// The parent's typeid is wrapped in a DeleteEntity only so GetDtypeId
							// can look it up. The first DID found is pushed as an update, and a
							// parent that matches no row gets no push.
							deleteEntity.Add(new DeleteEntity()
							{
								Typeid = dto.Parid
							});
							List<int> did = GetDtypeId(deleteEntity);
							if (did.Count > 0)
							{
								qQDSendMessage.QQDSendMessage(did[0], "dept", "update");
							}
						}
					}
				}
				// The success message depends only on dto.Id, with zero or below meaning add, and
				// not on the domain result.
				return SaveDepartmentOutput.Result(result, dto.Id <= 0 ? "部门新增成功！" : "部门修改成功！");
			}
			catch (Exception ex)
			{
				// Any exception, including one raised by a push, is returned as code -1 with its
				// message.
				return SaveDepartmentOutput.Result(-1, ex.Message);
			}
		}

        /// <summary>
        /// 删除部门业务
        /// </summary>
        /// <param name="dto">接口传入的数据</param>
        /// <returns></returns>
		public DeleteDepartmentOutput DeleteDepartment(DeleteDepartmentInput dto)
		{
			if (!dto.IsValid)
            {
				return DeleteDepartmentOutput.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage, 0);
			}
			List<DeleteEntity> deletes = new List<DeleteEntity>();
			try
			{
				// Each deleted typeid gets its own DeleteEntity, and every entity takes the
				// request's IsDeleteCategory flag as IsDeleteson.
				foreach (string deletedTypeId in dto.DeletedTypeIds)
				{
					deletes.Add(new DeleteEntity()
					{
						Typeid = deletedTypeId,
						IsDeleteson = dto.IsDeleteCategory
					});
				}
				// dids and pdids stay null when all-channel push is off. The push loop below runs
				// under the same flag, so they are read only when filled.
				List<int> dids = null;
				// Both lookups run before Delete, so they see the departments and parent links as
				// they were before the delete.
				List<int> pdids = null;
				//是否开启全渠道推送
				if (UserConfigSetting.isallchannel)
				{
					//获取部门Id
					dids = GetDtypeId(deletes);
					//父部门Id
					pdids = GetDtypeId(deletes, true);
				}
				//删除数据
				int result = DepartmentDomainService.Delete(deletes);
				
				// Pushes go out only when Delete returns 0, the value this method reports as
				// success.
				if (UserConfigSetting.isallchannel && result == 0)
				{
					//推送数据
					SendPostMessage qQDSendMessage = new SendPostMessage();
					foreach (int item in dids)
					{
						if (item > 0)
						{
							qQDSendMessage.QQDSendMessage(item, "dept", "delete");
						}
					}
					// The join in GetDtypeId returns a parent once for each deleted child. A
					// parent shared by several deleted departments therefore gets one update push
					// per child.
					foreach (int pitem in pdids)
					{
						if (pitem > 0)
						{
							qQDSendMessage.QQDSendMessage(pitem, "dept", "update");
						}
					}
				}
				// A positive result gives code -1 and the failure message, and zero or below gives
				// code 0 and the success message. The raw result is the third value.
				return DeleteDepartmentOutput.Result(result > 0 ? -1 : 0, result > 0 ? "部门删除失败！" : "部门删除成功！", result);
			}
			catch (Exception ex)
			{
				return DeleteDepartmentOutput.Result(-1, ex.Message, 0);
			}
		}

        /// <summary>
        /// 启用或停用部门
        /// </summary>
        /// <param name="dto">接口传入的数据</param>
        /// <returns></returns>
		public int StopOrStart(StartOrStopInput dto)
		{
			// Unlike the other writes, invalid input here throws a MessageException. It is raised
			// before the try block, so it does not get the start/stop prefix added below.
			if (!dto.IsValid)
            {
				throw new MessageException(dto.Errors.FirstOrDefault()?.ErrorMessage);
			}
			List<StartOrStopEntity> startOrStops = new List<StartOrStopEntity>();
			try
			{
				// All typeids from the request go into one StartOrStopEntity as a single value,
				// together with the IsStart flag.
				startOrStops.Add(new StartOrStopEntity()
				{
					Typeid = dto.StartedOrStopedTypeIds,
					IsStart = dto.IsStart
				});
				// DTYPE is filled and read only under the all-channel flag. GetStopOrStartBaseIds
				// runs before StopOrStop, so the affected ids are fetched before their state
				// changes.
				DataTable DTYPE = null;
				//是否开启全渠道推送
				if (UserConfigSetting.isallchannel)
                {
					//获取部门数据
					DTYPE = DepartmentDomainService.GetStopOrStartBaseIds(dto.StartedOrStopedTypeIds, dto.IsStart);
				}
				//启用或停用
				int result = DepartmentDomainService.StopOrStop(startOrStops);
				//是否开启全渠道推送
				if (UserConfigSetting.isallchannel && result == 0)
				{
					//全渠道推送
					SendPostMessage qQDSendMessage = new SendPostMessage();
					foreach (DataRow row in DTYPE.Rows)
					{
						// Each row's Id column is converted to int, and only positive ids get an
						// update push.
						int dids = Convert.ToInt32(row["Id"]);
						if (dids > 0)
						{
							qQDSendMessage.QQDSendMessage(dids, "dept", "update");
						}
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				// IsStart 0 selects the stop-failure prefix and any other value the start-failure
				// prefix, and the original message is appended.
				throw new Exception((dto.IsStart == 0 ? "部门信息停用失败：" : "部门信息启用失败") + ex.Message);
			}
		}

        /// <summary>
        /// 获取自定义列
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		public CustomValueDto GetCustomValueDto(int id)
		{
			// Fetches the department's custom column values from the domain service and maps them
			// to the DTO. Any failure is thrown again with a prefixed message.
			try
			{
				CustomValueEntity customValueDto = DepartmentDomainService.GetCustomValueDto(id);
				return mapper.Map<CustomValueDto>(customValueDto);
			}
			catch (Exception ex)
			{
				throw new Exception("获取自定义列失败" + ex.Message);
			}
		}

        /// <summary>
        /// 获取部门信息
        /// </summary>
        /// <param name="dto">接口传入的数据</param>
        /// <returns></returns>
		public object GetDtypeInfo(SaveDepartmentInput dto)
		{
			// Opens its own DbContext from the resolved IDbContextFactory and disposes it when the
			// using block ends. It reads by the @did parameter instead of going through the domain
			// service.
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				SqlDbParameters sqlParam = new SqlDbParameters();
				//部门ID
				sqlParam.Add("@did", dto.Id);
				//查询部门信息
				IHashObject dtype = dbContext.SelectFirstRow(@"SELECT DID,typeid,parid,[Level],sonnum,soncount,usercode,FullName,Name,
                                              Comment,deleted,Tel,LinkMan,Fax,PyCode,WdSyncFlag,DataVersion FROM Bas_Department where did = @did", sqlParam);
                // A positive Id with no matching row throws. An Id of zero or below with no row
                // returns null.
                if (dto.Id > 0 && dtype == null)
                {
					throw new Exception("部门已被删除或不在管辖范围内！");
				}
				return dtype;
			}
		}

		public List<ApiDepartmentModel> GetDtypeList(SaveDepartmentInput dto)
		{
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				SqlDbParameters sqlParam = new SqlDbParameters();
				sqlParam.Add("@parid", "00000");
				sqlParam.Add("@eid", SessionManager.EID);
				sqlParam.Add("@showDisable", 1);
				sqlParam.Add("@IsAll", 0);
				return dbContext.Query<ApiDepartmentModel>("Web_BaseInfo_QueryDepartment", sqlParam, null, true, null, CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		/// Returns departments with SonNum 0, projected and ordered by Usercode, and sets rowCount
		/// to the total before paging.
		/// </summary>
		public List<ApiDepartmentModel> GetApiDtypeList(SaveDepartmentInput dto, out int rowCount)
		{
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				List<ApiDepartmentModel> all = dbContext.Queryable<DtypeEntity>().Where((DtypeEntity s) => s.SonNum == 0).Select((DtypeEntity pp) => new ApiDepartmentModel
				{
					DID = pp.DID,
					Typeid = pp.TypeId,
					Parid = pp.ParId,
					Usercode = pp.UserCode,
					FullName = pp.FullName
				}).OrderBy((ApiDepartmentModel s) => s.Usercode)
					.ToList();
				rowCount = all.Count;
				// A page size of zero or below returns every row. Otherwise page intPageNo is cut
				// out: page 3 with size 20 skips 40 rows and returns rows 41 to 60. Page 0 and
				// page 1 both give the first page, because Skip treats a negative count as zero.
				if (dto.intPageSize > 0)
                {
					all = (from s in all.Skip((dto.intPageNo - 1) * dto.intPageSize).Take(dto.intPageSize)
						select s).ToList();
				}
				return all;
			}
		}

		/// <summary>
		/// Passes the list straight to the domain DeleteAll. This method carries IgnoreValidation
		/// and sends no push from here.
		/// </summary>
		[IgnoreValidation]
		public List<HashObject> DeleteAll(HashObjectList list)
		{
			return DepartmentDomainService.DeleteAll(list);
		}

		public List<int> GetDtypeId(List<DeleteEntity> entites, bool IsDelete = false)
		{
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				List<string> typeids = (from s in entites
					select s.Typeid).ToList();
				string param = string.Join(",", typeids);
				SqlDbParameters dp = new SqlDbParameters();
				dp.Add("@typeids", param);
				string querySql = "SELECT DID FROM Bas_Department where typeid  in ( select a from f_split(@typeids,','))";
				if (IsDelete)
				{
					querySql = "select  b.DID from  Bas_Department a inner join Bas_Department b on a.parid = b.typeid\r\n                            where a.typeid in ( select a from f_split(@typeids,','))";
				}
				return dbContext.Query<int>(querySql, dp).ToList();
			}
		}
	}
}

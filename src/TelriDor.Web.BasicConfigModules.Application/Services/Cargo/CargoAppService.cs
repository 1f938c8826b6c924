/*
 * Cargo-location operations go through this class to the cargo domain service. SaveCargo maps the
 * input with an inline AutoMapper configuration and returns either the domain result or the caught
 * exception as a SaveCargoOutput. Start, Stop and Delete log a failure together with the id and
 * throw it on to the caller. DeleteCargo turns a list of ids into DeleteEntity items for a single
 * DeleteAll call. Delete can also send an all-channel push after a single-item delete.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Dto.Cargo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Cargo;
using TelriDor.Web.BasicConfigModules.Domain.Services.Cargo;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Cargo
{
    /// <summary>
    /// 货位应用层服务
    /// </summary>
    public class CargoAppService : ICargoAppService, ITransientDependency
    {
        /// <summary>
        /// 货位领域服务
        /// </summary>
        public ICargoDomainService CargoDomainService { get; }

        /// <summary>
        /// Automapper 接口
        /// </summary>
		public ICreateMapper mapper { get; set; }

        /// <summary>
        /// 记录日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 货位应用层构造方法
        /// </summary>
        /// <param name="cargoDomainService"></param>
        /// <param name="mapper"></param>
		public CargoAppService(ICargoDomainService cargoDomainService, ICreateMapper mapper)
		{
			this.CargoDomainService = cargoDomainService;
			this.mapper = mapper;
		}

        /// <summary>
        /// 保存货位信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
		public SaveCargoOutput SaveCargo(SaveCargoInput dto)
		{
			// Type 1 or 2 selects the "added" message and any other type selects the "modified"
			// one. The domain result is returned both as the code and, as text, in the third
			// field.
			try
			{
				//将数据转为货位实体
				CargoTypeEntity entity = mapper.Map<CargoTypeEntity>(dto, new MapperconfigExpression(delegate(AutoMapper.IMapperConfigurationExpression action)
				{
                    // The SaveCargoInput to CargoTypeEntity map is declared in the configuration
                    // passed with this call, so members are matched by AutoMapper's default name
                    // conventions.
                    action.CreateMap<SaveCargoInput, CargoTypeEntity>();
				}));
				// 调用领域服务中保存货位实体方法
				int result = CargoDomainService.SaveCargo(entity);
                //返回结果
				return SaveCargoOutput.Result(result, (dto.Type == 1 || dto.Type == 2) ? "信息添加成功！" : "信息修改成功！", result.ToString());
			}
			catch (Exception ex)
			{
				// Errors raised inside the try are logged at Info level under the caller's
				// UserCode. They are returned as code -1 with the exception message instead of
				// being thrown.
				Logger.Info(dto.UserCode, ex);
				return SaveCargoOutput.Result(-1, ex.Message, "-1");
			}
		}

        /// <summary>
        /// 启用货位信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		public int Start(int id)
		{
			try
			{
				//启用
				return CargoDomainService.Start(id);
			}
			catch (Exception ex)
			{
				// The id is logged with the exception before the exception goes on to the caller,
				// unlike SaveCargo, which turns failures into an output.
				Logger.Info(id.ToString(), ex);
				throw ex;
			}
		}

        /// <summary>
        /// 停用货位信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		public int Stop(int id)
		{
			try
			{
				//禁用
				return CargoDomainService.Stop(id);
			}
			catch (Exception ex)
			{
				Logger.Info(id.ToString(), ex);
				throw ex;
			}
		}

        /// <summary>
        /// 删除货位信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		public int Delete(int id)
		{
			try
			{
				//删除数据
				int result = CargoDomainService.Delete(id);
				//开启全渠道推送
				if (UserConfigSetting.isallchannel)
                {
					// The push goes out only when the domain Delete returned -1 for a positive id.
					// Any other result is returned without a push.
					if (result == -1 && id > 0)
					{
						// Sends one push for the deleted id with type string whspt and action
						// delete.
						new SendPostMessage().QQDSendMessage(id, "whspt", "delete");
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				Logger.Info(id.ToString(), ex);
				throw ex;
			}
		}

        /// <summary>
        /// 删除货位信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
		public DeleteCargoOutput DeleteCargo(DeleteCargoInput dto)
		{
			// Validation errors stop the call before anything is deleted, and only the first error
			// message is returned, with count 0.
			if (!dto.IsValid)
				return DeleteCargoOutput.Result(-1, dto.Errors.FirstOrDefault()?.ErrorMessage, 0);
			List<DeleteEntity> deletes = new List<DeleteEntity>();
			try
			{
				// Each id becomes its own DeleteEntity that carries only ID, so all ids reach the
				// domain in one DeleteAll call.
				foreach (int t in dto.Id)
				{
					deletes.Add(new DeleteEntity
					{
						ID = t
					});
				}

				int result = CargoDomainService.DeleteAll(deletes);
				// A positive DeleteAll result gives code -1 and the failure message, and zero or
				// below gives code 0 and the success message. The raw result is passed back as the
				// third value; for example, a result of 2 gives (-1, failure text, 2).
				return DeleteCargoOutput.Result(result > 0 ? -1 : 0, result > 0 ? "货位删除失败！" : "货位删除成功！", result);
			}
			catch (Exception ex)
			{
				// Exceptions here are returned as code -1 with count 0 and are not logged.
				return DeleteCargoOutput.Result(-1, ex.Message, 0);
			}
		}

        /// <summary>
        /// 导入货位信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
		public List<HashObject> DeleteAllCargo(HashObjectList data)
		{
			// Hands the list straight to the domain DeleteAllCargo and returns its HashObject list
			// unchanged, with no validation, logging or exception handling here.
			return CargoDomainService.DeleteAllCargo(data);
		}
	}
}

/*
 * Validates a branch save request in two steps run in order: first required fields, then, for an
 * existing record, a database check that it exists and is not stopped. Each step throws
 * BasicException at the first failed rule, which Validate turns into a single validation result;
 * other exceptions leave as a plain Exception with a prefix.
 */
using TelriDor.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stype.Validation
{
	internal class StypeValidator : BasicValidator
	{
		IStypeRepository _StypeRepository;

		public StypeValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
		{
		}

		/// <summary>
		/// Null comes back both for a non-matching target and when both steps pass.
		/// </summary>
		public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
		{
			var dto = target as SaveStypeInput;

			if (dto == null)
				return null;

			var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

			try
			{

				CheckRequiredOptions(dto);

				BaseInfoCheck(dto);

				return null;
			}
			catch (BasicException ex)
			{
				validationResults.AddError(ex.Message, "");
				return validationResults;
			}
			catch (Exception ex)
			{
				throw new Exception("分支机构数据校验过程：" + ex.Message);
			}
		}

		/// <summary>
		/// 基础选项校验
		/// </summary>
		/// <param name="dto"></param>
		protected void CheckRequiredOptions(SaveStypeInput dto)
		{

			using (IDbContext db = _dbConnectionFactory.Create())
			{

				_StypeRepository = new StypeRepository(db);

				//名称不为空
				if (dto.FullName.IsNullOrEmpty())
				{
					// Both FullName and UserCode must be non-empty; a missing FullName is reported
					// first and hides a missing UserCode.
					throw new BasicException($"名称不能为空!");
				}

				//编号不为空
				if (dto.UserCode.IsNullOrEmpty())
				{
					throw new BasicException($"编号不能为空!");
				}

			}
		}

		/// <summary>
		/// 基础信息合法性校验
		/// </summary>
		/// <param name="dto"></param>
		protected void BaseInfoCheck(SaveStypeInput dto)
		{
			//新增数据可不校验
			if (dto.Id <= 0)
				return;

			// Reached only for an Id above zero; an Id of 0 or below counts as a new record and
			// skips the lookup.
			using (IDbContext db = _dbConnectionFactory.Create())
			{

				_StypeRepository = new StypeRepository(db);

				//检查数据记录是否存在

				var StypeEntity = _StypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Stype_Entity>("Id", dto.Id));
				if (StypeEntity == null)
				{
					throw new BasicException($"该分支机构信息不存在,请检查后重试！");
				}

				//检查记录是否已经停用

				if (StypeEntity.Deleted == true)
				{
					// A stopped record cannot be saved, so editing a branch requires enabling it
					// first.
					throw new BasicException($"【{StypeEntity.FullName}】分支机构信息已停用,请检查后重试！");
				}



			}


		}
	}
}

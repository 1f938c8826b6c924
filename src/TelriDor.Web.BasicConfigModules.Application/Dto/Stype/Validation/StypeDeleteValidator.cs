/*
 * Checks a delete request for branches against the database: each listed type id must match a
 * record, and that record must already be stopped. The first failing id ends the check, so at most
 * one error comes back. Rule failures become a validation result, and any other exception is
 * rethrown with a prefixed message.
 */
using TelriDor.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stype.Validation
{
	internal class StypeDeleteValidator : BasicValidator
	{
		IStypeRepository _StypeRepository;

		public StypeDeleteValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
		}

		/// <summary>
		/// Returns null when the target is not a DeleteStypeInput and also when every id passes; a
		/// non-null list means the request is rejected.
		/// </summary>
		public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
		{
			var dto = target as DeleteStypeInput;

			if (dto == null)
				return null;

			var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

			try
			{
                //检查ids是否存在
                using (var db = _dbConnectionFactory.Create())
                {
                    _StypeRepository = new StypeRepository(db);

                    // A null DeletedTypeIds list throws here and takes the general catch below,
                    // while an empty list passes without any query.
                    foreach (string typeid in dto.DeletedTypeIds)
                    {
                        var entity = _StypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Stype_Entity>("Typeid", typeid));
                        if (entity == null)
                        {
                            throw new BasicException($"分支机构基本信息有误,请检查后重试！");
                        }

                        // Deleted marks a stopped record, so only stopped branches may be removed.
                        if(!entity.Deleted)
                        {
                            throw new BasicException($"分支机构[{entity.UserCode}]需要停用后才能删除！");
                        }
                    }
                }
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
	}
}

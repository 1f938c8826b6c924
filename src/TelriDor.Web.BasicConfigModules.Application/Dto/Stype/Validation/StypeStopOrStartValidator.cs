/*
 * Checks an enable or disable request for branches: each type id must match a record whose current
 * state differs from the one requested. One database context serves the whole loop, and the first
 * failing id stops the check with a single error. Rule failures become validation results, and
 * other exceptions are rethrown as a plain Exception with a prefix.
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
    public class StypeStopOrStartValidator : BasicValidator
    {
        IStypeRepository _StypeRepository;

        public StypeStopOrStartValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }

        /// <summary>
        /// Null means the request passes or is not this input type; a one-item list carries the
        /// first rule that failed.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var dto = target as StartOrStopInput;

            if (dto == null)
                return null;

            var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

            try
            {
                //检查ids是否存在
                using (var db = _dbConnectionFactory.Create())
                {
                    _StypeRepository = new StypeRepository(db);

                    // Example: ids "A" and "B" with IsStart 0, where B is already stopped, yield
                    // one error naming B's UserCode.
                    foreach (string typeid in dto.StartedOrStopedTypeIds)
                    {
                        var entity = _StypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Stype_Entity>("Typeid", typeid));
                        if (entity == null)
                        {
                            throw new BasicException($"分支机构基本信息有误,请检查后重试！");
                        }

                        // Deleted true is the stopped state. IsStart 1 asks to enable, so a record
                        // that is not stopped fails; IsStart 0 asks to disable, so a stopped one
                        // fails. Any other IsStart value skips both state checks and only requires
                        // the record to exist.
                        if (dto.IsStart == 1 && !entity.Deleted)
                        {
                            throw new BasicException($"分支机构[{entity.UserCode}]已经启用！");
                        }

                        if (dto.IsStart == 0 && entity.Deleted)
                        {
                            throw new BasicException($"分支机构[{entity.UserCode}]已经停用！");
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

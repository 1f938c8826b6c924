/*
 * Checks an employee deletion request by looking up every code in DeletedTypeIds by Typeid under
 * one database context. The first code with no match ends the loop and is returned as the only
 * error. Any other exception is rethrown with a message prefix. Null means success, or a target
 * that is not a DeleteEtypeInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Etype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype.Validation
{
    internal class EtypeDeleteValidator : BasicValidator
    {
        /// <summary>
        /// Replaced on each call by a repository over that call's context.
        /// </summary>
        private IEtypeRepository _etypeRepository;

        public EtypeDeleteValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as DeleteEtypeInput;

            if (dto == null)
            {
                return null;
            }

            var validationResults = new List<ValidationResult>();

            try
            {
                #region 数据校验
                using (var db = this._dbConnectionFactory.Create())
                {
                    this._etypeRepository = new EtypeRepository(db);
                    // Duplicate codes are looked up again. A null list throws here and reaches the
                    // general catch.
                    foreach (var etypeId in dto.DeletedTypeIds)
                    {
                        #region 基本校验
                        TB_Bas_Employee_Entity entity = this._etypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Employee_Entity>("Typeid", etypeId));
                        if (entity == null)
                        {
                            throw new BasicException("职员基本信息有误,请检查后重试！");
                        }

                        #endregion
                    }
                }
                #endregion
                // An empty list passes with no lookups.
                return null;
            }
            catch (BasicException basicEx)
            {
                validationResults.AddError(basicEx.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                // Only the message text is kept in the new exception.
                throw new System.Exception("职员数据校验过程：" + ex.Message);
            }
        }
    }
}

/*
 * Checks an employee start or stop request by splitting StartedOrStopedTypeIds on commas and
 * looking up each code by Typeid. Only existence is checked; IsStart and the stored Deleted flag
 * play no part. The first missing code is returned as the only error. Any other exception is
 * rethrown with a message prefix, and null means success.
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
    public class EtypeStopOrStartValidator : BasicValidator
    {
        private IEtypeRepository _etypeRepository;

        public EtypeStopOrStartValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as StartOrStopInput;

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
                    var etypeId = dto.StartedOrStopedTypeIds;
                    // RemoveEmptyEntries drops blanks, so "E1,,E2," gives E1 and E2, and an empty
                    // string gives no lookups and passes. A null string throws into the general
                    // catch.
                    foreach (var etypeid in etypeId.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        #region 基本校验
                        TB_Bas_Employee_Entity entity = this._etypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Employee_Entity>("Typeid", etypeid));
                        if (entity == null)
                        {
                            throw new BasicException("职员基本信息有误,请检查后重试！");
                        }

                        #endregion
                    }
                }
                #endregion
                // Callers get null, not an empty list, when every code matched.
                return null;
            }
            catch (BasicException basicEx)
            {
                validationResults.AddError(basicEx.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                // Only the message text is kept.
                throw new System.Exception("职员数据校验过程：" + ex.Message);
            }
        }
    }
}

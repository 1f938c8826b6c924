/*
 * Checks, before brands are deleted, that every id in DeletedTypeIds matches a stored brand by
 * Typeid. Each call opens its own database context, builds a PtypeBrandRepository on it and
 * queries one brand per id, stopping at the first one that is missing. A missing brand comes back
 * as a list holding one ValidationResult. Success, or a target of another type, returns null. Any
 * other error is rethrown as a plain Exception with a prefixed message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain;

using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypeBrand;

using TelriDor.Web.BasicConfigModules.Domain.IRepositories;

using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand.Validation
{
    class PtypeBrandDeleteValidator : BasicValidator
    {
        /// <summary>
        /// Replaced on every call with a repository bound to that call's context, so it is only
        /// valid inside the current call's using block.
        /// </summary>
        IPtypeBrandRepository _PtypeBrandRepository;    

        public PtypeBrandDeleteValidator(TelriDor.DbConnection.IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }

        public override List<ValidationResult> Validate(object target)
        {
           DeletePtypeBrandInPut dto = target as DeletePtypeBrandInPut;
            if (dto == null)
            {
                return null;
            }
            List<ValidationResult> validationResults = new List<ValidationResult>();
            
            try
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    _PtypeBrandRepository = new PtypeBrandRepository(db);
                    foreach (var item in dto.DeletedTypeIds)
                    {
                        // Looks up by Typeid, not by Id. The first id with no match ends the loop
                        // with a BasicException.
                        TB_Bas_Brand_Entity PtypeBrand = _PtypeBrandRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Brand_Entity>("Typeid", item));
                     
                        if (PtypeBrand == null)
                        {
                            throw new BasicException("品牌基本信息有误,请检查后重试！");
                        }                       
                    }

                }

                return null;
            }
            catch (BasicException ex)
            {
                validationResults.AddError(ex.Message);
                return validationResults;
            }
            catch (Exception ex)
            {
                throw new Exception("品牌数据校验过程：" + ex.Message);
            }

           

        }

    }
}

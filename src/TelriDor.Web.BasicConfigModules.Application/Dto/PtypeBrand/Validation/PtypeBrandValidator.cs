/*
 * Validates a brand save request in two steps. CheckRequiredOptions rejects an empty FullName or
 * UserCode. BaseInfoCheck then, for an Id above zero, makes sure the brand exists and is not
 * marked deleted. Each step opens its own database context and throws a BasicException on the
 * first problem it finds. Validate turns that exception into a list with a single
 * ValidationResult, returns null when everything passes or the target is not a
 * SavePtypeBrandInPut, and rethrows any other exception as a plain Exception with a prefixed
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Galbenia;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

using TelriDor.Web.BasicConfigModules.Domain;

using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypeBrand;

using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;


namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand.Validation
{
    class PtypeBrandValidator : BasicValidator
    {
        IPtypeBrandRepository _PtypeBrandRepository;    

        public PtypeBrandValidator(TelriDor.DbConnection.IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }

        public override List<ValidationResult> Validate(object target)
        {
           SavePtypeBrandInPut dto = target as SavePtypeBrandInPut;
            if (dto == null)
            {
                return null;
            }
            List<ValidationResult> validationResults = new List<ValidationResult>();
            
            try
            {
                // Required fields are checked first, so a request missing its name is reported
                // before any brand lookup.
                CheckRequiredOptions(dto);
                BaseInfoCheck(dto);               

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

        protected void CheckRequiredOptions(SavePtypeBrandInPut dto)
        {
            using (var db = _dbConnectionFactory.Create())
            {
                _PtypeBrandRepository = new PtypeBrandRepository(db);
                //1.1基本信息必须项检查 （1.FullName 不为空 2. UserCode  不为空）              
                if (dto.FullName.IsNullOrEmpty())
                {
                    throw new BasicException("名称不能为空!");
                }
                if (dto.UserCode.IsNullOrEmpty())
                {
                    throw new BasicException("编号不能为空!");
                }
            }
               

        }
        protected void BaseInfoCheck(SavePtypeBrandInPut dto)
        {
            // An Id of 0 or below skips the lookup, so such requests only have to pass the
            // required-field check.
            if (dto.Id <= 0)
            {
                return;
            }
            using (var db = _dbConnectionFactory.Create())
            {
                _PtypeBrandRepository = new PtypeBrandRepository(db);
                TB_Bas_Brand_Entity ptype = _PtypeBrandRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Brand_Entity>("Id", dto.Id));
               
                if (ptype == null)
                {
                    throw new BasicException("该品牌信息不存在,请检查后重试！");
                }
                // A brand whose Deleted is true is refused, and the message carries its FullName.
                if (ptype.Deleted == true)
                {
                    throw new BasicException("【" + ptype.FullName + "】品牌信息已停用,请检查后重试！");
                }
                
            }


        }
    }
}

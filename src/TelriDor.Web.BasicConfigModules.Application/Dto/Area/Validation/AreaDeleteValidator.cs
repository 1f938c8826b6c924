/*
 * Checks an area delete request against the database before deletion, and every requested type id
 * must match a TB_Bas_AreaType_Entity row. A null return means the request passes. A list return
 * holds the single error found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Area;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation
{
    internal class AreaDeleteValidator : BasicValidator
    {
        /// <summary>
        /// Rebuilt in each Validate call around that call's context and used only inside it.
        /// </summary>
        private IAreaRepository _AreaRepository;
        public AreaDeleteValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory) { }

        public override List<ValidationResult> Validate(object target)
        {
            // Any other object type is not checked here and passes.
            if (!(target is DeleteAreaInput input))
            {
                return null;
            }

            var results = new List<ValidationResult>();
            try
            {
                using (var dbContext = _dbConnectionFactory.Create())
                {                                        
                    _AreaRepository = new AreaRepository(dbContext);

                    // Stops at the first id with no matching Typeid row, because the thrown
                    // BasicException ends the loop and later ids are not looked up. A null
                    // DeletedTypeIds list fails here and leaves through the general catch.
                    foreach (var data in input.DeletedTypeIds)
                    {
                        var basicRequiremen = _AreaRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_AreaType_Entity>("Typeid", data));
                        if (basicRequiremen == null)
                        {
                            throw new BasicException("地区基本信息有误,请检查后重试！");
                        }
                    }
                }
                return null;
            }
            catch (BasicException ex)
            {
                results.AddError(ex.Message);
                return results;
            }
            catch (Exception ex)
            {
                // Only the message text of the original exception is kept, after the prefix.
                throw new Exception("地区数据校验过程：" + ex.Message);
            }
        }
    }
}

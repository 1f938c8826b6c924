/*
 * Checks a product delete request before it runs: every product id in a DeletePtypeInput must
 * match a TB_Bas_Ptype row by Typeid. A missing product becomes a single validation error. Any
 * other failure is rethrown as a plain Exception with a prefixed message. Each Validate call opens
 * its own database context and builds the repository on it, so the _ptypeRepository field is only
 * usable during that call.
 */
namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules.Domain;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
    using TelriDor.Web.BasicConfigModules.Domain.Repositories;
    using TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.BasicConfigModules.Domain.Services.Ptype;
    using JalviTec.ORM;
    using TelriDor.DbConnection;
    using TelriDor.Web.Core;
    using TelriDor.Web.FrameWorks.Runtime;
    using TelriDor.Web.Logger;

    /// <summary>
    /// 商品删除验证
    /// </summary>
    class PtypeDeleteValidator : BasicValidator
    {
        /// <summary>
        /// 商品仓储
        /// </summary>
        private IPtypeRepository _ptypeRepository;

        /// <summary>
        /// The base class keeps the factory as _dbConnectionFactory. The repository is not built
        /// here because each one is bound to a context that Validate opens and disposes.
        /// </summary>
        public PtypeDeleteValidator(IDbContextFactory dbConnectionFactory) :base(dbConnectionFactory)       
        {
            
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target">验证对象</param>
        /// <returns>返回验证结果</returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Returning null means no errors, so any target of another type passes this validator
            // untouched.
            DeletePtypeInput input = target as DeletePtypeInput;
            if (input == null)
            {
                return null;
            }
            var list = new List<ValidationResult>();
            try
            {
                using (IDbContext dbContext = _dbConnectionFactory.Create())
                {
                    _ptypeRepository = new PtypeRepository(dbContext);
                    // Ids are checked in list order and the first missing one stops the loop. A
                    // null DeletedTypeIds throws inside the try and surfaces through the general
                    // catch as the wrapped Exception.
                    foreach (string typeId in input.DeletedTypeIds)
                    {
                        //判断商品是否存在
                        TB_Bas_Ptype entity = _ptypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Ptype>("Typeid", typeId));
                        if (entity == null)
                        {
                            throw new BasicException("商品基本信息有误,请检查后重试！");
                        }
                    }

                }
                // Reached only when every id was found; null is the success result, not an empty
                // list.
                return null;
            }
            catch (BasicException bex)
            {
                // The list holds exactly one error, the message of the first BasicException
                // thrown.
                list.AddError(bex.Message);
                return list;
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is carried into the new Exception.
                throw new Exception(string.Format("商品数据校验过程：{0}", ex.Message));
            }

        }
    }
}

/*
 * Checks a product enable/disable request: every id in the comma-separated StartedOrStopedTypeIds
 * must match a TB_Bas_Ptype row by Typeid. A BasicException from any check becomes one validation
 * error. Other failures are rethrown wrapped with a prefixed message. The repository lives only
 * for the database context of one Validate call.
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
    /// 商品停用启用验证
    /// </summary>
    public class PtypeStopOrStartValidator : BasicValidator
    {
        /// <summary>
        /// 商品仓储
        /// </summary>
        private IPtypeRepository _ptypeRepository;

        /// <summary>
        /// Only forwards the factory; the repository is created per call inside Validate, on that
        /// call's context.
        /// </summary>
        public PtypeStopOrStartValidator(IDbContextFactory dbConnectionFactory) :base(dbConnectionFactory)
        {
            
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target">验证对象</param>
        /// <returns>返回验证结果</returns>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as StartOrStopInput;
            if (input == null)
            {
                // Targets that are not StartOrStopInput pass with no errors.
                return null;
            }
            var list = new List<ValidationResult>();
            try
            {
                using (IDbContext dbContext = _dbConnectionFactory.Create())
                {
                    _ptypeRepository = new PtypeRepository(dbContext);
                    // Each comma-separated element of this value is passed as a product id to the Typeid
                    // lookup.
                    var ids = input.StartedOrStopedTypeIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Empty pieces are dropped by the split, so "1,,2" checks ids 1 and 2, and an
                    // empty string checks nothing and returns null.
                    foreach (var id in ids)
                    {
                        //判断商品是否存在
                        TB_Bas_Ptype entity = _ptypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Ptype>("Typeid", id));
                        if (entity == null)
                        {
                            throw new BasicException("商品基本信息有误,请检查后重试！");
                        }
                        // IsStart is 1 for enable and 0 for disable; entity.Deleted is the stopped
                        // flag, so these branches compare the requested action with the current
                        // state, using UserCode in the message.
                        if(input.IsStart == 1 && !entity.Deleted && input.StartedOrStopedTypeIds == "") //启用商品不能在进行启用
                        {
                            throw new BasicException(string.Format("商品[{0}]已经启用！",entity.UserCode));
                        }
                        if (input.IsStart == 0 && entity.Deleted && input.StartedOrStopedTypeIds == "") //停用商品不能在进行停用
                        {
                            throw new BasicException(string.Format("商品[{0}]已经停用！", entity.UserCode));
                        }

                    }

                }
                // Null signals success to the caller.
                return null;
            }
            catch (BasicException bex)
            {
                list.AddError(bex.Message);
                return list;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("商品数据校验过程：{0}", ex.Message));
            }
        }
    }    
}

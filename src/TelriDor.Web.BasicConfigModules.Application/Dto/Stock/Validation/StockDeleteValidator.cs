/*
 * Checks a DeleteStockInput by looking up each listed warehouse type id through a StockRepository
 * built on a fresh database context. The first id with no matching Typeid row stops the loop with
 * a BasicException, which the catch turns into a single validation error.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock.Validation;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stock;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stock.Validation
{
    internal class StockDeleteValidator : BasicValidator
    {
        /// <summary>
        /// Reassigned on every Validate call to a repository over that call's context, and used
        /// only inside the using block.
        /// </summary>
        private IStockRepository _StockRepository;

        public StockDeleteValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            // 类型检查

            if (!(target is DeleteStockInput i))
            {
                return null;
            }

            List<ValidationResult> result = new List<ValidationResult>();
            try
            {
                using (IDbContext dbContent = _dbConnectionFactory.Create())
                {
                    _StockRepository = new StockRepository(dbContent);
                    // 根据编码来校验已经存在的数据
                    foreach (string typeId in i.DeletedTypeIds)
                    {
                        TB_Bas_Stock_Entity model = _StockRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Stock_Entity>("Typeid", typeId));
                        if (model == null)
                        {
                            // Thrown rather than added, so the remaining ids are skipped; the
                            // message does not name the failing id.
                            throw new BasicException("仓库基本信息有误,请检查后重试！");
                        }
                    }
                }
                return null;
            }
            catch (BasicException e)
            {
                // 判断异常 
                result.AddError(e.Message);
                return result;
            }
            catch (Exception e)
            {
                // Any other failure is rethrown as a plain Exception that carries only the
                // prefixed message.
                throw new Exception("仓库数据校验过程：" + e.Message);
            }
        }
    }
}

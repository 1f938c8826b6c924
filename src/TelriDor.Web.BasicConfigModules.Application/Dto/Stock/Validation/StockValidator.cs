/*
 * Validates a SaveStockInput in two steps that signal failure by throwing BasicException.
 * CheckRequiredOptions rejects an empty FullName or UserCode. Then BaseInfoCheck, for an existing
 * Id, loads the record and rejects it if it is missing or stopped. Validate turns the first
 * BasicException into one validation error and returns null when nothing is thrown.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stock;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stock.Validation
{
    internal class StockValidator : BasicValidator
    {
        private IStockRepository _StockRepository;

        public StockValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            // 类型检查
            SaveStockInput i = target as SaveStockInput;
            if (i == null)
            {
                return null;
            }

            List<ValidationResult> result = new List<ValidationResult>();
            try
            {
                #region 检查必填项  

                // Runs before the database lookup, so a request with no name reports the missing
                // name even when its Id points at no record.
                CheckRequiredOptions(i);

                #endregion 检查必填项

                BaseInfoCheck(i);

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
                throw new Exception("仓库数据校验过程：" + e.Message);
            }
        
        }

        protected void CheckRequiredOptions(SaveStockInput dto)
        {
            using (IDbContext dbContent = _dbConnectionFactory.Create())
            {
                _StockRepository = new StockRepository(dbContent);
                // FullName is checked before UserCode, so when both are empty only the name error
                // is reported.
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

        protected void BaseInfoCheck(SaveStockInput dto)
        {
            // An Id of 0 or less skips the lookup, so such requests are checked only for required
            // fields.
            if (dto.Id > 0)
            {
                using (IDbContext dbContent = _dbConnectionFactory.Create())
                {
                    _StockRepository = new StockRepository(dbContent);
                    // 根据编码来校验已经存在的数据
                    TB_Bas_Stock_Entity model = _StockRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Stock_Entity>("Id", dto.Id));
                    if (model == null)
                    {
                        throw new BasicException("该仓库信息不存在,请检查后重试！");
                    }
                    // A record that is found but marked Deleted is rejected with its stored
                    // FullName, not the name in the request.
                    if (model.Deleted)
                    {
                        throw new BasicException("【" + model.FullName + "】仓库信息已停用,请检查后重试！");
                    }
                }
            }
        }
    }
}

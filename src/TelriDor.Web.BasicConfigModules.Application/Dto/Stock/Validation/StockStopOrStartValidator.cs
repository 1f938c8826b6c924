/*
 * Validates a request to start or stop stocks by checking that each comma-separated id in the
 * input matches an existing stock row. A database context from the factory passed to the
 * constructor backs a repository for the lookups and is disposed when checking ends. A
 * BasicException raised by a check becomes the error list, while any other exception is rethrown
 * with a prefixed message.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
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
    /// <summary>
    /// 仓库的启用或停用验证类
    /// </summary>
    public class StockStopOrStartValidator : BasicValidator
    {
        /// <summary>
        /// Replaced on every Validate call with a repository over that call's context, so it is
        /// only usable inside the using block.
        /// </summary>
        private IStockRepository _StockRepository;


        /// <summary>
        /// The factory is kept by the base class and read as _dbConnectionFactory when Validate
        /// opens a context.
        /// </summary>
        public StockStopOrStartValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }

        /// <summary>
        /// Returns null when all checks pass or when the target is another type. Only the first
        /// failure is reported, as a one-item list.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // 类型检查
            if (!(target is StartOrStopInput i))
            {
                return null;
            }

            // Filled only in the BasicException handler; the success path returns null instead.
            List<ValidationResult> result = new List<ValidationResult>();
            try
            {
                using (IDbContext dbContent = _dbConnectionFactory.Create())
                {
                    _StockRepository = new StockRepository(dbContent);
                    string typeIds = i.StartedOrStopedTypeIds;
                    // The string is split on commas, so each lookup compares Typeid with a whole
                    // id. With code "01", the lookup is for "01".
                    foreach (string typeId in typeIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // 根据编码来校验已经存在的数据
                        TB_Bas_Stock_Entity model = _StockRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Stock_Entity>("Typeid", typeId));
                        // The first id with no matching row ends the loop, so later ids are not
                        // looked up.
                        if (model == null)
                        {
                            throw new BasicException("仓库基本信息有误,请检查后重试！");
                        }

                        // 启用的过程中 仓库已是启用的
                        if (i.IsStart == 1 && !model.Deleted && i.StartedOrStopedTypeIds == "")
                        {
                            throw new BasicException($"仓库[{model.UserCode}]已经启用！");
                        }

                        // 停用的过程中 仓库已是停用的
                        if (i.IsStart == 0 && model.Deleted && i.StartedOrStopedTypeIds == "")
                        {
                            throw new BasicException($"仓库[{model.UserCode}]已经停用！");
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
                // This also catches a NullReferenceException from Split when the ids string is
                // null. Only the message text is carried over, not the original exception as an
                // inner exception.
                throw new Exception("仓库数据校验过程：" + e.Message);
            }
        }
    }
}

/*
 * Validates a StartOrStopOrDeleteInput by loading an item record for each listed type id inside
 * one database context. Checks report failure by throwing BasicException. Validate turns that into
 * a one-entry error list and returns null when every id passes.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items.Validation
{
    /// <summary>
    /// 账套类型项目验证器
    /// </summary>
    public class AtypeStopOrStartOrDeleteValidator : BasicValidator
    {
        public AtypeStopOrStartOrDeleteValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }
        /// <summary>
        /// Returns null for targets that are not StartOrStopOrDeleteInput, meaning this validator
        /// does not apply to them.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var dto = target as StartOrStopOrDeleteInput;
            if (dto == null)
            {
                return null;
            }
            var validateResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            try
            {
                using (IDbContext context = _dbConnectionFactory.Create())
                {
                    foreach (var typeId in dto.StartedOrStopedTypeIds)
                    {
                         SaveAcItemsEntity ac_ItemsEntity= context.QueryFirstOrDefault<SaveAcItemsEntity>($@"");
                        // A missing record stops the loop at the first such id, so only one error
                        // is reported.
                        if (ac_ItemsEntity == null)
                        {
                            throw new BasicException("项目基本信息有误,请检查后重试！");

                        }
                  
                        if (dto.IsStart == 1 && ac_ItemsEntity.Deleted == false && dto.StartedOrStopedTypeIds.Count == 0)
                        {
                            throw new BasicException($"该项目[{ac_ItemsEntity.UserCode}]已经启用！");

                        }
                        if (dto.IsStart == 0 && ac_ItemsEntity.Deleted == true && dto.StartedOrStopedTypeIds.Count == 0)
                        {
                            throw new BasicException($"该项目[{ac_ItemsEntity.UserCode}]已经停用！");

                        }

                    }
              
                   
                }
                // null is the pass result; an error list is returned only from the BasicException
                // catch.
                return null;
            }
            catch (BasicException ex)
            {
                validateResults.AddError(ex.Message);
                return validateResults;
            }
            catch (Exception ex)
            {
                // Errors other than BasicException are not validation results; they are rethrown
                // with a prefix naming the item check.
                throw new Exception("项目数据校验过程：" + ex.Message);
            }
        }

    }
}

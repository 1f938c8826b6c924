/*
 * Field checks for SaveBtypeInput that run in order and stop at the first failure, so at most one
 * error comes back. Unlike the delete validators it needs no database context. A wrong object type
 * yields an error instead of null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;


namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype.BtypeValidator
{
    public class SaveBtypeInputValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var results = new List<ValidationResult>();
            var input = target as SaveBtypeInput;
            if (input == null)
            {
                results.AddError("非法的对象转换");
                return results;
            }

            // Null discounts are skipped and zero is allowed; only a value below 0, such as -0.5,
            // is rejected.
            if (input.BuyDiscount != null && input.BuyDiscount < 0)
            {
                results.AddError("采购折扣不能小于0", "BuyDiscount");
                return results;
            }

            if (input.SaleDiscount != null && input.SaleDiscount < 0)
            {
                results.AddError("销售折扣不能小于0", "SaleDiscount");
                return results;
            }

            // ParId must pass the length check before its first five characters are read.
            if (!input.ParId.IsMultipleOfFive())
            {
                results.AddError("父级ID不符合相关数据要求的长度", "ParId");
                return results;
            }
            // Compares only the first segment: a ParId starting 00000 is rejected, while one
            // starting 00001 passes this check.
            if (input.ParId.Substring(0, 5).Equals("00000"))
            {
                results.AddError("该层级下不允许添加数据", "ParId");
                return results;
            }

            try
            {                
                // Reaching here means every check passed, and null signals success.
                return null;
            }
            catch (BasicException ex)
            {
                results.AddError(ex.Message);
                return results;
            }
            catch (Exception ex)
            {
                throw new Exception("往来单位数据校验过程：" + ex.Message);
            }
        }
    }
}

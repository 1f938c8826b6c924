/*
 * Checks the detail rows of a combination product input. It returns one error for each failing
 * row, or a single error when there are no rows. A target of any other type gives null instead of
 * an empty list.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Combination;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Combination.Dtos.Validation
{
    /// <summary>
    /// 组合品设置验证
    /// </summary>
    public class CombinationProductDetailValidator : ValidatorBase
    {
        /// <summary>
        /// 数据源
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 组合品设置 验证
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public CombinationProductDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 继承方法
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as CombinationProductInput;
            if (dto == null)
                return null;
            var errors = new List<ValidationResult>();

            //明细不为空
            if (dto.Details == null || dto.Details.Count == 0)
                return errors.AddError("请录入组合品模板明细!");

            //数量不为0
            int num = 1;
            // Each row is checked in order: quantity, then price, then total, then the match with
            // the header price. Only the first failing check adds an error, so a row gives at most
            // one message.
            for (int i = 0; i < dto.Details.Count; i++)
            {
                // Rows are reported 1-based, so index 0 is shown as row [1].
                num = i + 1;
                //数量
                if (dto.Details[i].Qty <= 0)
                {
                    errors.AddError("明细第[" + num + "]行请录入数量！");
                }else if (dto.Details[i].Price<=0) 
                {
                    errors.AddError("明细第[" + num + "]行请录入价格！");
                }
                else if (dto.Details[i].Total <= 0)
                {
                    errors.AddError("明细第[" + num + "]行请录入金额！");
                }
                else if (dto.Details.Sum(u => u.Total) != dto.Price)
                {
                    // This check runs only for rows whose quantity, price and total are all
                    // positive. It compares the sum of every row's Total with the header Price:
                    // totals 30 and 20 pass against a Price of 50 and fail against 60.
                    errors.AddError("组合品单价[" + dto.Price + "]和明细金额合计[" + dto.Details.Sum(u => u.Total) + "]不同，请修改！");
                }
            }
            // An empty list means every row passed.
            return errors;
        }

       
    }
}

/*
 * Checks the header of a combination product input: both the combined product id and the price
 * must be positive.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Combination;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Combination.Dtos.Validation
{
    /// <summary>
    /// 组合品设置验证
    /// </summary>
    public class CombinationProductHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// 数据源
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public CombinationProductHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 继承方法
        /// </summary>
        /// <param name="target">数据</param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as CombinationProductInput;
            if (dto == null)
                return null;
            var errors = new List<ValidationResult>();

            // A null or non-positive CombinPID returns at once with an error tied to the CombinPID
            // member, so in that case the price is not checked.
            if (dto.CombinPID == null || dto.CombinPID <= 0)
                return errors.AddError("组合品不能为空！", "CombinPID");


            // A Price of zero or below gives an error tied to the Price member.
            if (dto.Price<=0) 
                return errors.AddError("组合品金额必须大于0！", "Price");




            // When both checks pass, the method returns null rather than an empty list, just as it
            // does for a target that is not a CombinationProductInput.
            return null;
        }
    }
}

/*
 * Checks the header part of a BargainPricePromoRuleBillInput by overriding ValidatorBase.Validate.
 * It takes the database context factory through its constructor. The Stock, SType, EType, DType,
 * BType and AType validators are settable properties that stay null until something outside
 * assigns them. A target of the wrong type is not rejected with an exception; the method returns a
 * null list for it instead.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos.Validation
{
    /// <summary>
    /// 价格买赠表头验证器
    /// </summary>
    public class BargainPricePromoRuleBillHeaderValidator : ValidatorBase
    {
        #region ************************属性**********************

        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 库房验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 往来单位验证器
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        /// <summary>
        /// 职员验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 部门验证器
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }
        /// <summary>
        /// 业务员验证器
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }
        /// <summary>
        /// 账户验证器
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }
        #endregion

        #region ***************************构造函数**************************

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public BargainPricePromoRuleBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            // Only the factory is stored here; none of the six validator properties is set by the
            // constructor.
            this._dbConnectionFactory = dbConnectionFactory;
        }
        #endregion

        #region *********************合法性验证*****************************
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            //转换对象类型
            BargainPricePromoRuleBillInput billInput = target as BargainPricePromoRuleBillInput;

            // A null target or an object of another type makes the cast return null, and Validate
            // then returns null instead of throwing InvalidCastException, so a caller passing the
            // wrong object receives a null list.
            if (billInput == null)
            {
                return null;
            }

            return null;
        }
            #endregion

    }
}

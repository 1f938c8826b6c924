/*
 * Checks the detail part of a BargainPricePromoRuleBillInput and plugs into the validation
 * framework by overriding ValidatorBase.Validate. The database context factory arrives through the
 * constructor. The PType, Stock, Cargo and EType validators are public settable properties that
 * the constructor leaves null, so they hold a value only once something outside assigns them.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos.Validation
{
    /// <summary>
    /// 价格买赠明细验证器
    /// </summary>
    public class BargainPricePromoRuleBillDetailValidator : ValidatorBase
    {
        #region ************************属性**********************

        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证器
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 库房验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 条码验证器
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 职员验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        #endregion

        #region ***************************构造函数**************************

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public BargainPricePromoRuleBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            // The factory is the only dependency the constructor takes, and it is kept in a public
            // field; none of the four validator properties is set here.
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

            // The as cast yields null for a null target or any object of another type, and the
            // method then returns null rather than throwing InvalidCastException, so callers must
            // handle a null list.
            if (billInput == null)
            {
                return null;
            }

            return null;
        }
        #endregion

    }
}

/*
 * Domain validation for a price response bill. The constructor binds the data context and the bill
 * entity, and builds a CommonDomainValidator on the same context. ProcessValidation runs the
 * header, detail and bill-end checks in that order, then the pre-save header check.
 * PassProcessValidation is a separate entry point for bill approval.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Validation
{
    /// <summary>
    /// 调价响应单验证
    /// </summary>
    public class PriceResponseBillDomainValidator : IPriceResponseBillDomainValidator
    {
        /// <summary>
        /// DAL层操作对象
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 调价响应单实体
        /// </summary>
        protected PriceResponseBillEntity PriceResponseBillEntity { get; set; }

        /// <summary>
        /// 基础信息验证工具类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext"></param>
        public PriceResponseBillDomainValidator(DbContext dbContext, PriceResponseBillEntity priceResponseBillEntity)
        {
            DbContext = dbContext;
            PriceResponseBillEntity = priceResponseBillEntity;
            // The helper is built on the same DbContext passed in, so both this validator and the
            // helper read through one context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 过程验证
        /// </summary>
        public void ProcessValidation()
        {
            // Header, details, then bill end: if a step throws, the steps after it do not run.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();

            // The pre-save header check comes only after all three content checks have finished.
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 主表验证
        /// </summary>
        public void CheckBillIndex()
        {
        }

        /// <summary>
        /// 单据明细验证
        /// </summary>
        public void CheckBillDetails()
        {
        }

        /// <summary>
        /// 单据结尾内容验证
        /// </summary>
        public void CheckBillEnd()
        {      
        }

        /// <summary>
        /// 主表保存前验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        /// <summary>
        /// 审核通过单据
        /// </summary>
        public void PassProcessValidation()
        {
        }
    }
}

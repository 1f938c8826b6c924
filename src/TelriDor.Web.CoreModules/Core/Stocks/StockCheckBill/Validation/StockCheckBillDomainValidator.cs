/*
 * Runs the business-rule checks for one stock-check bill, using the context and entity given to
 * the constructor. ProcessValidation runs the index, detail, end and pre-save checks in that
 * order, and the domain service calls it while saving. Checks that touch the database go through a
 * CommonDomainValidator built on the same context. PassProcessValidation checks the bill code
 * again when codes are assigned at posting time.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Validation
{
    /// <summary>
    /// 盘点单据业务验证  
    /// </summary>
    public class StockCheckBillDomainValidator : IStockCheckBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// These keep the context and bill that every check reads, as given to the constructor.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        protected StockCheckBillEntity StockCheckBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StockCheckBillDomainValidator(IDbContext dbContext, StockCheckBillEntity stockCheckBillEntity)
        {
            IDbContext = dbContext;
            StockCheckBillEntity = stockCheckBillEntity;

            // The shared validator is built on the same context as this one.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        ///单据规则验证
        /// </summary>
        public void ProcessValidation(
            bool IsCruxDataModify, bool IsPreSaveCheck
            )
        {
            // The account check inside CheckBillIndex runs before any detail or date check.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true,true);
            BeforeSaveIndexValidate();
        }


        /// <summary>
        /// 单据索引规则验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否有关键性数据改变(两表合一的只做单据索引的判断)</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Always runs, before any code-repeat rule.
            ValidatorUtil.CheckValidateAccount();

            //允许重复则不做判断
            //暂存&&过账时分配单号  则不做判断
            if (!UserConfigSetting.BillCodeAllowRepeat && (!StockCheckBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2"))
            {
                // A posted bill, or a draft with the repeat alert on, gets the plain check or the
                // confirm check, depending on IfBillCode.
                if ((UserConfigSetting.AlertBillCodeRepeat && StockCheckBillEntity.Draft) || !StockCheckBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(StockCheckBillEntity.BillType, StockCheckBillEntity.BillCode, StockCheckBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(StockCheckBillEntity.BillType, StockCheckBillEntity.BillCode, StockCheckBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && StockCheckBillEntity.Draft)
                {
                    // A draft with the alert off uses the automatic variant.
                    ValidatorUtil.CheckBillCodeWithAuto(StockCheckBillEntity.BillType, StockCheckBillEntity.BillCode, StockCheckBillEntity.BillNumberId);
                }
            }
        }
        /// <summary>
        /// 单据明细业务验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否有关键性数据改变(两表合一的只做单据索引的判断)</param>
        /// <param name="IsPreSaveCheck">是否预审核检查(三单据做配对并审核 )</param>
        public void CheckBillDetails(bool IsCruxDataModify ,bool IsPreSaveCheck)
        {
            //订货对应业务
            CheckOrder();
        }
        /// <summary>
        /// 单据完结业务验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否有关键性数据改变(两表合一的只做单据索引的判断)</param>
        /// <param name="IsPreSaveCheck">是否预审核检查(三单据做配对并审核 )</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //信用验证
            CheckArLimit();
        }
        /// <summary>
        /// 保存前单据索引判断
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Checks the bill date against the bill type and SID through the shared validator.
            ValidatorUtil.BeforeSaveIndexValidate(this.StockCheckBillEntity.BillDate,
                this.StockCheckBillEntity.BillType,
                this.StockCheckBillEntity.SID,
                false, -999);
        }
        /// <summary>
        ///单据过账规则验证
        /// </summary>
        public void PassProcessValidation()
        {
            // When codes are assigned at posting and repeats are not allowed, the code is checked
            // again with confirmation.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat) //分配单号为过账时，需验证单据是否重复
            {
                ValidatorUtil.CheckBillCodeWithConfirm(this.StockCheckBillEntity.BillType, this.StockCheckBillEntity.BillCode, this.StockCheckBillEntity.BillNumberId);

            }
        }
        #region  2.0规则未封装方法

        /// <summary>
        /// 检查订货对应业务验证
        /// </summary>
        private void CheckOrder()
        {

        }

        /// <summary>
        /// 信用验证
        /// </summary>
        private void CheckArLimit()
        {
        }

        #endregion
    }
}

/*
 * Checks an other-inbound stock bill before it is saved. Every check goes through a
 * CommonDomainValidator built on the same DbContext and reads the one OtherInBillEntity fixed at
 * construction. ProcessValidation runs four stages in a fixed order: header checks, per-detail
 * checks, end-of-bill checks, and a final pre-save index check on date, bill type and account set.
 * The header stage chooses which bill-code check to run from user configuration settings.
 * PassProcessValidation runs outside that sequence and covers bill codes that are assigned at save
 * time.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Validation
{
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.StockBat;
    using TelriDor.Web.BillPublicService.StockCargo;
    using TelriDor.Web.BillPublicService.StockVirtual;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
    using TelriDor.DbConnection;
    using TelriDor.Web.Logger;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.PermissionCheck.MpCheckBox;
    using System.Data.SqlClient;

    /// <summary>
    /// 客户端校验
    /// </summary>
    public class OtherInBillDomainValidator : IOtherInBillDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected OtherInBillEntity OtherInBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public OtherInBillDomainValidator(DbContext dbContext, OtherInBillEntity otherInBillEntity)
        {
            //-------------------------------------------------
            DbContext = dbContext;
            OtherInBillEntity = otherInBillEntity;
            // The helper gets the same DbContext the caller passed in, so its checks work against
            // that context rather than a separate one.
            ValidatorUtil = new CommonDomainValidator(dbContext);
            //-------------------------------------------------
        }

        /// <summary>
        /// Header checks run before detail checks, the end stage comes next, and
        /// BeforeSaveIndexValidate always runs last.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 通过单据头
        /// </summary>
        public void CheckBillIndex()
        {
            // The account check runs first, whatever the bill-code settings are.
            ValidatorUtil.CheckValidateAccount();

            // When duplicate bill codes are allowed, every bill-code check is skipped and only the
            // accounting-item and date checks below run.
            if (!Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                //新建时,发票号不允许重复，但是未选中"收支发票号重复时弹出确认提示框"时不验证
                //修改时,发票号不允许重复
                if (OtherInBillEntity.Draft && Config.UserConfigSetting.BillCodeCreateTime == "2")
                {
                    //新建保存时分配配号保存时不需验证
                }
                else
                {
                    //修改或者收支发票号重复时弹出确认提示框验证配号
                    if (Config.UserConfigSetting.AlertBillCodeRepeat && OtherInBillEntity.Draft || !OtherInBillEntity.Draft)
                    {
                        // IfBillCode chooses the plain duplicate check when false and the check
                        // that asks for confirmation when true.
                        if (!Config.UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
                        }
                        else
                        {
                            //需要弹框重复确认走这里
                            ValidatorUtil.CheckBillCodeWithConfirm(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
                        }
                    }
                    //只有新建才需要判断是否分配配号
                    else if (!Config.UserConfigSetting.AlertBillCodeRepeat && OtherInBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
                    }
                }
            }

            //业务中的核算项目规则
            ValidatorUtil.CheckAcItems(OtherInBillEntity.ARAPACID, OtherInBillEntity.SID);
            //独立开帐检查
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(OtherInBillEntity.SID, false, OtherInBillEntity.BillDate, OtherInBillEntity.Draft, OtherInBillEntity.BillType, 0);
        }

        /// <summary>
        /// 检查持久化商品明细
        /// </summary>
        public void CheckBillDetails()
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }

        /// <summary>
        /// 检查持久化账目
        /// </summary>
        public void CheckBillEnd()
        {
            CheckArLimit();
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(OtherInBillEntity.BillDate, OtherInBillEntity.BillType, OtherInBillEntity.SID, false, -999);
        }

        /// <summary>
        /// ProcessValidation does not call this method. It applies the confirming bill-code check
        /// whenever codes are created at save time and duplicates are disallowed, whether or not
        /// the bill is a draft.
        /// </summary>
        public void PassProcessValidation()
        {
            //保存时分配配号的还要验证
            if (Config.UserConfigSetting.BillCodeCreateTime == "2" && !Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                //新建时,发票号不允许重复，但是未选中"收支发票号重复时弹出确认提示框"时不验证
                //修改时,发票号不允许重复
                ValidatorUtil.CheckBillCodeWithConfirm(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 检查单据是否超出付款总额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
        }

        /// <summary>
        /// 检查单据是否超过最小折扣
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
        }

        /// <summary>
        /// 检查通用明细属性
        /// </summary>
        private void CheckCommonDetails()
        {
        }

        /// <summary>
        /// 检查【单价】单据持久化逻辑
        /// </summary>
        private void CheckPrice()
        {
        }

        /// <summary>
        /// 检查库存数量
        /// </summary>
        private void CheckStockQty()
        {
        }

        /// <summary>
        /// 检查明细排序
        /// </summary>
        private void CheckOrder()
        {
        }

        /// <summary>
        /// 检查序列号明细
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isUIDEqual = false;
            // Details must not be null, or the foreach throws. An empty list makes no helper
            // calls.
            foreach (var detail in OtherInBillEntity.Details)
            {
                // The flag is true when the line's multi-unit ID equals its base unit ID. For
                // example, MUID 3 with UID 3 gives true, and MUID 5 with UID 3 gives false.
                isUIDEqual = detail.MUID == detail.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(false, OtherInBillEntity.Draft, OtherInBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, isUIDEqual, detail.Qty, false, false, false, false);
            }
        }

        /// <summary>
        /// 信用额度检察
        /// </summary>
        private void CheckArLimit()
        {
        }
    }
}

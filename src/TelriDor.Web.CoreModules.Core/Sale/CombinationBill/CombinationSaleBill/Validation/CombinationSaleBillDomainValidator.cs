/*
 * Validates a combination sale bill entity before it is saved or posted, and reports each failure
 * as an error or a confirmation prompt through BillHandleResultException. ProcessValidation runs
 * the header, detail, end and pre-save checks in that order. Most rules are delegated to a
 * CommonDomainValidator built over the same DbContext; the price, cost and order lookups query
 * tables directly inside DbContext.Transaction. UserConfigSetting and LimitSetting flags decide
 * which rules apply, along with the entity's Draft, IsIni and CheckIndex values. Other public
 * entry points cover bill-code and member-card checks at pass time, required-field checks for
 * order entry, and a virtual stock check after saving.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor;
using TelriDor.Web.Common;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Lib;


namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Validation
{
    /// <summary>
    /// Holds one bill entity for its whole life, so each instance validates exactly one bill; every
    /// check reads CombinationSaleBillEntity rather than taking the bill as a parameter.
    /// </summary>
    public class CombinationSaleBillDomainValidator : ICombinationSaleBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Used both to build the shared helper and for the direct SQL lookups in CheckPrice and
        /// CheckOrder, which always pass its Transaction so they read within the caller's unit of
        /// work.
        /// </summary>
        protected DbContext DbContext { get; set; }
        
        protected CombinationSaleBillEntity CombinationSaleBillEntity { get; set; }

        /// <summary>
        /// Shared rule helper created in the constructor over the same DbContext; nearly every
        /// check forwards the bill's fields to it.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="combinationSaleBillEntity"></param>
        public CombinationSaleBillDomainValidator(DbContext dbContext, CombinationSaleBillEntity combinationSaleBillEntity)
        {
            // Assign the context before building the helper, which takes the same context so both
            // read through one connection.
            DbContext = dbContext;
            CombinationSaleBillEntity = combinationSaleBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region IValidateHelper 成员

        /// <summary>
        /// Order matters: header rules (account, bill code, subjects) run before detail rules, then
        /// totals and credit, then the whole-bill pre-save check; if a check throws, the ones after
        /// it do not run.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();

            CheckBillDetails();

            CheckBillEnd();

            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 单据表头信息检验
        /// </summary>
        public void CheckBillIndex()
        {
            //检查账套是否存在
            ValidatorUtil.CheckValidateAccount();

            // Bill-code uniqueness is only enforced when repeats are not allowed. A draft under
            // BillCodeCreateTime "2" is skipped here and checked instead by PassProcessValidation.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!CombinationSaleBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2")
                {
                    // True for every posted bill, and for drafts only when duplicate alerts are
                    // on; drafts without the alert fall to the automatic-renumber branch below.
                    if ((UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBillEntity.Draft) || !CombinationSaleBillEntity.Draft)
                    {
                        // IfBillCode picks between the plain duplicate check and the variant that
                        // asks the user to confirm.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBillEntity.Draft)
                    {
                        //自动产生一个新的单据编号
                        ValidatorUtil.CheckBillCodeWithAuto(
                            CombinationSaleBillEntity.BillType,
                            CombinationSaleBillEntity.BillCode,
                            CombinationSaleBillEntity.BillNumberId);
                    }
                }
            }

            // Subject and customer/supplier checks both take ARAPACID and SID, so the account set
            // must already be valid, which the call at the top of this method checks.
            ValidatorUtil.CheckAcItems(CombinationSaleBillEntity.ARAPACID, CombinationSaleBillEntity.SID);          //检验单据科目设置
            ValidatorUtil.CheckCid(CombinationSaleBillEntity.ARAPACID, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.CID);                                   //检查客商类型
            // The trailing 0 is passed as a fixed argument for this bill type.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CombinationSaleBillEntity.SID, CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.BillDate, CombinationSaleBillEntity.Draft, CombinationSaleBillEntity.BillType, 0);      //当分支机构独立开账时，期初单据的日期应该小于该账套的开账日期
            ValidatorUtil.CheckIsiniBill(CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);                        //检验是否可以保存期初单据
            ValidatorUtil.CheckDiscount(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.Discount);
        }

        /// <summary>
        /// 单据明细信息检验
        /// </summary>
        public void CheckBillDetails()
        {
            // Runs first in the detail phase so a bill that references a stopped order is rejected
            // before any stock or price work.
            CheckOrderBillIsStop();     //引用的订单是否终止

            #region 虚拟库存
            // The virtual stock check runs only when the feature is on, the bill type is listed,
            // the draft/posted state is listed, the bill is not an opening-balance bill, it has
            // rows, and the entity does not ask to skip it.
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list of numeric bill types; the enum
                // is cast to int and compared as a string, so the list must hold plain integers
                // with no spaces.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)CombinationSaleBillEntity.BillType).ToString()))
                {
                    // Draft is negated and turned into 0 or 1, so a draft maps to "0" and a posted
                    // bill to "1". With DraftPosting set to "1", only posted bills are checked.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(CombinationSaleBillEntity.Draft)).ToString()) && !CombinationSaleBillEntity.IsIni && CombinationSaleBillEntity.Details != null && CombinationSaleBillEntity.Details.Count > 0 && !CombinationSaleBillEntity.SkipVirtualStock)
                    {
                        // Every detail row is appended through the helper, which receives the
                        // row's stock keys, quantity, units, cost and order link, and the whole
                        // list is checked in one call.
                        List<VirtualStockEntity> vStockList = new List<VirtualStockEntity>();

                        foreach (var item in CombinationSaleBillEntity.Details)
                        {
                            ValidatorUtil.AppendVirtualToTable(vStockList, item.KID, item.PID, item.ProduceDate,
                                item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID,
                                    item.MUID, item.GoodsCostPrice, item.OrderBillID);
                        }

                        ValidatorUtil.CheckVirtualStock(CombinationSaleBillEntity.BillNumberId, (int)CombinationSaleBillEntity.BillType, vStockList);
                    }
                }
            }
            #endregion

            // The remaining detail checks run in this order; the minimum-discount check comes
            // first, so its prompt is shown before the per-row amount and price rules.
            CheckBuyOrSaleMinDiscount();        //检验单据折扣是否低于折扣下限

            CheckCommonDetails();       //检查单据明细公有的规则

            CheckSeriaDetails();        //检查序列号

            CheckPrice();               //检查单据单价的有效性

            CheckStockQty();            //检查过账时检查商品层面库存

            CheckOrder();               //检查过账时订单的有效性
        }

        /// <summary>
        /// 单据尾部处理
        /// </summary>
        public void CheckBillEnd()
        {
            // The tail phase checks rounding first, then how much was paid, then the ratio of
            // amounts to booked amounts, then credit limits, then member cards.
            ValidatorUtil.CheckPreferenceMoney(CombinationSaleBillEntity.PreferenceMoney, CombinationSaleBillEntity.NPreferenceMoney, CombinationSaleBillEntity.Maker);    //检验尾差是否正确

            CheckOutOfPayMoney();      //检验收付款总额

            ValidatorUtil.CheckRate(CombinationSaleBillEntity.Rate, CombinationSaleBillEntity.TotalMoney, CombinationSaleBillEntity.NTotalMoney, CombinationSaleBillEntity.TotalInMoney, CombinationSaleBillEntity.NTotalInMoney);                       //检验单据的金额与核算金额比率是否正常

            CheckArLimit();            // 检查往来单位是否超过往来额度

            VipValidation();           // 会员卡相关
        }

        /// <summary>
        /// 完整的检验表头、表身和表尾
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // -999 is passed as a fixed index, the same value CheckStockQty uses for its
            // stock-alarm prompt.
            ValidatorUtil.BeforeSaveIndexValidate(CombinationSaleBillEntity.BillDate, CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 检查单据号是否自动产生，单据是否允许重复，以及生成最新的单据号
        /// </summary>
        public void PassProcessValidation()
        {
            #region 单据编号
            // Completes the bill-code rule that CheckBillIndex skips: when codes are assigned at
            // pass time ("2") and repeats are not allowed, the code is checked with confirmation
            // here.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {                          
                ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
            }
            #endregion

            // Member-card checks run here only when neither of the two combination-sale limits is
            // set; ProcessValidation always runs them through CheckBillEnd.
            if (!LimitSetting.LIMIT_COMBINATION_SALE_BILL && !LimitSetting.LIMIT_COMBINATION_SALE_MODIFY)
            {
                VipValidation();
            }
        }

        /// <summary>
        /// All four member checks go to the helper: whether the card applies to this branch, the
        /// account type against the customer, the card number against the bill date, and the
        /// stored-value payment against NTotalInMoney.
        /// </summary>
        public void VipValidation()
        {
            ValidatorUtil.CheckVipApplyStype(CombinationSaleBillEntity.VipId, CombinationSaleBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(CombinationSaleBillEntity.MultAType, CombinationSaleBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(CombinationSaleBillEntity.VipId, CombinationSaleBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(true, CombinationSaleBillEntity.NTotalInMoney, CombinationSaleBillEntity.MultAType, CombinationSaleBillEntity.AID, CombinationSaleBillEntity.SID);
        }


        /// <summary>
        /// 组套销售出库订单检查
        /// </summary>
        public void DoPromoCheckFilter()
        {         
            // Header fields are checked before detail rows, so a bill missing both gets the header
            // message first.
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }

        /// <summary>
        /// Each required header value is checked in turn; ID fields use 0 to mean not filled in,
        /// and code and date are strings that must not be null or empty.
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            //单据编号
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(CombinationSaleBillEntity.BillCode), "单据编号不能为空！");

            //单据日期
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(CombinationSaleBillEntity.BillDate), "单据日期不能为空！");

            if (CombinationSaleBillEntity.SID == 0)
            {
                BillHandleResultException.ThrowError("分支机构不能为空！");
            }

            if (CombinationSaleBillEntity.DID == 0)
            {
                BillHandleResultException.ThrowError("部门不能为空！");
            }

            if (CombinationSaleBillEntity.EID == 0)
            {
                BillHandleResultException.ThrowError("经手人不能为空！");
            }

            //往来单位和结算单位
            if (CombinationSaleBillEntity.DealBID == 0)
            {
                BillHandleResultException.ThrowError("往来单位不能为空！");
            }

            if (CombinationSaleBillEntity.BID == 0)
            {
                BillHandleResultException.ThrowError("结算单位不能为空！");
            }

            if (CombinationSaleBillEntity.KOutID == 0)
            {
                BillHandleResultException.ThrowError("出库仓库不能为空！");
            }

        }

        /// <summary>
        /// An empty detail list raises a single message; otherwise each row is checked field by
        /// field and the first missing value raises a message with the 1-based row number.
        /// </summary>
        public void doPromoBillDetailCheck()
        {
            if (CombinationSaleBillEntity.Details.Count == 0)
            {
                BillHandleResultException.ThrowError("没有填写出库商品！");
            }
            else
            {
                foreach (CombinationSaleBillDetailEntity entity in CombinationSaleBillEntity.Details)
                {
                    //当有未输入信息的时候，返回信息提示！
                    string tag = string.Format("第{0}行商品没有填写", entity.__RowIndex + 1);

                    if (string.IsNullOrEmpty(entity.FullName))
                    {
                        BillHandleResultException.ThrowError(tag + "商品！");
                    }

                    if (entity.KID == 0)
                    {
                        BillHandleResultException.ThrowError(tag + "仓库！");
                    }

                    if (entity.Qty == 0)
                    {
                        BillHandleResultException.ThrowError(tag + "数量！");
                    }

                    if (entity.Price == 0)
                    {
                        BillHandleResultException.ThrowError(tag + "单价！");
                    }

                    if (entity.Discount == 0)
                    {
                        BillHandleResultException.ThrowError(tag + "扣率！");
                    }

                    // Discount is a rate that must lie strictly between 0 and 10; for example 9.5
                    // passes, while 10 and 0 fail.
                    if (entity.Discount >= 10 || entity.Discount <= 0)
                    {
                        BillHandleResultException.ThrowError(tag + "扣率,且系统要求大于0小于10！");
                    }

                    if (entity.FloatQty == 0)
                    {
                        BillHandleResultException.ThrowError(tag + "浮动单位数量！");
                    }

                    if (entity.FloatUnitRate == 0)
                    {
                        BillHandleResultException.ThrowError(tag + "浮动单位换算率！");
                    }

                    if (!string.IsNullOrEmpty(entity.Remarks))
                    {
                        if (entity.Remarks.Length > 255)
                        {
                            BillHandleResultException.ThrowError(tag + "或者明细备注超过长度！");
                        }
                    }

                    // Cargo space, batch number, serial and free-item rules apply only when the
                    // matching system setting is on.
                    if (UserConfigSetting.mngcargospace)
                    {
                        if (entity.CargoID == 0)
                        {
                            BillHandleResultException.ThrowError(tag + "出库货位！");
                        }
                    }

                    if (UserConfigSetting.IfUseGoodsNumber)
                    {
                        if (string.IsNullOrEmpty(entity.GoodsNumber))
                        {
                            BillHandleResultException.ThrowError(tag + "批号！");
                        }
                    }

                    if (UserConfigSetting.mngSerial)
                    {
                        if (entity.IfSerial == 1)
                        {
                            decimal SerialCount = 0;
                            if (!string.IsNullOrEmpty(entity.Serial))
                            {
                                // Serials are stored as one string split on a single separator
                                // character, so "A" + sep + "B" counts 2 and must match a Qty of
                                // 2; an empty string counts 0.
                                SerialCount = entity.Serial.Split('я').Length;
                            }

                            if (entity.Qty != SerialCount)
                            {
                                BillHandleResultException.ThrowError(string.Format("第{0}行商品的序列号必须和数量相等！", entity.__RowIndex + 1));
                            }
                        }
                    }

                    if (UserConfigSetting.IsFreeItem)
                    {
                        if (entity.ItemID == 0)
                        {
                            if (string.IsNullOrEmpty(CombinationSaleBillEntity.PayTag) && CombinationSaleBillEntity.PayTag != "0")
                            {
                                BillHandleResultException.ThrowError(tag + "自由项！");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same gate and list as the virtual stock block in CheckBillDetails but calls
        /// CheckVirtualStockAfterSave, so both must be kept in step when the gate changes.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            #region 虚拟库存
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)CombinationSaleBillEntity.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(CombinationSaleBillEntity.Draft)).ToString())
                        && !CombinationSaleBillEntity.IsIni
                        && CombinationSaleBillEntity.Details != null
                        && CombinationSaleBillEntity.Details.Count > 0
                        && !CombinationSaleBillEntity.SkipVirtualStock)
                    {
                        List<VirtualStockEntity> vStockList = new List<VirtualStockEntity>();

                        foreach (var item in CombinationSaleBillEntity.Details)
                        {
                            ValidatorUtil.AppendVirtualToTable(vStockList, item.KID, item.PID, item.ProduceDate,
                                item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID,
                                    item.MUID, item.GoodsCostPrice, item.OrderBillID);
                        }

                        ValidatorUtil.CheckVirtualStockAfterSave(CombinationSaleBillEntity.BillNumberId, (int)CombinationSaleBillEntity.BillType, vStockList);
                    }
                }
            }
            #endregion
        }

        #endregion

        #region 检查账应付金额
        /// <summary>
        /// 检查账套应收付金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening-balance bills skip this check completely, and PaymentSreceived == 1 turns it
            // off for all other bills.
            if (!CombinationSaleBillEntity.IsIni)
            {
                if (UserConfigSetting.PaymentSreceived == 1)
                {
                    return;
                }

                //单据金额为正
                if (CombinationSaleBillEntity.NTotalMoney >= 0)
                {
                    //收付款金额不能小于 0
                    BillHandleResultException.ThrowError(CombinationSaleBillEntity.NTotalInMoney < 0,
                        "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                    // The amount still owed is total minus paid minus preference. For example 100
                    // − 90 − 20 = −10, which is below 0, so this is an error for a positive bill.
                    if ((CombinationSaleBillEntity.NTotalMoney - CombinationSaleBillEntity.NTotalInMoney - CombinationSaleBillEntity.NPreferenceMoney) < 0)
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                        return;
                    }
                }
                //单据金额为负
                else
                {
                    //收付款金额不能大于 0
                    BillHandleResultException.ThrowError(CombinationSaleBillEntity.NTotalInMoney > 0,
                        "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                    // For a negative bill the sign rule is reversed: paid must not be positive and
                    // the amount owed must not be above 0.
                    if ((CombinationSaleBillEntity.NTotalMoney - CombinationSaleBillEntity.NTotalInMoney - CombinationSaleBillEntity.NPreferenceMoney) > 0)
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                    }
                }
            }
        }
        #endregion

        #region 检查单据是否低于折扣下限
        /// <summary>
        /// 检查单据明细的折扣是否低于折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // BillMask 2 selects which kind of employee minimum discount is read; the current
            // employee comes from SessionManager.EID.
            int BillMask = 2;

            decimal MinDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, BillMask);

            // A minimum of 0 means no limit is set for this employee, so no row is compared.
            if (MinDiscount == 0)
            {
                return;
            }
            else
            {
                DataTable MinDiscountTable = ValidatorUtil.CreateMinDiscountTable();

                for (int i = 0; i < CombinationSaleBillEntity.Details.Count; i++)
                {
                    var entity = CombinationSaleBillEntity.Details[i];
                    
                    // Promotion rows are exempt. Every row below the limit goes into one table, so
                    // the user sees all offending rows in a single confirmation instead of one
                    // prompt per row.
                    if (entity.Discount < MinDiscount && !entity.IfPromotion)
                    {
                        DataRow Row = MinDiscountTable.NewRow();
                        Row["RowIndex"] = entity.__RowIndex + 1;
                        Row["PtypeCode"] = entity.UserCode;
                        Row["PtypeFullName"] = entity.FullName;
                        // Both discounts are stored as formatted text with discount-precision
                        // digits, for display only.
                        Row["MinDiscount"] = Config.DigitConfigSetting.FormaDigit(MinDiscount, DigitType.Discount);
                        Row["Discount"] = Config.DigitConfigSetting.FormaDigit(entity.Discount, DigitType.Discount);
                        MinDiscountTable.Rows.Add(Row);
                    }
                }

                if (MinDiscountTable.Rows.Count > 0)
                {
                    BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.MinDiscountTablePrompt, MinDiscountTable);
                }
            }
        }
        
        #endregion
       
        #region 检验单据的共有规则
        /// <summary>
        /// 检验单据的共有规则
        /// </summary>
        private void CheckCommonDetails()
        {
            // Runs for every row, drafts included, and does not look at CheckIndex; the first rule
            // broken raises an error.
            foreach (var entity in CombinationSaleBillEntity.Details)
            {
                //出入库数量不能为0或负数
                BillHandleResultException.ThrowError(entity.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", entity.__RowIndex + 1));
                if (entity.Total < 0 || entity.Discount < 0 || entity.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", entity.__RowIndex + 1));
                }

                if (entity.NMPrice < 0 || entity.NMDiscountPrice < 0 || entity.NMTaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", entity.__RowIndex + 1));
                }

                //明细金额和价格有零非零的存在
                if (!(entity.Total != 0 && entity.DiscountTotal != 0 && entity.TaxTotal != 0))
                {
                    if (!(entity.Total == 0 && entity.DiscountTotal == 0 && entity.TaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", entity.__RowIndex + 1));
                    }
                }

                if (!(entity.NMPrice != 0 && entity.NMDiscountPrice != 0 && entity.NMTaxPrice != 0))
                {
                    if (!(entity.NMPrice == 0 && entity.NMDiscountPrice == 0 && entity.NMTaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", entity.__RowIndex + 1));
                    }
                }

                //（浮动单位数量*浮动单位价格）和金额相差不大于指定的百分比
                if (entity.NDiscountTotal != 0 && Math.Abs(entity.MQty * entity.NMDiscountPrice / entity.NDiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", entity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                //（数量*单价）和金额相差不大于指定的百分比
                if (entity.Total != 0 && Math.Abs(entity.Qty * entity.Price / entity.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", entity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                if (entity.DiscountTotal != 0 && Math.Abs(entity.Qty * entity.DiscountPrice / entity.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", entity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                if (entity.TaxTotal != 0 && Math.Abs(entity.Qty * entity.TaxPrice / entity.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", entity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                //数量一致性校验
                if (!UserConfigSetting.DoubleUnit || entity.MUnitRate == 1)
                {
                    if (entity.MQty != entity.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", entity.__RowIndex + 1, entity.FullName));
                    }
                }
            }
        }
        #endregion
        
        #region 检验单据明细的价格有效性
        /// <summary>
        /// 检验单据明细的价格有效性
        /// </summary>
        private void CheckPrice()
        {
            // These are declared outside the row loop, so the masked "****" strings and
            // LowSalePrice carry over from row to row.
            decimal CostPrice = 0;
            decimal LowSalePrice = 0;
            string StrCostPrice = string.Empty;
            string StrRecPrice = string.Empty;

            // Without the view permission the cost or recent purchase price shows as "****" in
            // every message; the check is still done on the real value.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                StrCostPrice = "****";
            }
            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                StrRecPrice = "****";
            }

            for (int i = 0; i < CombinationSaleBillEntity.Details.Count; i++)
            {
                var entity = CombinationSaleBillEntity.Details[i];

                #region 获取成本价
                // For every costing mode except 3, cost is the stock average: sum of CostTotal
                // over sum of Qty for the product in that warehouse. A zero quantity sum becomes
                // NULL, and ISNULL then gives 0. In mode 3 the row's own GoodsCostPrice is used.
                if (UserConfigSetting.Costing != 3)
                {
                    dynamic result = DbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID",
                        new { PID = entity.PID, KID = entity.KID }, this.DbContext.Transaction);

                    CostPrice = result != null ? (decimal)result.CostPrice : 0;  
                }
                else
                {
                    CostPrice = entity.GoodsCostPrice;
                }

                // Posted non-gift rows are checked against cost through the helper; "过账" is passed
                // as the action text.
                if (!CombinationSaleBillEntity.Draft && !entity.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(entity.IsGift, entity.GoodsCostPrice, entity.NMDiscountPrice, entity.PID, entity.KID, entity.FullName, entity.CostingMethod, CostPrice, "过账");
                }
                #endregion

                #region 获取售价
                // Modes 2, 3 and 4 use a lowest sale price. When the branch's pricetype flag is
                // set it is read from the branch price table for this SID, otherwise from the
                // general price table. Both reads use base-unit rows only, and the price is 0 when
                // no row is found.
                if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                {
                    bool IsStypeConfigPrice = false;                    
                   
                    dynamic configResult = DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = this.CombinationSaleBillEntity.SID }, this.DbContext.Transaction);

                    if (configResult != null)
                    {
                        IsStypeConfigPrice = Convert.ToBoolean(configResult.pricetype);
                    }

                    string SQLLowSalePrice = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (IsStypeConfigPrice)
                    {
                        SQLLowSalePrice = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }

                    dynamic priceResult = DbContext.QueryFirstOrDefault(SQLLowSalePrice, new { PID = entity.PID, SID = this.CombinationSaleBillEntity.SID }, this.DbContext.Transaction);

                    if (priceResult != null)
                    {
                        LowSalePrice = priceResult.lowsaleprice;
                    }
                    else
                    {
                        LowSalePrice = 0;
                    }
                }
                #endregion

                string strLowSalePrice = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    strLowSalePrice = "****";
                }
                else
                {
                    strLowSalePrice = LowSalePrice.ToPriceDisplay();
                }

                decimal dRecPrice = 0.0M;              //最近进价
                // The recent purchase price is read only for a real branch (SID > 0) for the row's
                // unit; otherwise it stays 0.
                if (CombinationSaleBillEntity.SID > 0)
                {
                    string SQLRecPrice = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@UID";
                    dynamic result = DbContext.QueryFirstOrDefault(SQLRecPrice, new { SID = CombinationSaleBillEntity.SID, PID = entity.PID, UID = entity.UID }, this.DbContext.Transaction);

                    if (result != null)
                    {
                        dRecPrice = (decimal)result.RecPrice;
                    }
                }

                if (StrCostPrice != "****")
                {
                    StrCostPrice = CostPrice.ToPriceDisplay();
                }

                if (StrRecPrice != "****")
                {
                    StrRecPrice = dRecPrice.ToPriceDisplay();
                }

                //检查该明细是否检查价格，适应于批量复制的明细
                if (CombinationSaleBillEntity.CheckIndex < i)
                {
                    string strMessage = "";
                    string strNote = "";

                    //保存需要检查的价格
                    decimal CheckPrice = UserConfigSetting.LowControlPrice == 0 ? entity.Price : UserConfigSetting.LowControlPrice == 1 ? entity.DiscountPrice : entity.TaxPrice;

                    #region 低于最低售价
                    if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                    {
                        //商品类型所对应的最低售价
                        if (CheckPrice < LowSalePrice && !entity.IfPromotion && !entity.IsGift)
                        {
                            strNote += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！\n\n", CheckPrice.ToPriceDisplay(), strLowSalePrice,
                                UserConfigSetting.LowControlPrice == 0 ? "销售单价" : UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                        }
                    }
                    #endregion

                    #region 提示低于最低售价
                    // The lowest-price notice is raised as its own prompt before the cost notices
                    // below, with a separate message type.
                    BillHandleResultException.ThrowConfirmWithSkip(strNote != string.Empty,
                         string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, strNote),
                                MsgType.LowSalePriceNote, i);
                    #endregion

                    // Service product types skip all cost-related warnings.
                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(entity.PID)))
                    {
                        #region 成本价为负
                        if (CostPrice < 0)
                        {
                            // A draft under costing mode 3 with cost exactly −1 adds no warning;
                            // any other negative cost is reported.
                            if (CombinationSaleBillEntity.Draft && UserConfigSetting.Costing == 3 && CostPrice == -1)
                            {
                                strMessage += string.Empty;
                            }
                            else
                            {
                                strMessage += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", StrCostPrice);
                            }

                        }
                        #endregion

                        #region 低于成本价
                        // The below-cost warning is gathered only when UnderCostPriceAlert is off,
                        // and the recent-purchase-price warning only when its alert is on; all
                        // cost warnings are joined into one prompt per row.
                        if (!UserConfigSetting.UnderCostPriceAlert && entity.NMDiscountPrice < CostPrice)
                        {
                            strMessage += string.Format("◆ 售价（ {0}  元）低于成本价（ {1}  元）！\n\n", entity.NMDiscountPrice.ToPriceDisplay(), StrCostPrice);
                        }
                        #endregion

                        #region 低于最近进价
                        if (UserConfigSetting.AlertSalePriceUnderRecPrice && entity.MDiscountPrice < dRecPrice)
                        {
                            strMessage += string.Format("◆ 售价（ {0}  元）低于该商品最近进价（ {1}  元）！\n\n", entity.NMDiscountPrice.ToPriceDisplay(), StrRecPrice);
                        }
                        #endregion
                    }

                    #region 提示 成本价为负 、低于成本价、低于最近进价
                    BillHandleResultException.ThrowConfirmWithSkip(strMessage != string.Empty,
                        string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, strMessage),
                        MsgType.Confirm, i);
                    #endregion
                }

                //非赠品价格为0检查
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError(!entity.IsGift && entity.NMPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }
        #endregion

        #region 检验过账时，商品层面是否存在负库存
        /// <summary>
        /// 检验过账时，商品层面是否存在负库存
        /// </summary>
        private void CheckStockQty()
        {
            //检查是否存在负库存
            #region 检查是否存在负库存
            if (!CombinationSaleBillEntity.Draft)
            {
                // Negative-stock checks run only for posted bills and only on rows after
                // CheckIndex.
                for (int i = 0; i < CombinationSaleBillEntity.Details.Count; i++)
                {
                    //检查该明细是否检查负库存，适应于批量拷贝的明细
                    if (CombinationSaleBillEntity.CheckIndex < i)
                    {
                        var entity = CombinationSaleBillEntity.Details[i];

                        string ErrorMessage = string.Empty;
                        bool CanBeIgnore = false;

                        // The helper returns a message and sets CanBeIgnore through ref; a prompt
                        // is raised only when there is a message and it is marked ignorable.
                        ErrorMessage = UserConfigSetting.AlertSalePriceUnderGoodsStocks ? ValidatorUtil.CheckUnderGoodsStocks(entity.CostingMethod, CombinationSaleBillEntity.IsIni, entity.PID, entity.KID, entity.Qty, ref CanBeIgnore) : "";

                        BillHandleResultException.ThrowConfirmWithSkip(ErrorMessage != string.Empty && CanBeIgnore,
                                                                            string.Format("单据第{0}行商品【{1}】：\n\n{2}",
                                                                              entity.__RowIndex + 1, entity.FullName, ErrorMessage),
                                                                              MsgType.Confirm, i);
                    }
                }
            }
            #endregion

            #region 检查库存预警
            // Stock alarms gather every row, whatever CheckIndex is, and are passed with the
            // audit-modify flag and bill ID, with 1 as the last argument.
            if (!CombinationSaleBillEntity.Draft)
            {
                List<StockAlarmEntity> stockList = new List<StockAlarmEntity>();

                foreach (var item in CombinationSaleBillEntity.Details)
                {
                    stockList.Add(new StockAlarmEntity()
                    {
                        PID = item.PID,
                        KID = item.KID,
                        Qty = item.Qty,
                        RowIndex = item.__RowIndex,
                        FullName = item.FullName,
                        UserCode = item.UserCode
                    });
                }

                var stockAlarmList = ValidatorUtil.GetStockAlarmExList(CombinationSaleBillEntity.ModifyAuditBill, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType, stockList, 1);

                // The alarm table is shown only when CheckIndex is −1, and −999 is passed with it
                // as a fixed index.
                if (stockAlarmList != null && stockAlarmList.Count > 0 && CombinationSaleBillEntity.CheckIndex == -1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.InventoryAlarm, stockAlarmList.ToDataTable(), -999);
                }
            }
            #endregion
        }
       

        /// <summary>
        /// 检查过账时销售数量是否超过订单数量
        /// </summary>
        private void CheckOrder()
        {
            // Order rules apply only when posting. OrderBillID −1 marks a row that references no
            // order.
            if (!CombinationSaleBillEntity.Draft)
            {
                foreach (var entity in CombinationSaleBillEntity.Details)
                {
                    //如果设置当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”，那么将只允许引用订单的销售出库订单过账
                    //特许专卖的时候使用，直接匹配配货单过账的
                    if (UserConfigSetting.OrderToSaleBillAudit)
                    {
                        BillHandleResultException.ThrowError(entity.OrderBillID == -1, string.Format("当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", entity.__RowIndex + 1, entity.FullName));
                    }

                    if (entity.OrderBillID != -1)
                    {
                        // Checks that the referenced order line still exists; a missing row means
                        // it was deleted or changed after it was referenced.
                        object obj = DbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_Combin_OrderBillDetail WHERE ID=@orderid", new { orderid = entity.OrderBillID }, this.DbContext.Transaction);
                        if (obj == null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", entity.__RowIndex + 1));
                        }
                    }

                    //检查过账时是否超过订单
                    if (UserConfigSetting.CheckSaleQty && entity.OrderBillID != -1)
                    {
                        decimal CurrentQty = 0.0M;           //当前输入的数量
                        decimal UncompletedQty = 0.0M;       //订单未完成的剩余数量 

                        // Quantities are summed over all rows that share this order line before
                        // comparing. For example two rows of 5 on the same line with 8 left give
                        // 10 against 8. Each such row repeats the same comparison.
                        foreach (var current in CombinationSaleBillEntity.Details)
                        {
                            if (current.OrderBillID == entity.OrderBillID)
                            {
                                CurrentQty += current.Qty;
                            }
                        }

                        UncompletedQty = ValidatorUtil.GetUncompletedQty(CombinationSaleBillEntity.BillType, entity.OrderBillID);

                        string strMessage;
                        // ControlQtyCondition decides whether the quantity is acceptable for this
                        // bill type and fills strMessage, which is used in the error text.
                        BillHandleResultException.ThrowError(!ValidatorUtil.ControlQtyCondition(CombinationSaleBillEntity.BillType, CurrentQty, UncompletedQty, out strMessage),
                            string.Format("第【{0}】行商品【{1}】销售数量【{2}】未完成订单数量，不能过账！", entity.__RowIndex + 1, entity.FullName, strMessage));
                    }
                }
            }
        }        
        #endregion

        #region 检查序列号
        private void CheckSeriaDetails()
        {
            bool isBaseUid;
            foreach (var entity in CombinationSaleBillEntity.Details)
            {
                // A row counts as base unit when its unit equals the base unit; the helper
                // receives this together with the row's quantity and serial string.
                isBaseUid = entity.MUID == entity.UID ? true : false;

                ValidatorUtil.CheckSeriaDetails(CombinationSaleBillEntity.IsIni, 
                                                CombinationSaleBillEntity.Draft, 
                                                CombinationSaleBillEntity.BillType, 
                                                entity.PID,
                                                entity.FullName, 
                                                entity.Serial, 
                                                entity.__RowIndex, 
                                                isBaseUid, 
                                                entity.Qty, 
                                                false, false, false, false);
            }
        }
        #endregion
       
        #region 检查往来额度
        private void CheckArLimit()
        {
            //往来单位的当前往来额度
            decimal CurrentCredit = 0.0M, 
                    CreditAmount = 0.0M;

            //取往来单位的当前往来额度和客户设置的信用额度
            ValidatorUtil.AchieveARValue(CombinationSaleBillEntity.BID, CombinationSaleBillEntity.SID, ref CurrentCredit, ref CreditAmount);

            //光标没有移动到合计行时才检验
            if (CombinationSaleBillEntity.CheckIndex != CombinationSaleBillEntity.Details.Count * 3)
            {
                // Projected balance = current balance + bill total − amount received − preference.
                // For example 500 + 300 − 100 − 0 = 700, which is over a limit of 600.
                decimal CurrentSubQty;          //往来单位的当前往来额度和本单合计金额的和
                //当前往来额度 + 销售金额 - 收款金额 - 优惠金额
                CurrentSubQty = CombinationSaleBillEntity.TotalMoney + CurrentCredit - CombinationSaleBillEntity.TotalInMoney - CombinationSaleBillEntity.PreferenceMoney;

                // With the over-limit permission for the current action (save for drafts, post
                // otherwise) the excess is a confirmation; without it, it is an error. A negative
                // CreditAmount means no limit is checked, and opening-balance bills are never
                // checked.
                if (CombinationSaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_SAVE || (!CombinationSaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS))
                {
                    //当前往来额度 + 销售金额 - 收款金额 - 优惠金额 > 设置的信用额度
                    BillHandleResultException.ThrowConfirmWithSkip(CreditAmount >= 0 && CurrentSubQty > CreditAmount && !CombinationSaleBillEntity.IsIni,
                        string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n", CurrentSubQty.ToTotalDiaplay(), CreditAmount.ToTotalDiaplay()), MsgType.Confirm,
                        CombinationSaleBillEntity.Details.Count * 3);
                }
                else
                {
                    //当前往来额度 + 销售金额 - 收款金额 - 优惠金额 > 设置的信用额度
                    if (CreditAmount >= 0 && CurrentSubQty > CreditAmount && !CombinationSaleBillEntity.IsIni)
                    {
                        BillHandleResultException.ThrowError(string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n {2}操作将被取消，退回到单据编辑页面", 
                                        CurrentSubQty.ToTotalDiaplay(), CreditAmount.ToTotalDiaplay(), CombinationSaleBillEntity.Draft ? "保存" : "过账"));
                    }
                }
            }
        }
        #endregion

        #region 检查是否引用了终止的订单
        /// <summary>
        /// Only rows with a positive OrderBillID are collected; the row index is stored zero-based,
        /// and the helper is called only when there is at least one row.
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            DataTable orderDt = new DataTable();
            orderDt.Columns.Add("RowIndex");
            orderDt.Columns.Add("OrderID");
            foreach (var entity in CombinationSaleBillEntity.Details)
            {
                if (entity.OrderBillID > 0)
                {
                    DataRow dr = orderDt.NewRow();
                    dr["RowIndex"] = entity.__RowIndex;
                    dr["OrderID"] = entity.OrderBillID;
                    orderDt.Rows.Add(dr);
                }
            }
            if (orderDt.Rows.Count > 0)
            {
                ValidatorUtil.CheckOrderBillIsStop((int)CombinationSaleBillEntity.BillType, orderDt);
            }
        }
        #endregion

        #region 检查成本价是否完整
        /// <summary>
        /// Costing mode 4 and modes 0/2 both collect outbound cost keys for rows whose cost was not
        /// entered by hand, and only when PromotCost is non-zero.
        /// </summary>
        private void ValidateCostPrice()
        {
            if (UserConfigSetting.Costing == 4)//先进先出
            {
                List<CostPriceEntity> CostPriceTable = new List<CostPriceEntity>();
                foreach (var current in CombinationSaleBillEntity.Details)
                {
                    if (!current.IsInputCostPrice)
                    {
                        // In mode 4 only rows whose own costing method is 0 or 2 are collected,
                        // and the helper is called even when the list is empty.
                        if (current.CostingMethod == 0 || current.CostingMethod == 2)
                        {
                            if (UserConfigSetting.PromotCost != 0)       //系统配置  销售考虑成本
                            {
                                ValidatorUtil.AppendCostPriceToTable(
                                    CostPriceTable,
                                    current.KID,
                                    current.PID,
                                    current.ProduceDate,
                                    current.ValidDate,
                                    current.ItemID,
                                    current.GoodsNumber,
                                    current.CargoID,
                                    BillInOrOut.Out);
                            }
                        }
                    }
                }
                ValidatorUtil.ValidateCostPrice(CostPriceTable,
                    CombinationSaleBillEntity.BillNumberId,
                    CombinationSaleBillEntity.BillType,
                    CombinationSaleBillEntity.SID,
                    CombinationSaleBillEntity.BillDate);
            }
            else if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
            {
                // In modes 0 and 2 the helper is called only when the bill has rows, and the
                // costing method of each row is not checked.
                if (UserConfigSetting.PromotCost != 0 && CombinationSaleBillEntity.Details != null && CombinationSaleBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceTable = new List<CostPriceEntity>();
                    foreach (var item in CombinationSaleBillEntity.Details)
                    {
                        if (!item.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(
                                    costPriceTable,
                                    item.KID,
                                    item.PID,
                                    item.ProduceDate,
                                    item.ValidDate,
                                    item.ItemID,
                                    item.GoodsNumber,
                                    item.CargoID,
                                    BillInOrOut.Out);
                        }
                    }

                    ValidatorUtil.ValidateCostPrice(costPriceTable,
                    CombinationSaleBillEntity.BillNumberId,
                     CombinationSaleBillEntity.BillType,
                    CombinationSaleBillEntity.SID,
                    CombinationSaleBillEntity.BillDate);
                }
            }
        }
        #endregion
    }
}

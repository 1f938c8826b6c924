/*
 * Checks one retail sale bill against account, bill-code, discount, price, stock, serial, payment
 * and member-card rules before and after it is saved. The constructor keeps the database context
 * and the bill, and builds a CommonDomainValidator on the same context; every check then reads
 * that one entity together with the static UserConfigSetting and LimitSetting switches.
 * ProcessValidation runs the header, detail and end checks and then the pre-save check, while
 * PassProcessValidation, DoPromoCheckFilter and ValidateVirtualStockAfterSave are separate entry
 * points. A ThrowError call stops with a message when its condition holds. The ThrowConfirm
 * variants carry a message type and an index such as -999 or a row number, and the bill's
 * CheckIndex decides whether some of those prompts are raised again.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Languages;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Validation
{
    /// <summary>
    /// Holds a single bill for its whole life, so a new instance is needed for each bill that is
    /// validated.
    /// </summary>
    public class RetailBillDomainValidator : IRetailBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// 数据连接对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 单据实体对象
        /// </summary>
        protected RetailBillEntity RetailBillEntity { get; set; }

        /// <summary>
        /// 公共验证工具
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库连接</param>
        /// <param name="retailBillEntity">零售单实体模型</param>
        public RetailBillDomainValidator(IDbContext dbContext, RetailBillEntity retailBillEntity)
        {
            this.IDbContext = dbContext;
            this.RetailBillEntity = retailBillEntity;
            // The shared helper is given the same context object that CheckPrice queries directly,
            // so both sets of checks run against one connection.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #region 预检查过滤器
        /// <summary>
        /// 业务层与数据层校验
        /// </summary>
        /// <param name="IsCruxDataModify">是否是关键字段</param>
        /// <param name="IsPreSaveCheck">是否预保存检查</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Each step can throw, so the order sets which problem the user sees first: header
            // rules before row rules, and row rules before totals. The end checks are always
            // called with true, true, whatever this method received.
            CheckBillIndex(IsCruxDataModify);//单据索引
            CheckBillDetails(IsCruxDataModify, false);// 明细数据
            CheckBillEnd(true, true);// 单据尾数据验证

            // Reached only when none of the header, detail or end checks threw.
            BeforeSaveIndexValidate();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 单据索引
        /// </summary>
        /// <param name="IsCruxDataModify">是否是关键字段</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs before any bill field is looked at.
            ValidatorUtil.CheckValidateAccount();

            // The bill-code uniqueness rules apply only when duplicate codes are switched off.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft skips this block when codes are created at time "2";
                // PassProcessValidation checks the code for that setting instead.
                if (!RetailBillEntity.Draft || (RetailBillEntity.Draft && !(UserConfigSetting.BillCodeCreateTime == "2")))
                {
                    // Posted bills, and drafts when repeat alerts are on, take the plain check or
                    // the confirm check depending on IfBillCode.
                    if ((UserConfigSetting.AlertBillCodeRepeat && RetailBillEntity.Draft) || !RetailBillEntity.Draft)
                    {
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && RetailBillEntity.Draft)
                    {
                        // Drafts with repeat alerts switched off take the automatic variant. For
                        // example, a draft with AlertBillCodeRepeat false and BillCodeCreateTime
                        // "1" ends up here.
                        ValidatorUtil.CheckBillCodeWithAuto(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
                    }
                }
            }

            // Settlement account and branch are checked before the CID that depends on them.
            ValidatorUtil.CheckAcItems(RetailBillEntity.ARAPACID, RetailBillEntity.SID); // 检查科目
            
            ValidatorUtil.CheckCid(RetailBillEntity.ARAPACID,RetailBillEntity.SID,RetailBillEntity.CID);

            // The date check receives the draft flag and bill type, so drafts and posted bills can
            // be judged differently.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(RetailBillEntity.SID, false, RetailBillEntity.BillDate, RetailBillEntity.Draft, RetailBillEntity.BillType); //验证单据日期
            
            // 检查整单折扣
            ValidatorUtil.CheckDiscount(RetailBillEntity.BillType, RetailBillEntity.Discount);
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>        
        /// <param name="IsCruxDataModify">是否是关键字段</param>
        /// <param name="IsPreSaveCheck">是否预保存检查</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The minimum-discount confirmation comes first, so it can appear before any hard row
            // error.
            CheckBuyOrSaleMinDiscount();// 销售最低折扣校验
            // Gift, quantity, sign and zero-consistency rules for every row.
            CheckCommonDetails(); // 单据通用分录验证
            
             // Serial numbers are checked one row at a time through the shared helper.
             CheckSeriaDetails(); // 序列验证 
             // Price limits can raise per-row confirmations tied to CheckIndex.
             CheckPrice(); // 价格验证(限价验证)
            // Stock alarms are raised only for posted bills and only when CheckIndex is -1.
            CheckStockQty(); // 库存量验证

            //验证虚库
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)RetailBillEntity.BillType).ToString())  && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(RetailBillEntity.Draft)).ToString()) && RetailBillEntity.Details != null && RetailBillEntity.Details.Count > 0 && !RetailBillEntity.SkipVirtualStock)
            {
                // Reached only when virtual stock is on, this bill type's number is in the comma
                // list VirtualStockBillType, and DraftPosting holds "1" for a posted bill or "0"
                // for a draft (the draft flag is negated and then turned into an int). The bill
                // must also have rows and must not have SkipVirtualStock set.
                var objList = new List<VirtualStockEntity>();
                foreach (var item in RetailBillEntity.Details)
                {
                    // Each row adds one entry built from its warehouse, product, batch, cargo
                    // space, quantity and units, with -1 as the last argument.
                    ValidatorUtil.AppendVirtualToTable(objList, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                }
                // The bill id is passed along with the rows.
                ValidatorUtil.CheckVirtualStock(RetailBillEntity.BillNumberId, (int)RetailBillEntity.BillType, objList);
            }
        }

        /// <summary>
        /// 单据尾验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否是关键字段</param>
        /// <param name="IsPreSaveCheck">是否预保存检查</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Checks the preference amounts together with the bill's maker.
            ValidatorUtil.CheckPreferenceMoney(RetailBillEntity.PreferenceMoney, RetailBillEntity.NPreferenceMoney, RetailBillEntity.Maker); // 卖单（零售单）优惠金额数据
            // Enforces the sign rules between the bill total and the cash received.
            CheckOutOfPayMoney(); //验证输入合计金额是否小于收现合计金额
            // Checks the rate against both the plain and N-prefixed totals and cash amounts.
            ValidatorUtil.CheckRate(RetailBillEntity.Rate, RetailBillEntity.TotalMoney, RetailBillEntity.NTotalMoney, RetailBillEntity.TotalInMoney, RetailBillEntity.NTotalInMoney);
            //卡是否过期
            VipValidation();
            // A CheckIndex of -999 turns off the cash-shortfall prompt, and -999 is also the skip
            // index that prompt carries.
            if (RetailBillEntity.CheckIndex != -999) // 是否优化操作
            {
                // Example: NTotalMoney 100, NPreferenceMoney 10 and NTotalInMoney 85 gives 85 <
                // 90, so the "cash received is short" confirmation is raised.
                if (RetailBillEntity.NTotalInMoney < RetailBillEntity.NTotalMoney - RetailBillEntity.NPreferenceMoney) BillHandleResultException.ThrowConfirmWithSkip(true, "收现金额不足\n\n", TelriDor.Web.Core.Billings.MsgType.WithBillConfirm, -999);
            }
            
        }

        /// <summary>
        /// 单据保存前的校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Passes false and the skip index -999 along with the bill's date, type and branch.
            ValidatorUtil.BeforeSaveIndexValidate(RetailBillEntity.BillDate, RetailBillEntity.BillType, RetailBillEntity.SID, false, -999);
        }
        #endregion

        #region 其它过滤器
        /// <summary>
        /// 通过检后执行的数据校验
        /// </summary>
        public void PassProcessValidation()
        {
            // When codes are created at time "2", the uniqueness check runs here with the confirm
            // variant, whether or not the bill is a draft and whatever IfBillCode says.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
            }

            // The member-card checks run again only when neither retail-bill limit flag is set.
            if (!LimitSetting.LIMIT_RETAIL_BILL && !LimitSetting.LIMIT_RETAIL_MODIFY)
            {
                VipValidation();
            }
        }

        /// <summary>
        /// 会员卡校验
        /// </summary>
        public void VipValidation()
        {
            // Checks whether the card may be used in this branch, whether the payment account is a
            // system base account, whether the card is valid on the bill date, and the
            // stored-value payment, in that order.
            ValidatorUtil.CheckVipApplyStype(RetailBillEntity.VipId, RetailBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(RetailBillEntity.MultAType, RetailBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(RetailBillEntity.VipId, RetailBillEntity.BillDate);
            // Checks the stored-value payment using the cash received, the payment account type,
            // the AID and the branch.
            ValidatorUtil.CheckVipCz(true, RetailBillEntity.NTotalInMoney, RetailBillEntity.MultAType, RetailBillEntity.AID, RetailBillEntity.SID);
        }

        /// <summary>
        /// 促销预过滤器
        /// </summary>
        public void DoPromoCheckFilter()
        {
            // Header fields are checked before rows, and the first missing value stops the check.
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }


        /// <summary>
        /// 促销预过滤器头部校验
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            // An id of 0 counts as not filled in.
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(RetailBillEntity.BillCode), "单据编号不能为空！");
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(RetailBillEntity.BillDate), "单据日期不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.SID == 0, "分支机构不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.DID == 0, "部门不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.EID == 0, "经手人不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.DealBID == 0, "往来单位不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.BID == 0, "结算单位不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.KOutID == 0, "出库仓库不能为空！");
        }

        /// <summary>
        /// 促销预过滤器器身检验
        /// </summary>
        public void doPromoBillDetailCheck()
        {
            // A bill with no rows fails before the loop starts.
            BillHandleResultException.ThrowError(RetailBillEntity.Details.Count == 0, "没有填写出库商品！");
            foreach (var item in RetailBillEntity.Details)
            {
                // Row numbers are shown 1-based: a __RowIndex of 0 appears as row 1.
                string s = string.Format("第{0}行商品没有填写", item.__RowIndex + 1);

                BillHandleResultException.ThrowError(string.IsNullOrEmpty(item.FullName), s + "商品！");
                BillHandleResultException.ThrowError(item.KID == 0, s + "仓库！");
                BillHandleResultException.ThrowError(item.Qty == 0, s + "数量！");
                BillHandleResultException.ThrowError(item.Price == 0, s + "单价！");
                // A discount of 0 passes; only negative values fail.
                BillHandleResultException.ThrowError(item.Discount < 0, s + "扣率,且系统要求大于等于0！");
                BillHandleResultException.ThrowError(item.FloatQty == 0, s + "浮动单位数量！");
                BillHandleResultException.ThrowError(item.FloatUnitRate == 0, s + "浮动单位换算率！");
                // Remarks longer than 255 characters fail.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(item.Remarks) && item.Remarks.Length > 255, s + "或者明细备注超过长度！");
                if (UserConfigSetting.mngcargospace)
                {
                    BillHandleResultException.ThrowError(item.CargoID == 0, s + "出库货位！");
                }
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(item.GoodsNumber), s + "批号！");
                }
                if (UserConfigSetting.mngSerial && item.IfSerial == 1)
                {
                    // Serials are joined with the 'я' separator. For example "S1яS2яS3" counts as
                    // 3 and must equal Qty 3. An empty Serial counts as 0.
                    var snnum = !string.IsNullOrEmpty(item.Serial) ? item.Serial.Split('я').Length : 0;
                    BillHandleResultException.ThrowError(item.Qty != snnum, string.Format("第{0}行商品的序列号必须和数量相等！", item.__RowIndex + 1));
                }
                if (UserConfigSetting.IsFreeItem)
                {
                    if (item.ItemID == 0)
                    {
                        // A row without a free item fails only when PayTag is null or empty; any
                        // non-empty PayTag, including "0", passes.
                        BillHandleResultException.ThrowError(string.IsNullOrEmpty(RetailBillEntity.PayTag) && RetailBillEntity.PayTag != "0", s + "自由项！");
                    }
                }
            }
        }

        /// <summary>
        /// 验证虚库
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // Uses the same conditions and row list as the virtual-stock check in
            // CheckBillDetails, but calls the after-save check.
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)RetailBillEntity.BillType).ToString())  && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(RetailBillEntity.Draft)).ToString()) && RetailBillEntity.Details != null && RetailBillEntity.Details.Count > 0 && !RetailBillEntity.SkipVirtualStock)
            {
                var objList = new List<VirtualStockEntity>();
                foreach (var item in RetailBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(objList, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                }
                ValidatorUtil.CheckVirtualStockAfterSave(RetailBillEntity.BillNumberId, (int)RetailBillEntity.BillType, objList);
            }
        }
        #endregion
        #region 子单元
        /// <summary>
        /// 验证输入合计金额是否小于收现合计金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // A total of zero or more means cash received cannot be negative.
            if (RetailBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(RetailBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
            }
            else
            {
                // A negative total means cash received cannot be positive.
                BillHandleResultException.ThrowError(RetailBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                // For a negative bill, a refund larger than the bill also fails. Example: total
                // -100, cash -120, preference 0 gives -100 + 120 = 20 > 0, so it throws. Cash -80
                // gives -20, so it passes.
                if (RetailBillEntity.NTotalMoney - RetailBillEntity.NTotalInMoney - RetailBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 销售最低折扣校验
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
           // Type 2 asks for the employee's sales discount floor.
           int sgtype = 2; //零售单进行校验销售的折扣
            decimal mindiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, sgtype);
            // A floor of 0 skips the check entirely.
            if (mindiscount != 0)
            {
                DataTable dt = ValidatorUtil.CreateMinDiscountTable();
                for (int i = 0; i < RetailBillEntity.Details.Count; i++)
                {
                    RetailBillDetailEntity detailRow = RetailBillEntity.Details[i];
                    // Rows whose price came from member, promotion, tracking or advanced pricing
                    // are exempt.
                    if (detailRow.PriceSource == "会员折扣" || detailRow.PriceSource == "会员价格" || detailRow.PriceSource == "促销活动" || detailRow.PriceSource == "简易促销" || detailRow.PriceSource == "价格跟踪" || detailRow.PriceSource.Contains("高级价格") || detailRow.PriceSource.Contains("最近价跟踪")) continue;
                    // Example: a floor of 0.8 and a row discount of 0.75 adds the row, unless it
                    // is an automatic promotion item.
                    if (detailRow.Discount < mindiscount && !detailRow.IfPromotion)//过滤限时/换购自动赠品
                    {
                        DataRow newRow = dt.NewRow();
                        newRow["RowIndex"] = detailRow.__RowIndex + 1;
                        newRow["PtypeCode"] = detailRow.UserCode;
                        newRow["PtypeFullName"] = detailRow.FullName;
                        newRow["MinDiscount"] = DigitConfigSetting.FormaDigit(mindiscount, DigitType.Discount);
                        newRow["Discount"] = DigitConfigSetting.FormaDigit(detailRow.Discount, DigitType.Discount);
                        dt.Rows.Add(newRow);
                    }
                }
                if (dt.Rows.Count > 0)
                {
                    // All rows under the floor are gathered into one table and shown in a single
                    // confirmation.
                    BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", TelriDor.Web.Core.Billings.MsgType.WithMinDiscountConfirm, dt);
                }
            }
        }

        /// <summary>
        /// 单据通用分录验证
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (RetailBillDetailEntity detailRow in RetailBillEntity.Details)
            {
                // 检查商品是否允许赠送
                if (Convert.ToBoolean(detailRow.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    // Gift rows fail when the gift-input permission is missing.
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detailRow.__RowIndex + 1));
                }

                // A non-gift row fails if any of its six N-prefixed prices or totals is zero,
                // unless zero prices are permitted.
                if (!Convert.ToBoolean(detailRow.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (detailRow.NMPrice == 0 || detailRow.NTotal == 0 || detailRow.NDiscountTotal == 0 || detailRow.NMDiscountPrice == 0 || detailRow.NMTaxPrice == 0 || detailRow.NTaxTotal == 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detailRow.__RowIndex + 1));
                }

               // 此处不需要管销售还是销售退货
                BillHandleResultException.ThrowError(detailRow.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detailRow.__RowIndex + 1));
                   
                // A negative discount is caught here, so the else branch below only ever sees a
                // discount of 0.
                if (detailRow.Total < 0 || detailRow.Discount < 0 || detailRow.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detailRow.__RowIndex + 1));
                }
                if (detailRow.Price < 0 || detailRow.DiscountPrice < 0 || detailRow.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detailRow.__RowIndex + 1));
                }

                // With a discount above 0, total, discounted total and tax total must be all zero
                // or all non-zero. Example: 100, 0 and 113 is a mix and throws. The three prices
                // follow the same rule.
                if (detailRow.Discount > 0)
                {
                    if ((detailRow.Total == 0 || detailRow.DiscountTotal == 0 || detailRow.TaxTotal == 0) && (detailRow.Total != 0 || detailRow.DiscountTotal != 0 || detailRow.TaxTotal != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detailRow.__RowIndex + 1));
                    }
                    if ((detailRow.Price == 0 || detailRow.DiscountPrice == 0 || detailRow.TaxPrice == 0) && (detailRow.Price != 0 || detailRow.DiscountPrice != 0 || detailRow.TaxPrice != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detailRow.__RowIndex + 1));
                    }
                }
                else
                {
                    // With no discount, only the discounted and tax-inclusive pairs must agree, so
                    // a non-zero Total with both of them zero passes.
                    if ((detailRow.DiscountTotal == 0 || detailRow.TaxTotal == 0) && (detailRow.DiscountTotal != 0 || detailRow.TaxTotal != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detailRow.__RowIndex + 1));
                    }
                    if ((detailRow.DiscountPrice == 0 || detailRow.TaxPrice == 0) && (detailRow.DiscountPrice != 0 || detailRow.TaxPrice != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detailRow.__RowIndex + 1));
                    }
                }
                // The shared amount check runs last for each row.
                ValidatorUtil.CheckBuyAndSaleAmountValidator<RetailBillDetailEntity>(detailRow, true);
            }
        }
        
        /// <summary>
        /// 价格验证(限价验证)
        /// </summary>
        private void CheckPrice()
        {
            decimal cost = 0;
            decimal price = 0;
            string strCostPrice = string.Empty;
            string strRecPrice = string.Empty;
            // Reads which price column limits sales from the price-name setting chosen by
            // ControlSalePrice, aliasing its fields into PriceEntity.
            PriceEntity priceWay = IDbContext.QueryFirstOrDefault<PriceEntity>("select FiledName as DataField,SetName as Name,LimitValue from Bas_PriceNameSet where ID=@ID  ", new { ID = UserConfigSetting.ControlSalePrice }, IDbContext.Transaction);
            // With no setting row, the limit falls back to the LowSalePrice column.
            if (priceWay == null) priceWay = new PriceEntity() { DataField = "LowSalePrice", Name = "最低售价", Limit = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE, LimitValue = 4031 };
            // The permission flag is always reread from LimitValue, replacing any Limit set above.
            priceWay.Limit = LimitSetting.GetValue(priceWay.LimitValue);//根据权限键获取允许查看标志
            // The column name is put into SQL text, so it is bracket-quoted first.
            string priceField = QuoteColumnName(priceWay.DataField);
            // Cost and recommended prices are masked with "****" when the user may not view them.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE) strCostPrice = "****";
            if (!LimitSetting.LIMIT_CHECKRECPRICE) strRecPrice = "****";
            for (int i = 0; i < RetailBillEntity.Details.Count; i++)
            {
                bool ifuid = true;
                RetailBillDetailEntity detailRow = RetailBillEntity.Details[i];
                // Costing method 3 uses the row's own cost. Any other method uses the stock
                // average SUM(CostTotal)/SUM(QTY) for the product and warehouse. Example: 500 over
                // 50 gives 10, and a zero quantity gives NULL, which becomes 0.
                if (detailRow.CostingMethod != 3)
                {
                    dynamic objCost = IDbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = detailRow.PID, KID = detailRow.KID }, IDbContext.Transaction);
                    // No stock row gives a cost of 0.
                    if (objCost == null) cost = 0;
                    else cost = (decimal)objCost.CostPrice;
                }
                else cost = detailRow.GoodsCostPrice;

                /*----------成本价---------------*/
                if (!RetailBillEntity.Draft && !detailRow.IsGift)
                {
                    // Only posted, non-gift rows are checked against cost.
                    ValidatorUtil.ValidLowerCostPrice(detailRow.IsGift, detailRow.GoodsCostPrice, detailRow.DiscountPrice, detailRow.PID, detailRow.KID, detailRow.FullName, detailRow.CostingMethod, cost, "过账"); // 过账验证
                }

                /*-------------限价------------------*/
                if (UserConfigSetting.LowSalePriceCheck != 1)
                {
                    // A true pricetype on the branch switches the lookup to the per-branch price
                    // table.
                    bool ifServiceWorkShop = false;
                    dynamic stype = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = RetailBillEntity.SID }, IDbContext.Transaction);
                    if(stype != null)
                    {
                        ifServiceWorkShop = Convert.ToBoolean(stype.pricetype);
                    }
                    
                    // The first query reads the base-unit row, the second the row for the bill
                    // unit.
                    string sql = "select TOP 1 " + priceField + " as lowsaleprice from (SELECT *,recamgstypesaleprice as recsaleprice FROM bas_ptype_price) t where PID=@PID and IsBaseUnitID=1";
                    string sql2 = "select TOP 1 " + priceField + " as lowsaleprice from (SELECT *,recamgstypesaleprice as recsaleprice FROM bas_ptype_price) t where PID=@PID and UID=@UID";
                    if (ifServiceWorkShop)
                    {
                        sql = "select TOP 1 " + priceField + " as lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                        sql2 = "select TOP 1 " + priceField + " as lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and UID=@UID";
                    }
                    // The unit query always runs first. When MUID is 0, it is replaced by the
                    // base-unit query and ifuid becomes false.
                    dynamic objLowSalePrice = IDbContext.QueryFirstOrDefault(sql2, new { PID = detailRow.PID, SID = RetailBillEntity.SID, UID = detailRow.MUID }, IDbContext.Transaction);
                    if (detailRow.MUID == 0)
                    {
                        ifuid = false;
                        objLowSalePrice = IDbContext.QueryFirstOrDefault(sql, new { PID = detailRow.PID, SID = RetailBillEntity.SID }, IDbContext.Transaction);
                    }
                    // A missing row or a NULL column gives a limit price of 0.
                    if (objLowSalePrice == null) price = 0;
                    else price = objLowSalePrice.lowsaleprice ?? 0;
                }
                // The limit price is shown only when the default low-price permission is granted.
                string sPantypeLowSalePrice = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    sPantypeLowSalePrice = "****";
                }

                if (sPantypeLowSalePrice != "****")
                {
                    sPantypeLowSalePrice = price.ToPriceDisplay();
                }

                // Cost is shown in the bill unit. Example: cost 10 per base unit with MUnitRate 12
                // shows 120.
                if (strCostPrice != "****") strCostPrice = (cost * detailRow.MUnitRate).ToPrice().ToPriceDisplay();
                // Only rows after CheckIndex are prompted. Example: CheckIndex 2 checks rows 3 and
                // later. -999 turns the prompts off, and each prompt carries its own row index i.
                if (RetailBillEntity.CheckIndex < i && RetailBillEntity.CheckIndex != -999)
                {
                    string MsgText = "";
                    string MsgTxt = "";
                    // LowControlPrice 0 compares the sale price, 1 the discounted price, and
                    // anything else the tax-inclusive price.
                    decimal nprice = UserConfigSetting.LowControlPrice == 0 ? detailRow.Price : UserConfigSetting.LowControlPrice == 1 ? detailRow.DiscountPrice : detailRow.TaxPrice;
                    decimal mprice = UserConfigSetting.LowControlPrice == 0 ? detailRow.MPrice : UserConfigSetting.LowControlPrice == 1 ? detailRow.MDiscountPrice : detailRow.MTaxPrice;
                    string strPrice = string.Empty;
                    if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                    {
                        strPrice = "****";
                    }
                    else
                    {
                        strPrice = detailRow.UID == detailRow.MUID ? nprice.ToPriceDisplay() : mprice.ToPriceDisplay();
                    }

                    if (UserConfigSetting.LowSalePriceCheck != 1)
                    {
                        // The unit-level price is compared when a unit was found, and the base
                        // price when MUID was 0.
                        if ((ifuid ? mprice : nprice) < price)
                        {
                            if (!detailRow.IfPromotion && !detailRow.IsGift) //过滤限时/换购自动赠品
                                MsgTxt += string.Format("◆ {2}（ {0}  元）低于"+ priceWay.Name + "（ {1}  元）！\n\n", LimitSetting.LIMIT_CHECKSALEPRICE ? (ifuid ? mprice : nprice).ToString() : "****", sPantypeLowSalePrice, UserConfigSetting.LowControlPrice == 0 ? "销售单价" : UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                        }
                    }
                    // LowSalePriceCheck 4 makes a price under the limit a hard error.
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(MsgTxt) && UserConfigSetting.LowSalePriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detailRow.__RowIndex + 1, detailRow.FullName, MsgTxt));
                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(detailRow.PID)))
                    {
                        if (cost < 0)
                        {
                            // A draft under costing method 3 whose cost is exactly -1 adds no
                            // warning.
                            if (RetailBillEntity.Draft && (UserConfigSetting.Costing == 3 || detailRow.CostingMethod == 3) && cost == -1)
                                MsgText += string.Empty;
                            else if (UserConfigSetting.SaleCostPriceUnderZeroAert) MsgText += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", strCostPrice);
                        }
                    }
                    bool AlertSalePriceUnderGoodsStocksValue = false;

                    // 库存量不足
                    string AlertSalePriceUnderGoodsStocksMsg = "";

                    if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
                    {
                        // The helper sets the ref flag, and its message is used only when that
                        // flag comes back true.
                        AlertSalePriceUnderGoodsStocksMsg = ValidatorUtil.CheckUnderGoodsStocks(detailRow.CostingMethod, false, detailRow.PID, detailRow.KID, detailRow.Qty, ref AlertSalePriceUnderGoodsStocksValue);
                    }
                    // The messages are combined in order: below-limit price, negative cost, then
                    // stock shortfall.
                    var straler = MsgTxt + MsgText + (AlertSalePriceUnderGoodsStocksValue ? AlertSalePriceUnderGoodsStocksMsg : string.Empty);
                    // In mode 3 a below-limit price is raised with the error message type, before
                    // the general confirmation on the next line.
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(MsgTxt) && UserConfigSetting.LowSalePriceCheck == 3, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detailRow.__RowIndex + 1, detailRow.FullName, straler), TelriDor.Web.Core.Billings.MsgType.WithError, i);
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(straler), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detailRow.__RowIndex + 1, detailRow.FullName, straler), TelriDor.Web.Core.Billings.MsgType.WithBillConfirm, i);
                }
                // Non-gift rows with a zero price fail unless zero prices are permitted.
                // Zero-quantity rows are exempt only when NoNeedQtySave is on.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (detailRow.Qty != 0 || !UserConfigSetting.NoNeedQtySave))
                {
                    BillHandleResultException.ThrowError(!detailRow.IsGift && detailRow.NPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }

        /// <summary>
        /// 转义SQL列名
        /// </summary>
        /// <param name="columnName">列名</param>
        private static string QuoteColumnName(string columnName)
        {
            // Null or empty names come back unchanged.
            if (string.IsNullOrEmpty(columnName)) return columnName;
            // Closing brackets are doubled. Example: "Low]Price" becomes "[Low]]Price]".
            return "[" + columnName.Replace("]", "]]") + "]";
        }
        
        /// <summary>
        /// 库存量验证
        /// </summary>
        private void CheckStockQty()
        {
            // Drafts are not checked against stock alarms.
            if (!RetailBillEntity.Draft)
            {
                List<StockAlarmEntity> objList = new List<StockAlarmEntity>();
                foreach (RetailBillDetailEntity detailRow in RetailBillEntity.Details)
                {
                    objList.Add(new StockAlarmEntity()
                    {
                        PID = detailRow.PID,
                        KID = detailRow.KID,
                        Qty = detailRow.Qty,
                        RowIndex = detailRow.__RowIndex,
                        FullName = detailRow.FullName,
                        UserCode = detailRow.UserCode
                    });
                }
                // The whole bill's quantities are checked in one call.
                var getStockAlarmEx = ValidatorUtil.GetStockAlarmExList(0, RetailBillEntity.BillNumberId, RetailBillEntity.BillType, objList, 1);
                // The alarm table is shown only when CheckIndex is -1, with -999 as the skip
                // index.
                if (getStockAlarmEx != null && getStockAlarmEx.Count > 0 && RetailBillEntity.CheckIndex == -1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, TelriDor.Web.Core.Billings.MsgType.WithAlarmStock, getStockAlarmEx.ToDataTable<StockAlarmEntity>(), -999);
                }
            }
        }

        /// <summary>
        /// 序列验证
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isconvert = false;
            foreach (RetailBillDetailEntity detailRow in RetailBillEntity.Details)
            {
                // isconvert is true only when the bill unit equals the base unit.
                isconvert = true;
                if (detailRow.MUID != detailRow.UID)
                {
                    isconvert = false;
                }
                ValidatorUtil.CheckSeriaDetails(false, RetailBillEntity.Draft, RetailBillEntity.BillType, detailRow.PID, detailRow.FullName, detailRow.Serial, detailRow.__RowIndex, isconvert, detailRow.Qty);
            }
        }

        /// <summary>
        /// 成本价验证
        /// </summary>
        private void ValidateCostPrice()
        {
            // Nothing runs when the bill sets SkipCostPrice.
            if (!RetailBillEntity.SkipCostPrice)
            {
                // 先验证批次成本
                if (UserConfigSetting.Costing == 4)
                {
                    List<CostPriceEntity> costPriceEntity = new List<CostPriceEntity>();
                    foreach (RetailBillDetailEntity detailRow in RetailBillEntity.Details)
                    {
                        // Under costing 4, only rows without an entered cost, using method 0 or 2,
                        // are collected, and only when PromotCost is non-zero.
                        if (!detailRow.IsInputCostPrice && (detailRow.CostingMethod == 0 || detailRow.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceEntity, detailRow.KID, detailRow.PID, detailRow.ProduceDate, detailRow.ValidDate, detailRow.ItemID, detailRow.GoodsNumber, detailRow.CargoID, 1);
                        }
                    }
                    // This call runs even when no rows were collected.
                    ValidatorUtil.ValidateCostPrice(costPriceEntity, RetailBillEntity.BillNumberId, RetailBillEntity.BillType, RetailBillEntity.SID, RetailBillEntity.BillDate);
                }
                // 存在成本核算数据
                else if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2) && UserConfigSetting.PromotCost != 0 && RetailBillEntity.Details != null && RetailBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceEntity = new List<CostPriceEntity>();
                    foreach (RetailBillDetailEntity detailRow in RetailBillEntity.Details)
                    {
                        if (!detailRow.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceEntity, detailRow.KID, detailRow.PID, detailRow.ProduceDate, detailRow.ValidDate, detailRow.ItemID, detailRow.GoodsNumber, detailRow.CargoID, 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPriceEntity, RetailBillEntity.BillNumberId, RetailBillEntity.BillType, RetailBillEntity.SID, RetailBillEntity.BillDate);
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds the limiting price setting: DataField is the column read in CheckPrice, Name
        /// appears in messages, LimitValue is the permission key, and Limit is the flag read
        /// through that key.
        /// </summary>
        protected class PriceEntity
        {
            public string DataField { get; set; }
            public string Name { get; set; }
            public bool Limit { get; set; }
            public int LimitValue { get; set; }
        }
    }
}

/*
 * Checks a buy-request bill and its detail rows before save, and re-checks the bill code at pass
 * time, raising BillHandleResultException when a check fails. ProcessValidation runs the header
 * checks first: account, bill code, discount, bill date, stop state and stored detail flags. It
 * then runs the detail checks: the employee's minimum discount, arithmetic tolerances, source
 * orders, and stored rows that may not be removed. A final pre-save index check comes last. The
 * checks share the injected db context and its transaction, the entity under validation, and one
 * CommonDomainValidator built on that same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;

using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Validation
{
    /// <summary>
    /// 请购单验证器
    /// </summary>
    public class BuyRequestBillDomainValidator : IBuyRequestBillDomainValidator
    {
        /// <summary>
        /// 数据上下文
        /// </summary>
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }

        /// <summary>
        /// 请购单
        /// </summary>
        protected BuyRequestBillEntity BuyRequestBillEntity { get; set; }
        /// <summary>
        /// Shared helper for the checks common to bills, created once per validator from the same
        /// db context.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyRequestBillDomainValidator(TelriDor.DbConnection.IDbContext dbContext, BuyRequestBillEntity buyRequestBillEntity)
        {
            this.IDbContext = dbContext;
            this.BuyRequestBillEntity = buyRequestBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// Order matters: header checks run before detail checks, and the pre-save index check runs
        /// last. The first failing check throws, so later checks never run.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);

            BeforeSaveIndexValidate();
        }

        #region 单据验证

        /// <summary>
        /// 验证指针
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs before any bill-code or date check.
            ValidatorUtil.CheckValidateAccount();

            // Duplicate bill codes are only checked when repeats are disallowed. If
            // AlertBillCodeRepeat is set, IfBillCode chooses between the plain check and the
            // confirm check. Otherwise the auto variant runs; the else-if below is simply the
            // negation of the first test.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode, BuyRequestBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode, BuyRequestBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode, BuyRequestBillEntity.BillNumberId);
                }
            }

            ValidatorUtil.CheckDiscount(BuyRequestBillEntity.BillType, BuyRequestBillEntity.Discount);

            // Date check with fixed flags and zero for the last argument, keyed by the bill's SID,
            // date and type.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyRequestBillEntity.SID, false, BuyRequestBillEntity.BillDate, false, BuyRequestBillEntity.BillType, 0);

            // The stop check runs before the state check, so a stopped or deleted bill reports
            // that first.
            CheckStopIndex();
            CheckBillStateChange();
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckDetailsRefer();
            // Only a bill already stored (BillNumberId > 0) can have stored detail rows that the
            // current detail list might drop.
            if (BuyRequestBillEntity.BillNumberId > 0)
            {
                CheckDeleteDetails();
            }
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }

        /// <summary>
        /// 保存之前的验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Delegates to the shared helper with the bill date, type, SID and BillNumberId; the
            // other two arguments are fixed.
            ValidatorUtil.BeforeModifySaveIndexValidate(BuyRequestBillEntity.BillDate, BuyRequestBillEntity.BillType, BuyRequestBillEntity.SID, false, -999, BuyRequestBillEntity.BillNumberId);
        }

        #endregion
        /// <summary>
        /// 审核之前验证
        /// </summary>
        public void PassProcessValidation()
        {
            // At pass time the bill code is re-checked with confirmation only when
            // BillCodeCreateTime equals "2" and repeated codes are disallowed.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode, BuyRequestBillEntity.BillNumberId);
            }
        }
        /// <summary>
        /// 反审核之前验证
        /// </summary>
        public void BeforeProcessAuditValidation()
        {
        }

        /// <summary>
        /// 检验明细中的折扣是否小于当前职员允许的最小折扣
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // A fixed type id of 1 is passed to the per-employee minimum-discount lookup for the
            // current session employee.
            int typeid = 1;
            decimal typediscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, typeid);

            // A minimum of zero means no limit applies, so the table is never built.
            if (typediscount == 0)
            {
                return;
            }

            DataTable dt = ValidatorUtil.CreateMinDiscountTable();

            for (int index = 0; index < BuyRequestBillEntity.Details.Count; index++)
            {
                BuyRequestBillDetailEntity detail = BuyRequestBillEntity.Details[index];

                // Every row below the minimum is collected rather than stopping at the first.
                // Example: minimum 0.9, rows with discounts 0.95 and 0.8 and __RowIndex 0 and 1
                // give one table row with RowIndex 2.
                if (detail.Discount < typediscount)
                {
                    DataRow dr = dt.NewRow();
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(typediscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
                    dt.Rows.Add(dr);
                }
            }

            if (dt.Rows.Count > 0)
            {
                // This raises a confirmation carrying the table of offending rows, not a hard
                // error.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// 检查明细的数量、金额、价格及税额是否合法
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (var detail in BuyRequestBillEntity.Details)
            {
                // Quantity must be strictly positive; a zero quantity fails here before any
                // tolerance check.
                BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));

                if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                // Each tolerance check allows a difference up to BillMoneyBalance percent of the
                // computed product. Example: MQty 10 × MDiscountPrice 5 = 50 with a balance of 1
                // allows 0.5, so a DiscountTotal of 50.6 fails. If the product is zero the
                // allowance is zero, and the stored total must also be exactly zero.
                if (detail.MQty * detail.MDiscountPrice * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(detail.MQty * detail.MDiscountPrice - detail.DiscountTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币采购单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // Same test on the base-unit quantity and discounted price against the same
                // DiscountTotal, so both units must agree with one amount.
                if (detail.Qty * detail.DiscountPrice * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(detail.Qty * detail.DiscountPrice - detail.DiscountTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // Repeats the tolerance test for undiscounted price against Total, in both units.
                if (detail.MQty * detail.MPrice * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(detail.MQty * detail.MPrice - detail.Total))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币采购单位（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                if (detail.Qty * detail.Price * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(detail.Qty * detail.Price - detail.Total))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // Repeats it for tax-inclusive price against TaxTotal, in both units.
                if (detail.MQty * detail.MTaxPrice * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(detail.MQty * detail.MTaxPrice - detail.TaxTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币采购单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                if (detail.Qty * detail.TaxPrice * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(detail.Qty * detail.TaxPrice - detail.TaxTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // Discount is treated as a multiplier with its own BillPriceBalance percentage.
                // Example: Total 100 × Discount 0.9 = 90 is compared with DiscountTotal.
                if (detail.Total * detail.Discount * UserConfigSetting.BillPriceBalance / 100 < Math.Abs(detail.Total * detail.Discount - detail.DiscountTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（金额×扣率）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillPriceBalance));
                }

                // Tax is a percentage. Example: DiscountTotal 90 with Tax 13 expects a TaxTotal
                // near 90 × 1.13 = 101.7.
                if (detail.DiscountTotal * (1 + detail.Tax / 100) * UserConfigSetting.BillPriceBalance / 100 < Math.Abs(detail.DiscountTotal * (1 + detail.Tax / 100) - detail.TaxTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（折后金额×税率）与含税金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillPriceBalance));
                }

                // Absolute tolerance of 0.5 on the tax amount. Example: 90 × 13 / 100 = 11.7, so
                // any TaxMoney from 11.2 to 12.2 passes.
                if (Math.Abs(detail.TaxMoney - detail.DiscountTotal * detail.Tax / 100) > 0.5m)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", detail.__RowIndex + 1));
                }

                // TaxTotal minus DiscountTotal must match TaxMoney within BillTaxTotalBalance, an
                // absolute amount rather than a percentage.
                if (Math.Abs(detail.TaxTotal - detail.DiscountTotal - detail.TaxMoney) > UserConfigSetting.BillTaxTotalBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillTaxTotalBalance));
                }
            }
        }

        /// <summary>
        /// 判断明细是否存在源头订单
        /// 如果不存在，则无需校验
        /// 如果存在，需要检查源头订单是否存在且未被中止
        /// </summary>
        private void CheckDetailsRefer()
        {
            // A detail counts as referencing a source order only when all three source fields are
            // nonzero.
            if (BuyRequestBillEntity.Details.Any(a => a.FromBillID != 0 && a.FromBillType != 0 && a.FromBillNumberID != 0))
            {
                // Ids are made distinct so the row count returned by the query can be compared
                // directly with the number of referenced ids.
                List<int> billids = BuyRequestBillEntity.Details.Where(a => a.FromBillID != 0 && a.FromBillType != 0 && a.FromBillNumberID != 0).Select(a => a.FromBillID).Distinct().ToList();

                // The comma-joined ids are split by f_split; only rows with billtype 300 that are
                // not stopped come back.
                string sql = @"select Id from Bill_OrderBill where id in (select a from dbo.f_split(@billnumberids,',')) and billtype=300 and isstop=0;";

                var sqlparameters = new SqlDbParameters();
                sqlparameters.Add("@billnumberids", string.Join(",", billids));

                var rs = IDbContext.Query<int>(sql, sqlparameters, IDbContext.Transaction);
                // Fewer rows than ids means at least one source is gone or stopped. The first
                // missing id is found with Except, and the message reports the 1-based row of the
                // first detail that references it.
                if (rs.Count() < billids.Count)
                {
                    string msg = "单据第 [{0}] 行商品引用的订单记录已被删除或中止，请确认后重试！";
                    var exitsles = billids.Except(rs).FirstOrDefault();
                    var exitDetail = BuyRequestBillEntity.Details.Where(a => a.FromBillID == exitsles).FirstOrDefault();
                    BillHandleResultException.ThrowError(true, string.Format(msg, exitDetail?.__RowIndex + 1));
                }
            }
        }

        /// <summary>
        /// 删除的明细不能被引用
        /// </summary>
        private void CheckDeleteDetails()
        {

            // Reads the stored detail rows of this bill with their stop and reference flags,
            // inside the current transaction.
            string sql = @"select Id,IsStop,IsAsk,IsBuy,IsOrder from dbo.Bill_BuyRequestBill where billnumberid=@billnumberid and billtype=@billtype";


            SqlDbParameters sqlparameters = new SqlDbParameters();
            sqlparameters.Add("@billnumberid", BuyRequestBillEntity.BillNumberId);
            sqlparameters.Add("@billtype", BuyRequestBillEntity.BillType);
            var elements = IDbContext.Query<dynamic>(sql, sqlparameters, IDbContext.Transaction);

            //已被中止或已被引用的明细，不能删除
            if (elements.Any(a => a.IsStop == 1 || a.IsAsk == 1 || a.IsBuy == 1 || a.IsOrder == 1)
            )
            {
                // Ids of stored rows that are stopped or referenced. Except removes those still
                // present among the entity's saved details (ID > 0), and any id left over is a
                // flagged row being removed.
                var deleteeles = from a in elements
                                 where a.IsStop == 1 || a.IsAsk == 1 || a.IsBuy == 1 || a.IsOrder == 1
                                 select (long)a.Id;

                var exceptdeletes = deleteeles.Except(from a in BuyRequestBillEntity.Details
                                                      where a.ID > 0
                                                      select a.ID);
                BillHandleResultException.ThrowError(exceptdeletes.Any(), "已被引用的请购明细不能删除！请重新调用后重试！");
            }
        }
        /// <summary>
        /// 验证单据是否被中止
        /// </summary>
        private void CheckStopIndex()
        {

            // A new bill (BillNumberId 0 or less) has no index row, so it skips this check.
            if (BuyRequestBillEntity.BillNumberId > 0)
            {
                string sql = @"select IsStop from dbo.Bill_RequestIndex where billnumberid=@billnumberid and billtype=@billtype";

                var sqlparameters = new SqlDbParameters();
                sqlparameters.Add("@billnumberid", BuyRequestBillEntity.BillNumberId);
                sqlparameters.Add("@billtype", BuyRequestBillEntity.BillType);
                var element = IDbContext.QueryFirstOrDefault(sql, sqlparameters, IDbContext.Transaction);

                // No index row means the bill was deleted; a row with IsStop equal to 1 means it
                // was stopped. Either case blocks saving.
                if (element != null)
                {
                    BillHandleResultException.ThrowError(element.IsStop == 1, "该单据状态已被中止，不能保存！");
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "单据被删除或者不存在，请重新打开单据做单！");
                }


            }
        }

        /// <summary>
        /// 验证单据状态
        /// </summary>
        private void CheckBillStateChange()
        {
            // Rereads the stored detail rows to compare their flags with those the entity was
            // loaded with.
            string sql = @"select ID,IsStop,IsAsk,IsBuy,IsOrder from dbo.Bill_BuyRequestBill where billnumberid=@billnumberid and billtype=@billtype";


            SqlDbParameters sqlparameters = new SqlDbParameters();
            sqlparameters.Add("@billnumberid", BuyRequestBillEntity.BillNumberId);
            sqlparameters.Add("@billtype", BuyRequestBillEntity.BillType);
            var elements = IDbContext.Query(sql, sqlparameters, IDbContext.Transaction);
            // With no stored rows the check is skipped. Otherwise each detail with ID > 0 must
            // match a stored row with the same ID and equal IsStop, IsAsk, IsBuy and IsOrder. New
            // details (ID 0) are ignored.
            if (elements != null && elements.Any())
            {
                BillHandleResultException.ThrowError(!BuyRequestBillEntity.Details.Where(a => a.ID > 0).All(
                    a => elements.Any(b => a.ID == b.ID && b.IsStop == a.IsStop && b.IsAsk == a.IsAsk && b.IsBuy == a.IsBuy && b.IsOrder == a.IsOrder)
                    ), "该单据状态已发生改变，请重新调入单据处理");
            }
        }


    }
}

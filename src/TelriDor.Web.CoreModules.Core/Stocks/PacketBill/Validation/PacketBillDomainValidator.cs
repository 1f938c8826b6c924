/*
 * Validates a packet bill. ProcessValidation runs the header checks, then the row checks for the
 * inbound and outbound detail lists, then the end step, then a pre-save header check. Each
 * database-backed check goes to a CommonDomainValidator built on the caller's DbContext. Checks
 * made locally report failures through BillHandleResultException.ThrowError.
 * ValidateVirtualStockAfterSave builds the same virtual stock table from the outbound rows but
 * calls the after-save check. PassProcessValidation checks the bill code again at posting when
 * codes are created at that point.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation
{
    public class PacketBillDomainValidator : IPacketBillDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected PacketBillEntity PacketBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// Builds ValidatorUtil on the same DbContext it stores, so the delegated checks run
        /// against the context the caller supplies.
        /// </summary>
        public PacketBillDomainValidator(DbContext dbContext, PacketBillEntity packetBillEntity)
        {
            this.DbContext = dbContext;
            this.PacketBillEntity = packetBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }



        /// <summary>
        /// Runs the header, row, end and pre-save checks in that order for a bill that is about to
        /// be saved.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// The account check always runs first. The bill code duplicate check runs only when the
        /// configuration forbids repeated codes.
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();

            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft skips the code check when BillCodeCreateTime is "2".
                // PassProcessValidation checks the code at posting under that same setting.
                if ((this.PacketBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2") == false)
                {
                    // && binds tighter than ||, so this reads (AlertBillCodeRepeat && Draft) ||
                    // !Draft. A posted bill is always checked here; a draft is checked here only
                    // when the alert setting is on.
                    if (UserConfigSetting.AlertBillCodeRepeat == true && this.PacketBillEntity.Draft == true || this.PacketBillEntity.Draft == false)
                    {
                        // IfBillCode chooses between the plain code check and the confirm variant.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(this.PacketBillEntity.BillType, this.PacketBillEntity.BillCode, this.PacketBillEntity.BillNumberID);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(this.PacketBillEntity.BillType, this.PacketBillEntity.BillCode, this.PacketBillEntity.BillNumberID);
                        }

                    }
                    else if (UserConfigSetting.AlertBillCodeRepeat == false && PacketBillEntity.Draft == true)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(this.PacketBillEntity.BillType, this.PacketBillEntity.BillCode, this.PacketBillEntity.BillNumberID);
                    }
                }
            }

            // The bill date check runs for every bill, whatever the code settings are. The false
            // and 0 arguments are fixed.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.PacketBillEntity.SID, false, this.PacketBillEntity.BillDate, this.PacketBillEntity.Draft, this.PacketBillEntity.BillType, 0);
        }


        /// <summary>
        /// The virtual stock check covers only outbound rows. The common and serial checks cover
        /// both lists.
        /// </summary>
        public void CheckBillDetails()
        {
            //虚拟库存
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list of bill type numbers, and
                // Contains on the split array needs an exact match. With "5,7", a bill type of 7
                // matches but 70 does not.
                var billtype = UserConfigSetting.VirtualStockBillType.Split(',');
                if ((billtype.Contains(((int)PacketBillEntity.BillType).ToString())))
                {
                    //过账虚拟库存
                    var draft = Convert.ToInt32(!Convert.ToBoolean(PacketBillEntity.Draft)).ToString();
                    if ((UserConfigSetting.DraftPosting.Split(',').Contains(draft) && PacketBillEntity.DetailsOut != null && PacketBillEntity.DetailsOut.Count > 0)
                        && (PacketBillEntity.SkipVirtualStock == false))

                    {

                        List<Models.Bill.VirtualStockEntity> table = new List<Models.Bill.VirtualStockEntity>();
                        //填充表数据！
                        foreach (PacketBillDetailEntity item in PacketBillEntity.DetailsOut)
                        {
                            // A missing CargoID is sent as 0 and a missing GoodsCostPrice as -1.
                            // The last argument is always -1.
                            ValidatorUtil.AppendVirtualToTable(table,
                               item.KID,
                               item.PID,
                               item.ProduceDate,
                               item.ValidDate,
                               item.ItemID,
                               item.GoodsNumber,
                               item.CargoID.HasValue ? item.CargoID.Value : 0,
                               item.Qty,
                               item.UID,
                               item.MUID,
                               item.GoodsCostPrice.HasValue ? item.GoodsCostPrice.Value : -1,
                               -1);
                        }
                        ValidatorUtil.CheckVirtualStock(this.PacketBillEntity.BillNumberID, (int)this.PacketBillEntity.BillType, table);
                    }
                }
            }

            // The common row checks and serial checks run whether or not the virtual stock check
            // ran.
            CheckCommonDetails();

            CheckSeriaDetails();
        }

        public void CheckBillEnd()
        {
            
        }


        /// <summary>
        /// Passes the bill date, type and SID, with false and -999 as fixed arguments.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(this.PacketBillEntity.BillDate, PacketBillEntity.BillType, PacketBillEntity.SID, false, -999);
        }

        /// <summary>
        /// 过账验证
        /// </summary>
        public void PassProcessValidation()
        {
            // Mirrors the draft skip in CheckBillIndex. When codes are created at posting and
            // repeats are forbidden, the confirm variant checks the code now, whatever IfBillCode
            // says.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(this.PacketBillEntity.BillType, PacketBillEntity.BillCode, PacketBillEntity.BillNumberID);
            }
        }


        /// <summary>
        /// 修改过账时候检查现有库存数额
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // Uses the same gating and table building as CheckBillDetails. Both copies must stay
            // identical for the same rows to be checked before and after save.
            if (UserConfigSetting.isVirtualStock)
            {
                var billtype = UserConfigSetting.VirtualStockBillType.Split(',');
                if ((billtype.Contains(((int)PacketBillEntity.BillType).ToString())))
                {
                    //过账虚拟库存
                    var draft = Convert.ToInt32(!Convert.ToBoolean(PacketBillEntity.Draft)).ToString();
                    if ((UserConfigSetting.DraftPosting.Split(',').Contains(draft)
                        && this.PacketBillEntity.DetailsOut != null && this.PacketBillEntity.DetailsOut.Count > 0) && (PacketBillEntity.SkipVirtualStock == false))

                    {

                        List<Models.Bill.VirtualStockEntity> table = new List<Models.Bill.VirtualStockEntity>();
                        //填充表数据！
                        foreach (var item in PacketBillEntity.DetailsOut)
                        {
                            ValidatorUtil.AppendVirtualToTable(table,
                           item.KID,
                           item.PID,
                           item.ProduceDate,
                           item.ValidDate,
                           item.ItemID,
                           item.GoodsNumber,
                           item.CargoID.HasValue ? item.CargoID.Value : 0,
                           item.Qty,
                           item.UID,
                           item.MUID,
                           item.GoodsCostPrice.HasValue ? item.GoodsCostPrice.Value : -1,
                           -1);
                        }

                        // This is the after-save variant of CheckVirtualStock, fed the same table.
                        ValidatorUtil.CheckVirtualStockAfterSave(this.PacketBillEntity.BillNumberID, (int)this.PacketBillEntity.BillType, table);
                    }
                }
            }

        }

        /// <summary>
        /// Inbound rows need a positive quantity, a non-negative price, an amount within the
        /// configured balance, and equal unit quantities where units are single. Outbound rows need
        /// a positive quantity, a cost price under some costing methods, and the same unit rule.
        /// </summary>
        private void CheckCommonDetails()
        {

            foreach (PacketBillDetailEntity item in this.PacketBillEntity.DetailsIn)
            {
                // A null price or total counts as 0 in the balance check below.
                decimal price = item.Price ?? 0;
                decimal total = item.Total ?? 0;
                var qty = item.Qty;
                //入库
                BillHandleResultException.ThrowError(
                    item.Qty <= 0,
                    $"入库表体第{item.__RowIndex + 1}行的商品，数量不能为 0 或负数，请确认后重试！");
                // A null price is read as -1, so a missing price fails just like a negative one. A
                // price of 0 passes.
                if ((item.Price ?? -1) < 0)
                {
                    BillHandleResultException.ThrowError(
                        $"入库表体第{item.__RowIndex + 1}行的商品，商品成本单价不能为空或负数，请确认后重试！");
                }
                // The check is skipped when the total is 0, which avoids dividing by zero.
                // Otherwise it compares the percent deviation of qty×price from the total with
                // BillMoneyBalance. For example, qty 10 at price 2.05 against a total of 20 gives
                // |20.5/20 − 1| × 100 = 2.5, which fails when the balance setting is 2.
                if (total != default(decimal) && Math.Abs(qty * price / total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError($"入库表体第{item.__RowIndex + 1}行的商品，基本单位（数量×成本单价）与成本金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }
                //商品多单位
                if (!UserConfigSetting.DoubleUnit || item.MUnitRate == 1) {
                    // When double units are off or the unit rate is 1, the large-unit quantity
                    // must equal the base quantity.
                    if (item.MQty != item.Qty)
                    {
                        BillHandleResultException.ThrowError($"入库表体第{item.__RowIndex + 1}行商品【{item.FullName}】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                    }
                }
               
            }

            // The outbound rows are checked the same way, except the cost price check depends on
            // the costing method.
            foreach(var  item in this.PacketBillEntity.DetailsOut)
            {
                //出库
                BillHandleResultException.ThrowError(
                    item.Qty <= 0,
                    $"出库表体第{item.__RowIndex + 1}行的商品，数量不能为 0 或负数，请确认后重试！");
                // When the global Costing setting is 4, each row's own CostingMethod decides.
                // Otherwise the global value applies to every row.
                int costing = UserConfigSetting.Costing == 4 ? item.CostingMethod : UserConfigSetting.Costing;
                // && binds before ||. A cost price is required for costing 1, or for costing 3
                // when the bill is posted rather than a draft.
                if (costing == 1 || PacketBillEntity.Draft == false && costing == 3)//正常单据类型。装配拆卸单
                {
                    // A null cost price is read as -1, so it fails like a negative one.
                    if ((item.CostPrice ?? -1) < 0)
                    {
                        BillHandleResultException.ThrowError(
                            $"出库表体第{item.__RowIndex + 1}行的商品，商品成本单价不能为空或负数，请确认后重试！");
                    }
                }
                //商品多单位
                if (!UserConfigSetting.DoubleUnit || item.MUnitRate == 1)
                {
                    if (item.MQty != item.Qty)
                    {
                        BillHandleResultException.ThrowError($"出库表体第{item.__RowIndex + 1}行商品【{item.FullName}】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                    }
                }
            }
        }

        /// <summary>
        /// For each row, dSerial is true when MUID equals UID. Inbound and outbound rows differ
        /// only in the third-from-last flag: false for inbound and true for outbound.
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool dSerial = false;
            foreach (PacketBillDetailEntity item in PacketBillEntity.DetailsIn)
            {
                // dSerial is set again for every row, so no value carries over from the row
                // before.
                dSerial = item.MUID == item.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(false, PacketBillEntity.Draft, PacketBillEntity.BillType, item.PID, item.FullName, item.Serial 
                    , item.__RowIndex, dSerial, item.Qty, false, false, false, false);
            }

            foreach (var item in PacketBillEntity.DetailsOut)
            {
                dSerial = item.MUID == item.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(false, PacketBillEntity.Draft, PacketBillEntity.BillType, item.PID, item.FullName, item.Serial
                    , item.__RowIndex, dSerial, item.Qty, false, false, true, false);
            }
        }

        /// <summary>
        /// When Costing is 4, it collects outbound rows that have no user-entered cost and whose
        /// own method is 0 or 2, and only when PromotCost is nonzero. When Costing is 0 or 2, it
        /// needs PromotCost and some outbound rows before it collects rows with no user-entered
        /// cost.
        /// </summary>
        private void ValidateCostPrice()
        {
            //过账指定批次成本
            if (UserConfigSetting.Costing == 4)
            {
                var costPrice = new List<CostPriceEntity>();
                foreach (var item in this.PacketBillEntity.DetailsOut)
                {
                    if (item.IsInputCostPrice == false && (item.CostingMethod == 0 || item.CostingMethod == 2))
                    {
                        if (UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPrice, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, (item.CargoID.HasValue ? item.CargoID.Value : 0), 1);
                        }
                    }
                }
                // In the Costing 4 branch, ValidateCostPrice is called even when the list is
                // empty, for example when PromotCost is 0.
                ValidatorUtil.ValidateCostPrice(costPrice, this.PacketBillEntity.BillNumberID, this.PacketBillEntity.BillType, PacketBillEntity.SID, this.PacketBillEntity.BillDate);
            }
            else if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
            {
                if (UserConfigSetting.PromotCost != 0 && PacketBillEntity.DetailsOut != null && PacketBillEntity.DetailsOut.Count > 0)
                {
                    var costPrice = new List<CostPriceEntity>();
                    foreach (var item in this.PacketBillEntity.DetailsOut)
                    {
                        if (item.IsInputCostPrice == false)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPrice, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, (item.CargoID.HasValue ? item.CargoID.Value : 0), 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPrice, this.PacketBillEntity.BillNumberID, this.PacketBillEntity.BillType, PacketBillEntity.SID, this.PacketBillEntity.BillDate);
                }
            }
        }
    }
}

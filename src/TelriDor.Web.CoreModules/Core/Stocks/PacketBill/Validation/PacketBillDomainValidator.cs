/*
 * Checks a packet bill, which carries inbound rows (DetailsIn) and outbound rows (DetailsOut),
 * against user settings and stored data before it is saved or posted. ProcessValidation runs the
 * header checks, then the row checks, then the end and pre-save index checks, in that order.
 * PassProcessValidation is a separate step for posting, and ValidateVirtualStockAfterSave runs
 * after the rows are saved. Every check reads the single PacketBillEntity given to the constructor
 * and the static UserConfigSetting. Database-backed checks go to a CommonDomainValidator that
 * shares the caller's IDbContext, and failures are reported through
 * BillHandleResultException.ThrowError with one-based row numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation
{
    public class PacketBillDomainValidator : IPacketBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected PacketBillEntity PacketBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public PacketBillDomainValidator(IDbContext dbContext, PacketBillEntity packetBillEntity)
        {
            IDbContext = dbContext;
            PacketBillEntity = packetBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否核心数据变动</param>
        /// <param name="IsPreSaveCheck">是否预保存检查</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //检查表头
            CheckBillIndex(IsCruxDataModify);

            //检查商品
            CheckBillDetails(IsCruxDataModify, false);

            CheckBillEnd(true, true); //校验表尾
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查表头
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //账户是否被停用不允许新增或者修改
            ValidatorUtil.CheckValidateAccount();

            //检查单据编号是否重复
            // 只有在保存未发布单据时.配置了单据编码允许重复录入时(draftposting不重要是发布或未发布还是要进行单据编号是否唯一校验)
            if (!UserConfigSetting.BillCodeAllowRepeat && !(PacketBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // This point is reached only when repeated codes are disallowed and the bill is
                // not a draft with BillCodeCreateTime "2"; that case is checked at posting
                // instead. Because && binds tighter than ||, the condition reads
                // (AlertBillCodeRepeat && Draft) || !Draft. A non-draft bill always takes this
                // branch, and a draft takes it only when the alert is on. The else branch
                // therefore covers exactly a draft with the alert off, which goes to
                // CheckBillCodeWithAuto.
                if (UserConfigSetting.AlertBillCodeRepeat && PacketBillEntity.Draft || !PacketBillEntity.Draft)
                {
                    // IfBillCode picks the variant: when it is off, CheckBillCode is called, and
                    // when it is on, CheckBillCodeWithConfirm is called, both with the same type,
                    // code and bill number.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        this.ValidatorUtil.CheckBillCode(PacketBillEntity.BillType, PacketBillEntity.BillCode,
                            PacketBillEntity.BillNumberID);
                    }
                    else
                    {
                        this.ValidatorUtil.CheckBillCodeWithConfirm(PacketBillEntity.BillType, PacketBillEntity.BillCode,
                            PacketBillEntity.BillNumberID);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && PacketBillEntity.Draft)
                {
                    //提示重复生成
                    this.ValidatorUtil.CheckBillCodeWithAuto(PacketBillEntity.BillType, PacketBillEntity.BillCode,
                        PacketBillEntity.BillNumberID);
                }
            }

            //检查单据日期是否小于单据启用日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PacketBillEntity.SID, false, PacketBillEntity.BillDate, PacketBillEntity.Draft, PacketBillEntity.BillType);

        }

        /// <summary>
        /// 检查表体
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

            //检查出库库存数量是否正确
            if (!PacketBillEntity.IsImport)
            {
                // By precedence this is !IsAllModify || IsCoreDataModify. Ordinary edits always
                // check outbound stock, a full modification checks it only when core data changed,
                // and imported bills never check it. The entity's IsCoreDataModify is read here,
                // not the IsCruxDataModify argument.
                if (!PacketBillEntity.IsAllModify || PacketBillEntity.IsAllModify && PacketBillEntity.IsCoreDataModify)
                    this.CheckVirtualStock();
            }

            if (PacketBillEntity.IsAllModify)
            {
                // A full modification requires every inbound and outbound row to use CostType.移动加权
                // or CostType.WeightedAVE costing.
                this.CheckNonWAPType();
            }

            //检查出、入库表体 费用计算方法, 数量 , 单价
            CheckCommonDetails();

            //检查序列号
            CheckSeriaDetails();

        }

        //表尾校验
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }

        //保存表头校验
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(PacketBillEntity.BillDate, PacketBillEntity.BillType, PacketBillEntity.SID, false);
        }

        //发布校验
        public void PassProcessValidation()
        {
            //检查单据编码是否重复
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // This mirrors the draft exemption in CheckBillIndex. With BillCodeCreateTime "2"
                // and repeats disallowed, a draft skipped the code check when saved, so its code
                // is checked, with confirmation, here at posting.
                ValidatorUtil.CheckBillCodeWithConfirm(PacketBillEntity.BillType, PacketBillEntity.BillCode, PacketBillEntity.BillNumberID);
            }
        }

        //保存表体后更新显示
        public void ValidateVirtualStockAfterSave()
        {
            //整理新开窗体出库信息到对应的表格
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)PacketBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(PacketBillEntity.Draft)).ToString())
                                                                                                                                                                   && PacketBillEntity.DetailsOut != null &&
                PacketBillEntity.DetailsOut.Count > 0 && !PacketBillEntity.SkipVirtualStock)
            {
                // This block runs only when all of these hold: isVirtualStock is on; the bill
                // type's integer value is a whole entry of the comma-separated
                // VirtualStockBillType; DraftPosting lists the bill's state; DetailsOut has rows;
                // and SkipVirtualStock is off. The state is !Draft written as 0 or 1, so a draft
                // gives "0" and a non-draft gives "1". Entries are compared without trimming, so a
                // list "0, 1" does not match "1".
                List<VirtualStockEntity> VirtualStocks = new List<VirtualStockEntity>();
                foreach (var row in PacketBillEntity.DetailsOut)
                {
                    // A null CargoID is sent as 0 and a null GoodsCostPrice as -1.
                    ValidatorUtil.AppendVirtualToTable(VirtualStocks, row.KID, row.PID, row.ProduceDate, row.ValidDate,
                        row.ItemID, row.GoodsNumber, row.CargoID ?? 0, row.Qty, row.UID, row.MUID,
                        row.GoodsCostPrice ?? -1);
                }

                // The gate and row list are the same as in CheckVirtualStock; only this final call
                // differs.
                this.ValidatorUtil.CheckVirtualStockAfterSave(PacketBillEntity.BillNumberID, (int)PacketBillEntity.BillType,
                    VirtualStocks);
            }
        }

        //检查出库库存数量是否正确
        public void CheckVirtualStock()
        {
            //整理新开窗体出库信息到对应的表格
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)PacketBillEntity.BillType).ToString()) &&
                UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(PacketBillEntity.Draft)).ToString()) &&
                PacketBillEntity.DetailsOut != null &&
                PacketBillEntity.DetailsOut.Count > 0 && !PacketBillEntity.SkipVirtualStock)
            {
                // This is the same gate as after save, reached from CheckBillDetails before the
                // bill is saved.
                List<VirtualStockEntity> VirtualStocks = new List<VirtualStockEntity>();
                foreach (var row in PacketBillEntity.DetailsOut)
                {
                    ValidatorUtil.AppendVirtualToTable(VirtualStocks, row.KID, row.PID, row.ProduceDate, row.ValidDate,
                        row.ItemID, row.GoodsNumber, row.CargoID ?? 0, row.Qty, row.UID, row.MUID,
                        row.GoodsCostPrice ?? -1);
                }

                this.ValidatorUtil.CheckVirtualStock(PacketBillEntity.BillNumberID, (int)PacketBillEntity.BillType,
                    VirtualStocks);
            }
        }

        /// <summary>
        /// 检查表体商品核算类型是否合法
        /// </summary>
        private void CheckNonWAPType()
        {
            // The message shows __RowIndex + 1, so the row at index 0 is reported as row 1.
            foreach (PacketBillDetailEntity inRow in PacketBillEntity.DetailsIn)
            {
                if (inRow.CostingMethod != (int)CostType.移动加权 &&
                   inRow.CostingMethod != (int)CostType.WeightedAVE)
                {
                    BillHandleResultException.ThrowError($"入库表体第[{inRow.__RowIndex + 1}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！");
                }
            }

            foreach (PacketBillDetailEntity outRow in PacketBillEntity.DetailsOut)
            {
                if (outRow.CostingMethod != (int)CostType.移动加权 &&
                    outRow.CostingMethod != (int)CostType.WeightedAVE)
                {
                    BillHandleResultException.ThrowError($"出库表体第[{outRow.__RowIndex + 1}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查出、入库表体 费用计算方法, 数量 , 单价
        /// </summary>
        private void CheckCommonDetails()
        {
            decimal InPrice, InTotal, InQty;
            //1、入库表单行商品价格的合法性验证 且 涉及到： 表单行商品价格和、入库表单的单据合计值的相互验证
            //2、入库表单行商品数量的合法性验证
            foreach (var packetInRow in PacketBillEntity.DetailsIn)
            {
                // A null Price or Total counts as 0 in the tolerance test below; a null price is
                // caught on its own by the check after the quantity test.
                InPrice = packetInRow.Price ?? 0;
                InTotal = packetInRow.Total ?? 0;
                InQty = packetInRow.Qty;
                // The quantity must be strictly positive: 0 and negative values both fail. This
                // overload takes the condition first.
                BillHandleResultException.ThrowError(packetInRow.Qty <= 0, string.Format("入库表体第{0}行的商品，数量不能为 0 或负数，请确认后重试！", packetInRow.__RowIndex + 1));

                // A null Price becomes -1 here, so missing and negative prices fail alike, while 0
                // passes.
                if ((packetInRow.Price ?? -1) < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("入库表体第{0}行的商品，商品成本单价不能为空或负数，请确认后重试！", packetInRow.__RowIndex + 1));
                }

                // BillMoneyBalance is a percent tolerance between Qty×Price and Total. Example:
                // Qty 10, Price 5 and balance 1 allow a difference of 0.5, so a Total of 49.6
                // passes (difference 0.4) and 49.4 fails (difference 0.6). When Price is 0 the
                // tolerance is 0, so Total must also be 0.
                if (InQty * InPrice * UserConfigSetting.BillMoneyBalance / 100M < Math.Abs(InQty * InPrice - InTotal))
                {
                    BillHandleResultException.ThrowError(string.Format("入库表体第{0}行的商品，基本单位（数量×成本单价）与成本金额相差大于{1}％，请确认后重试！", packetInRow.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // MQty must equal Qty unless DoubleUnit is on and the row's MUnitRate is not 1.
                // Example: with DoubleUnit off and rate 12 the row is still checked, with
                // DoubleUnit on and rate 1 it is checked, and with DoubleUnit on and rate 12 it is
                // skipped.
                if (!(UserConfigSetting.DoubleUnit && packetInRow.MUnitRate != 1))
                {
                    if (packetInRow.MQty != packetInRow.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("入库表体第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", packetInRow.__RowIndex + 1, packetInRow.FullName));
                    }
                }
            }

            decimal OutPrice, OutTotal, OutQty;
            foreach (PacketBillDetailEntity packetOutRow in PacketBillEntity.DetailsOut)
            {
                // Outbound rows are checked against CostPrice and CostTotal, not Price and Total.
                OutPrice = packetOutRow.CostPrice ?? 0;
                OutTotal = packetOutRow.CostTotal ?? 0;
                OutQty = packetOutRow.Qty;

                BillHandleResultException.ThrowError(packetOutRow.Qty <= 0, string.Format("出库表体第{0}行的商品，数量不能为 0 或负数，请确认后重试！", packetOutRow.__RowIndex + 1));

                // When the global Costing is 4, each row's own CostingMethod decides; otherwise
                // the global value applies to every row.
                int costing = UserConfigSetting.Costing == 4 ? packetOutRow.CostingMethod : UserConfigSetting.Costing;
                // This reads costing == 1 || (!Draft && costing == 3). Method 1 always needs a
                // non-null, non-negative CostPrice, method 3 needs one only on non-drafts, and
                // other methods skip the check.
                if ((costing == 1 || !PacketBillEntity.Draft && costing == 3) && (packetOutRow.CostPrice ?? -1) < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("出库表体第{0}行的商品，商品成本单价不能为空或负数，请确认后重试！", packetOutRow.__RowIndex + 1));
                }

                if (!(UserConfigSetting.DoubleUnit && packetOutRow.MUnitRate != 1))
                {
                    if (packetOutRow.MQty != packetOutRow.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("出库表体第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", packetOutRow.__RowIndex + 1, packetOutRow.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// 检查序列号
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isMain = false;
            foreach (PacketBillDetailEntity packetInRow in PacketBillEntity.DetailsIn)
            {
                // isBaseUid is true when the row's MUID equals its UID.
                isMain = packetInRow.MUID == packetInRow.UID ? true : false;

                // Inbound rows pass inorout false, with serial-count and stock-quantity checks
                // turned off. The draft flag and bill type come from the header.
                this.ValidatorUtil.CheckSeriaDetails(
                    isini: false,
                    draft: PacketBillEntity.Draft,
                    billtype: PacketBillEntity.BillType,
                    pid: packetInRow.PID,
                    fullname: packetInRow.FullName,
                    serial: packetInRow.Serial,
                    rowIndex: packetInRow.__RowIndex,
                    isBaseUid: isMain,
                    qty: packetInRow.Qty,
                    ifCheckSerialCount: false,
                    ifCheckKSQty: false,
                    inorout: false,
                    IsImport: false);
            }

            foreach (PacketBillDetailEntity packetOutRow in PacketBillEntity.DetailsOut)
            {
                isMain = packetOutRow.MUID == packetOutRow.UID ? true : false;
                this.ValidatorUtil.CheckSeriaDetails(
                    isini: false,
                    draft: PacketBillEntity.Draft,
                    billtype: PacketBillEntity.BillType,
                    pid: packetOutRow.PID,
                    fullname: packetOutRow.FullName,
                    serial: packetOutRow.Serial,
                    rowIndex: packetOutRow.__RowIndex,
                    isBaseUid: isMain,
                    qty: packetOutRow.Qty,
                    ifCheckSerialCount: false,
                    ifCheckKSQty: false,
                    inorout: true,
                    IsImport: false);
            }
        }

        //验证核算成本
        private void ValidateCostPrice()
        {
            // When Costing is 4, a row is collected only if it is not IsInputCostPrice, its own
            // method is CostType.移动加权 or WeightedAVE, and PromotCost is non-zero.
            // ValidateCostPrice is then called even if no row qualified.
            if (UserConfigSetting.Costing == 4)
            {
                var costpriceparams = new List<CostPriceEntity>();
                foreach (var packetOutRow in PacketBillEntity.DetailsOut)
                {
                    if (!packetOutRow.IsInputCostPrice)
                    {
                        if ((packetOutRow.CostingMethod == (int)CostType.移动加权 || packetOutRow.CostingMethod == (int)CostType.WeightedAVE) && UserConfigSetting.PromotCost != 0)
                        {

                            this.ValidatorUtil.AppendCostPriceToTable(costpriceparams, packetOutRow.KID, packetOutRow.PID, packetOutRow.ProduceDate, packetOutRow.ValidDate, packetOutRow.ItemID, packetOutRow.GoodsNumber, packetOutRow.CargoID ?? 0, 1);
                        }
                    }
                }
                this.ValidatorUtil.ValidateCostPrice(costpriceparams, PacketBillEntity.BillNumberID, PacketBillEntity.BillType, PacketBillEntity.SID, PacketBillEntity.BillDate);
            }
            else
            {
                // Otherwise the global method must be one of those two, PromotCost must be
                // non-zero and DetailsOut must be non-empty, or no check runs. Inside, only rows
                // without IsInputCostPrice are collected.
                if ((UserConfigSetting.Costing == (int)CostType.移动加权 || UserConfigSetting.Costing == (int)CostType.WeightedAVE) && UserConfigSetting.PromotCost != 0 && PacketBillEntity.DetailsOut != null && PacketBillEntity.DetailsOut.Count > 0)
                {
                    var costpriceparams = new List<CostPriceEntity>();
                    foreach (var packetOutRow in PacketBillEntity.DetailsOut)
                    {
                        if (!packetOutRow.IsInputCostPrice)
                        {
                            this.ValidatorUtil.AppendCostPriceToTable(costpriceparams, packetOutRow.KID, packetOutRow.PID, packetOutRow.ProduceDate, packetOutRow.ValidDate, packetOutRow.ItemID, packetOutRow.GoodsNumber, packetOutRow.CargoID ?? 0, 1);

                        }
                    }
                    this.ValidatorUtil.ValidateCostPrice(costpriceparams, PacketBillEntity.BillNumberID, PacketBillEntity.BillType, PacketBillEntity.SID, PacketBillEntity.BillDate);
                }
            }
        }
    }
}

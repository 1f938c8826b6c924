/*
 * Checks a LoseBillEntity before it is saved. ProcessValidation runs, in fixed order, bill-code
 * and date checks on the header, per-row serial and virtual-stock checks, end-of-bill checks and a
 * save-index check. Each of these steps hands off to a CommonDomainValidator built over the same
 * DbContext. Which checks run depends on the static UserConfigSetting values and on the bill's
 * Draft flag, so a draft and a posted bill take different paths. ProcessValidation does not call
 * PassProcessValidation or ValidateVirtualStockAfterSave, so callers invoke them separately, the
 * latter once the bill is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BaseModules;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.ArrivalQCBill.Entity;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Options;
using TelriDor.Web.CoreModules.Core.PrintTemplates.Business;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.ArrivalCheckBills;
using TelriDor.Web.CoreModules.Core.StocksMonitor.Dao.Entity;
using TelriDor.Web.CoreModules.Core.Common.Consts;
using TelriDor.Web.CoreModules.Core.Stocks.SaleGoodsIssueBill.Validation;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation
{
	public class LoseBillDomainValidator : ILoseBillDomainValidator
	{
		protected DbContext DbContext { get; set; }

		/// <summary>
		/// The bill that every check reads; this class assigns it only in the constructor, so one
		/// validator instance serves one bill.
		/// </summary>
		protected LoseBillEntity LoseBillEntity { get; set; }

		protected CommonDomainValidator ValidatorUtil { get; set; }

		public LoseBillDomainValidator(DbContext dbContext, LoseBillEntity loseBillEntity)
		{
			this.DbContext = dbContext;
			this.LoseBillEntity = loseBillEntity;
			// The helper shares the caller's DbContext, so its lookups run against the same
			// connection as the bill being validated.
			ValidatorUtil = new CommonDomainValidator(dbContext);
		}

		#region ILoseBillDomainValidator 成员

		public void ProcessValidation()
		{
			CheckBillIndex();
			CheckBillDetails();
			CheckBillEnd();
			// Runs after the header, detail and end checks, so it is reached only when none of
			// those steps has stopped validation.
			BeforeSaveIndexValidate();
		}

		#endregion

		#region CheckBillIndex
		public void CheckBillIndex()
		{
			// The account check comes before any code or date check, whatever the bill-code
			// settings are.
			ValidatorUtil.CheckValidateAccount();

			if (!UserConfigSetting.BillCodeAllowRepeat)
			{
				// Once repeats are disallowed, exactly one branch runs: a draft with
				// BillCodeCreateTime "2" is skipped, a non-draft or an alerting draft gets the
				// plain or confirm check, and a non-alerting draft gets the auto variant.
				if (LoseBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
				{
					//下书时自动编写,不检查单号重复性
				}
				else if ((UserConfigSetting.AlertBillCodeRepeat && LoseBillEntity.Draft) || !LoseBillEntity.Draft)
				{
					#region 提示重复单号
					// IfBillCode picks the variant: false uses CheckBillCode and true uses
					// CheckBillCodeWithConfirm, both with the same type, code and bill id.
					if (!UserConfigSetting.IfBillCode)//提示重复单号
					{
						ValidatorUtil.CheckBillCode(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
					}
					else
					{
						ValidatorUtil.CheckBillCodeWithConfirm(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
					}
					#endregion
				}
				else if (!UserConfigSetting.AlertBillCodeRepeat && LoseBillEntity.Draft)
				{
					ValidatorUtil.CheckBillCodeWithAuto(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
				}
			}

			// The date check sits outside the code-repeat block, so it runs even when duplicate
			// codes are allowed.
			ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(
				LoseBillEntity.SID
				, false, LoseBillEntity.BillDate
				, LoseBillEntity.Draft
				, LoseBillEntity.BillType
				, 0);
		}
		#endregion

		#region CheckBillDetails
		public void CheckBillDetails()
		{
			//检查最低折扣率
			CheckBuyOrSaleMinDiscount();

			//common body valid
			CheckCommonDetails();

			//检查序列号
			CheckSeriaDetails();

			//销售过低限价控制
			CheckPrice();

			//是否超销售库存
			CheckStockQty();

			//销售发出大于订单数量
			CheckOrder();

            //检查虚仓库存能否够本次操作
            if (UserConfigSetting.isVirtualStock)
            {
                // The match is on exact tokens, for example BillType value 9 against a setting of
                // "9,11" gives true, while spaces around the commas would stop the match.
                var isCheckBillType = UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)LoseBillEntity.BillType).ToString());
                // Draft is inverted and turned into a digit: a draft gives "0" and a non-draft
                // gives "1", and that digit must appear in the DraftPosting list.
                var isCheckAsSave = UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(LoseBillEntity.Draft)).ToString());
                // A null or empty Details list, or SkipVirtualStock set by the caller, bypasses
                // the virtual stock check completely.
                if (isCheckBillType && isCheckAsSave && LoseBillEntity.Details != null && LoseBillEntity.Details.Count > 0 && !LoseBillEntity.SkipVirtualStock)
                {
                    List<VirtualStockEntity> list = new List<VirtualStockEntity>();
                    foreach (LoseBillDetailEntity detail in LoseBillEntity.Details)
                    {
                        // Each detail row adds one entry built from its warehouse, product, batch,
                        // cargo, quantity, unit and cost fields, with the same trailing -1 on
                        // every row.
                        ValidatorUtil.AppendVirtualToTable(list, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, -1);
                    }
                    // All rows are checked together in one call, keyed by the bill id and its
                    // numeric type.
                    ValidatorUtil.CheckVirtualStock(LoseBillEntity.BillNumberId, (int)(LoseBillEntity.BillType), list);
                }
            }
        
    }
		#endregion

		#region CheckBillEnd
		public void CheckBillEnd()
		{
			//检查应收款上限控制
			CheckArLimit();
		}
		#endregion

		#region BeforeSaveIndexValidate
		public void BeforeSaveIndexValidate()
		{
			// Passes the bill's date, type and SID together with the fixed values false and -999.
			ValidatorUtil.BeforeSaveIndexValidate(LoseBillEntity.BillDate, LoseBillEntity.BillType, LoseBillEntity.SID, false, -999);
		}
		#endregion

		#region PassProcessValidation
		public void PassProcessValidation()
		{
			// Covers the case that CheckBillIndex skips: when BillCodeCreateTime is "2" and
			// repeats are disallowed, drafts get no code check there, and here the confirm variant
			// runs whatever the Draft flag is.
			if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
			{
				ValidatorUtil.CheckBillCodeWithConfirm(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
			}
		}
		#endregion

		#region ValidateVirtualStockAfterSave
		/// <summary>
		/// 保存后检查
		/// </summary>
		public void ValidateVirtualStockAfterSave()
        {

            //检查虚仓库存能否够本次操作
            if (UserConfigSetting.isVirtualStock)
            {
                // Same gating as in CheckBillDetails: the bill type must be listed, and the draft
                // digit ("0" for a draft, "1" otherwise) must be in DraftPosting.
                var isCheckBillType = UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)LoseBillEntity.BillType).ToString());
                var isCheckAsSave = UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(LoseBillEntity.Draft)).ToString());
                if (isCheckBillType && isCheckAsSave && LoseBillEntity.Details != null && LoseBillEntity.Details.Count > 0 && !LoseBillEntity.SkipVirtualStock)
                {
                    List<VirtualStockEntity> list = new List<VirtualStockEntity>();
                    foreach (LoseBillDetailEntity detail in LoseBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(list, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, -1);
                    }
                    // The list is built exactly as before saving, but it goes to the after-save
                    // check instead of CheckVirtualStock.
                    ValidatorUtil.CheckVirtualStockAfterSave(LoseBillEntity.BillNumberId, (int)(LoseBillEntity.BillType), list);
                }
            }

        }

        #endregion

        #region Private Methods

        void CheckOutOfPayMoney()
        {
        }

        void CheckBuyOrSaleMinDiscount()
        {

        }

        void CheckCommonDetails()
        {

        }

        void CheckPrice()
        {

        }

        void CheckStockQty()
        {

        }


        void CheckOrder()
        {

        }

        /// <summary>
        /// 序列号检查
        /// 1、序列号是否重复
        /// </summary>
        void CheckSeriaDetails()
        {
            #region 序列号检查
            // The flag is set again for every row, so one row's result never carries into the
            // next.
            bool flag = false;
            foreach (LoseBillDetailEntity entity in LoseBillEntity.Details)
            {
                // True only when the row's MUID equals its UID.
                flag = (entity.MUID != entity.UID) ? false : true;
                // One call per detail row, passing the bill's draft state and type along with the
                // row's product, name, serial text, row index and quantity.
                ValidatorUtil.CheckSeriaDetails(false, LoseBillEntity.Draft, LoseBillEntity.BillType, entity.PID, entity.FullName, entity.Serial, entity.__RowIndex,
                                          flag, entity.Qty, false, false, false, false);
            }
            #endregion
        }

        void CheckArLimit()
        {
        }

        /// <summary>
        /// 出库的计算成本的入库存单据
        /// </summary>
        private void ValidateCostPrice()
        {
            // SkipCostPrice lets the caller turn off both cost branches below.
            bool isCheckCost = !LoseBillEntity.SkipCostPrice;
            // With Costing 4, ValidateCostPrice is always called while the check is on, even if no
            // row qualifies and the list stays empty.
            if (UserConfigSetting.Costing == 4)//批次
            {
                if (isCheckCost)
                {
                    List<CostPriceEntity> list = new List<CostPriceEntity>();
                    foreach (LoseBillDetailEntity detail in LoseBillEntity.Details)
                    {
                        // Only rows without an entered cost and with CostingMethod 0 or 2 qualify,
                        // and they are added only when PromotCost is non-zero.
                        if (!detail.IsInputCostPrice && (detail.CostingMethod == 0 || detail.CostingMethod == 2))//自动计算成本价的//移动平均法//进价
                        {
                            if (UserConfigSetting.PromotCost != 0)
                            {
                                ValidatorUtil.AppendCostPriceToTable(list, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 1);
                            }
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(list, LoseBillEntity.BillNumberId, LoseBillEntity.BillType, LoseBillEntity.SID, LoseBillEntity.BillDate);

                }
            }
            else
            {
                // With Costing 0 or 2, both the PromotCost gate and the check for non-empty
                // details come before the list is built; any other Costing value runs no cost
                // check.
                if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
                {
                    if (isCheckCost && UserConfigSetting.PromotCost != 0 && LoseBillEntity.Details != null && LoseBillEntity.Details.Count > 0)
                    {
                        List<CostPriceEntity> list = new List<CostPriceEntity>();
                        foreach (LoseBillDetailEntity detail in LoseBillEntity.Details)
                        {
                            // Here CostingMethod is not consulted, so every row without an entered
                            // cost price is added.
                            if (!detail.IsInputCostPrice)
                            {
                                ValidatorUtil.AppendCostPriceToTable(list, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 1);
                            }
                        }
                        ValidatorUtil.ValidateCostPrice(list, LoseBillEntity.BillNumberId, LoseBillEntity.BillType, LoseBillEntity.SID, LoseBillEntity.BillDate);
                    }
                }
            }
        }

        #endregion
    }
}

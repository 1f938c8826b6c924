/*
 * Runs the checks that a VIP credits exchange bill must pass before it is saved, posted, or after
 * it is saved. The constructor keeps the bill entity and builds a CommonDomainValidator on the
 * same IDbContext, and every check reads that one entity plus the static UserConfigSetting and
 * LimitSetting values. ProcessValidation runs header, detail, end and pre-save checks in that
 * order. PassProcessValidation is a separate path for posting, and ValidateVirtualStockAfterSave
 * must be called on its own after a save. Failures surface through BillHandleResultException calls
 * or through the shared validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain;

using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

using TelriDor.Web.VipModules.Core.Common.Validation;
using TelriDor.Web.VipModules.Core.Common.Entities;
using TelriDor.Web.VipModules.Core.Common.Domain;
using VirtualStockEntity = TelriDor.Web.VipModules.Core.Common.Entities.VirtualStockEntity;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Validation
{
	/// <summary>
	/// 积分兑换单校验器
	/// </summary>
	public class VipCreditsExchangeBillDomainValidator : IVipCreditsExchangeBillDomainValidator
	{
		protected IDbContext IDbContext { get; set; }

		/// <summary>
		/// 领域实体
		/// </summary>
		protected VipCreditsExchangeBillEntity VipCreditsExchangeBillEntity { get; set; }

		protected CommonDomainValidator ValidatorUtil { get; set; }

		/// <summary>
		/// 构造 领域实体验证类
		/// </summary>
		/// <param name="vipCreditsExchangeBillEntity"></param>
		public VipCreditsExchangeBillDomainValidator(IDbContext dbContext, VipCreditsExchangeBillEntity vipCreditsExchangeBillEntity)
		{
			IDbContext = dbContext;
			VipCreditsExchangeBillEntity = vipCreditsExchangeBillEntity;
			// Built from the same dbContext, so the shared checks query through the same context
			// as this validator.
			ValidatorUtil = new CommonDomainValidator(dbContext);
		}

		/// <summary>
		/// 开始处理校验
		/// </summary>
		public void ProcessValidation()
		{
			// Header checks run before row checks, so a bill with a bad code, account or card is
			// rejected before any stock lookup is made.
			CheckBillIndex(true);
			CheckBillDetails(true, false);
			CheckBillEnd(true, true);
			BeforeSaveIndexValidate();
		}

		/// <summary>
		/// 开单备注校验
		/// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
		{
			ValidatorUtil.CheckValidateAccount();
			// The duplicate-code check runs only when alerts are on and repeats are not allowed;
			// IfBillCode chooses between the plain check and the confirm variant.
			if (UserConfigSetting.AlertBillCodeRepeat && !UserConfigSetting.BillCodeAllowRepeat)
			{
				if (!UserConfigSetting.IfBillCode)
				{
					ValidatorUtil.CheckBillCode(VipCreditsExchangeBillEntity.BillType, VipCreditsExchangeBillEntity.BillCode, VipCreditsExchangeBillEntity.BillNumberId);
				}
				else
				{
					// This return also skips CheckAcItems, CheckCid, the date check and
					// CheckVipCardInfo for such drafts; PassProcessValidation repeats the code
					// check at posting time when BillCodeCreateTime is "2".
					if (VipCreditsExchangeBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
					{
						//当保存草稿的时候，如果是[确认过账]的时候算单，那么就不用校验了
						return;
					}
					ValidatorUtil.CheckBillCodeWithConfirm(VipCreditsExchangeBillEntity.BillType, VipCreditsExchangeBillEntity.BillCode, VipCreditsExchangeBillEntity.BillNumberId);
				}
			}
			ValidatorUtil.CheckAcItems(VipCreditsExchangeBillEntity.ARAPACID, VipCreditsExchangeBillEntity.SID);
			ValidatorUtil.CheckCid(VipCreditsExchangeBillEntity.ARAPACID, VipCreditsExchangeBillEntity.SID, VipCreditsExchangeBillEntity.CID);
			ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(VipCreditsExchangeBillEntity.SID, false, VipCreditsExchangeBillEntity.BillDate);
			CheckVipCardInfo();
		}

		/// <summary>
		/// 开单商品校验
		/// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			// Details is iterated here without a null check, so a bill must arrive with a non-null
			// row list.
			CheckCommonDetails();
			CheckSeriaDetails();
			CheckStockQty();
			//非拆装单校验
			if (VipCreditsExchangeBillEntity.ModifyAuditBill != 1)
			{
                //负库存校验和校验
                CheckVirtualStock();
			}
        }

		/// <summary>
		/// 开单结尾校验
		/// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			VipValidation();
		}
		/// <summary>
		/// 积分兑余额单据保存前校验
		/// </summary>
		public void BeforeSaveIndexValidate()
		{
			ValidatorUtil.BeforeSaveIndexValidate(VipCreditsExchangeBillEntity.BillDate, VipCreditsExchangeBillEntity.BillType, VipCreditsExchangeBillEntity.SID, false);
		}

		private void CheckVirtualStock()
		{
			//虚拟库存启用:参数开并且单据类型符合
			if (UserConfigSetting.isVirtualStock)
			{
				// VirtualStockBillType is a comma list of bill type numbers; with "3,5" and a
				// BillType whose value is 5, "5" matches and the check continues.
				if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)VipCreditsExchangeBillEntity.BillType).ToString()))
				{
					// Draft is inverted into "1" for a non-draft and "0" for a draft, so
					// DraftPosting must contain "1" to check posted bills and "0" to check drafts;
					// empty or missing Details and SkipVirtualStock also skip the check.
					if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(VipCreditsExchangeBillEntity.Draft)).ToString()) && VipCreditsExchangeBillEntity.Details != null && VipCreditsExchangeBillEntity.Details.Count > 0 && !VipCreditsExchangeBillEntity.SkipVirtualStock)
					{
						//虚拟库存对象表
						List<VirtualStockEntity> virtualStockTable = new List<VirtualStockEntity>();
						//是否过账或审核,说明是开单如果是草稿则直接返回
						foreach (var item in VipCreditsExchangeBillEntity.Details)
						{
							//负库存检查
							ValidatorUtil.AppendVirtualToTable(virtualStockTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemId, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.UID, item.GoodsCostPrice);
						}
						//出库性质
						ValidatorUtil.CheckVirtualStock(VipCreditsExchangeBillEntity.BillNumberId, (int)VipCreditsExchangeBillEntity.BillType, virtualStockTable);
					}
				}
			}
		}

		/// <summary>
		/// 商品校验
		/// </summary>
		private void CheckCommonDetails()
		{
			foreach (var row in VipCreditsExchangeBillEntity.Details)
			{
				BillHandleResultException.ThrowError(row.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", row.__RowIndex + 1));
			}
		}

		private void CheckSeriaDetails()
		{
			bool isFirst = true;
			foreach (var row in VipCreditsExchangeBillEntity.Details)
			{
				ValidatorUtil.CheckSeriaDetails(false, VipCreditsExchangeBillEntity.Draft, VipCreditsExchangeBillEntity.BillType, row.PID, row.FullName, row.Serial, row.__RowIndex, isFirst, row.Qty);
			}
		}

		private void CheckStockQty()
		{
			//负库存校验和校验
			if (!VipCreditsExchangeBillEntity.Draft)
			{
				//负结存检查
				List<StockAlarmEntity> stockAlarmList = new List<StockAlarmEntity>();

				foreach (var item in VipCreditsExchangeBillEntity.Details)
				{
					stockAlarmList.Add(new StockAlarmEntity() { PID = item.PID, KID = item.KID, Qty = item.Qty, RowIndex = item.__RowIndex, FullName = item.FullName, UserCode = item.UserCode });
				}

				//这里会对当前单据编号的负结存数量进行过滤返回，那么这个方法直接返回的list里数量为0就是没有超负结存
				var stockAlarmEx = ValidatorUtil.GetStockAlarmExList(VipCreditsExchangeBillEntity.ModifyAuditBill, VipCreditsExchangeBillEntity.BillNumberId, VipCreditsExchangeBillEntity.BillType, stockAlarmList);

				// The confirm prompt with the alarm table is raised only when CheckIndex is -1;
				// any other CheckIndex lets a bill with alarms continue.
				if (stockAlarmEx != null && stockAlarmEx.Count > 0 && VipCreditsExchangeBillEntity.CheckIndex == -1)
				{
					BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, stockAlarmEx.ToDataTable(), -999);
				}
			}
		}

		/// <summary>
		/// 校验会员信息
		/// </summary>
		public void VipValidation()
		{
			// Shared by CheckBillEnd during save and by PassProcessValidation during posting.
			ValidatorUtil.CheckVipApplyStype(VipCreditsExchangeBillEntity.VipId, VipCreditsExchangeBillEntity.SID);
			// An empty account list is passed, so only the bill's CID is considered from the bill
			// side.
			ValidatorUtil.VipCardIsSysBaseAccount(new List<ATypeDetailEntity>(), VipCreditsExchangeBillEntity.CID);
			ValidatorUtil.CheckVipCardNo(VipCreditsExchangeBillEntity.VipId, VipCreditsExchangeBillEntity.BillDate);
		}
		/// <summary>
		/// 单据过账前校验
		/// </summary>
		public void PassProcessValidation()
		{
			if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
			{
				ValidatorUtil.CheckBillCodeWithConfirm(VipCreditsExchangeBillEntity.BillType, VipCreditsExchangeBillEntity.BillCode, VipCreditsExchangeBillEntity.BillNumberId);
			}
			// At posting, member checks run only when neither limit flag is set.
			if (!LimitSetting.LIMIT_CENTCHANGE_BILL && !LimitSetting.LIMIT_CENTCHANGE_MODIFY)
			{
				VipValidation();
			}
		}

		/// <summary>
		/// Uses the same gating and row table as CheckVirtualStock but calls
		/// CheckVirtualStockAfterSave; ProcessValidation does not call it, so callers invoke it
		/// after saving.
		/// </summary>
		public void ValidateVirtualStockAfterSave()
		{
			//虚拟库存启用:参数开并且单据类型符合
			if (UserConfigSetting.isVirtualStock)
			{
				if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)VipCreditsExchangeBillEntity.BillType).ToString()))
				{
					if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(VipCreditsExchangeBillEntity.Draft)).ToString()) && VipCreditsExchangeBillEntity.Details != null && VipCreditsExchangeBillEntity.Details.Count > 0 && !VipCreditsExchangeBillEntity.SkipVirtualStock)
					{
						//虚拟库存对象表
						List<VirtualStockEntity> virtualStockTable = new List<VirtualStockEntity>();
						//是否过账或审核,说明是开单如果是草稿则直接返回
						foreach (var item in VipCreditsExchangeBillEntity.Details)
						{
							//负库存检查
							ValidatorUtil.AppendVirtualToTable(virtualStockTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemId, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.UID, item.GoodsCostPrice);
						}
						//入库性质
						ValidatorUtil.CheckVirtualStockAfterSave(VipCreditsExchangeBillEntity.BillNumberId, (int)VipCreditsExchangeBillEntity.BillType, virtualStockTable);
					}
				}
			}
		}

		#region 会员相关操作
		/// <summary>
		/// 检查会员卡
		/// </summary>
        private void CheckVipCardInfo()
        {
            // A VipId below 1 means no card was chosen.
            BillHandleResultException.ThrowError(VipCreditsExchangeBillEntity.VipId < 1, "必须填写会员卡！");
            // With TotalCent 80, BeginCent 30 and MinCanUseCent 100, the sum of 110 passes here; a
            // Total of 120 then fails the next check because 120 > 110.
            BillHandleResultException.ThrowError(VipCreditsExchangeBillEntity.TotalCent + VipCreditsExchangeBillEntity.BeginCent < UserConfigSetting.MinCanUseCent, string.Format("会员卡积分({0})必须大于积分消费基数({1})才能兑换积分！", VipCreditsExchangeBillEntity.TotalCent, VipCreditsExchangeBillEntity.BeginCent));
            BillHandleResultException.ThrowError(VipCreditsExchangeBillEntity.Total > VipCreditsExchangeBillEntity.TotalCent + VipCreditsExchangeBillEntity.BeginCent, "会员卡积分小于本单所需积分总数不能保存！");
        }
		/// <summary>
		/// 校验成本价
		/// </summary>
        private void ValidateCostPrice()
        {
            // Under first-in-first-out, rows are added only when no cost price was typed, the
            // costing method is purchase or outgoing price, and PromotCost is nonzero;
            // ValidateCostPrice runs even if no row was added.
            if (UserConfigSetting.Costing == (int)Costing.先进先出法)
            {
                List<CostPriceEntity> costPriceEntities = new List<CostPriceEntity>();
                foreach (var info in VipCreditsExchangeBillEntity.Details)
                {
                    if (!info.IsInputCostPrice)
                    {
                        if (info.CostingMethod == (int)CostingMethod.采购价 || info.CostingMethod == (int)CostingMethod.出货价)
                        {
                            if (UserConfigSetting.PromotCost != 0)
                            {
                                ValidatorUtil.AppendCostPriceToTable(costPriceEntities, info.KID, info.PID, info.ProduceDate, info.ValidDate, info.ItemId, info.GoodsNumber, info.CargoID);
                            }
                        }
                    }
                }
                ValidatorUtil.ValidateCostPrice(costPriceEntities, VipCreditsExchangeBillEntity.BillType, VipCreditsExchangeBillEntity.SID, VipCreditsExchangeBillEntity.BillDate);
            }
            else if (UserConfigSetting.Costing == (int)Costing.平均成本法 ||
                UserConfigSetting.Costing == (int)Costing.成本核算点)
            {
                // Under the average or cost-point methods, every row without a typed cost price is
                // added, but only when PromotCost is nonzero and rows exist.
                if (UserConfigSetting.PromotCost != 0 && VipCreditsExchangeBillEntity.Details != null && VipCreditsExchangeBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceEntities = new List<CostPriceEntity>();
                    foreach (var info in VipCreditsExchangeBillEntity.Details)
                    {
                        if (!info.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceEntities, info.KID, info.PID, info.ProduceDate, info.ValidDate, info.ItemId, info.GoodsNumber, info.CargoID);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPriceEntities, VipCreditsExchangeBillEntity.BillType, VipCreditsExchangeBillEntity.SID, VipCreditsExchangeBillEntity.BillDate);
                }
            }
        }
        #endregion

    }
}

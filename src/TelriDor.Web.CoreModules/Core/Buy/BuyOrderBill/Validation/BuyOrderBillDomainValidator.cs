/*
 * Runs every check a buy order bill must pass before it is saved. ProcessValidation first asks the
 * IDogsAppService for its info, token and account checks. It then checks the header, the detail
 * rows and the footer, and ends with BeforeSaveIndexValidate. Each failed check throws a
 * BillHandleResultException: either a hard error, or a confirm that carries a row index or a table
 * of offending rows. The entity, the IDbContext and its current transaction are shared by all
 * methods and by the CommonDomainValidator built in the constructor.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Web;
using System.Data;
using JalviTec.ORM;
using Dapper;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation
{
	/// <summary>
	///  领域验证器
	/// </summary>
	public partial class BuyOrderBillDomainValidator : IBuyOrderBillDomainValidator, IDomainValidator
	{
		#region [ private param ]

		/// <summary>
		/// 上下文
		/// </summary>
		protected IDbContext IDbContext { get; set; }

		/// <summary>
		/// 领域实体
		/// </summary>
		protected BuyOrderBillEntity BuyOrderBillEntity { get; set; }

		/// <summary>
		/// 验证工具类
		/// </summary>
		protected CommonDomainValidator ValidatorUtil { get; set; }
		#endregion

		/// <summary>
		///  构造函数
		/// </summary>
		/// <param name="dbContext">数据库上下文</param>
		/// <param name="buyOrderBillEntity">领域实体</param>
		public BuyOrderBillDomainValidator(IDbContext dbContext, BuyOrderBillEntity buyOrderBillEntity)
		{
			this.IDbContext = dbContext;
			this.BuyOrderBillEntity = buyOrderBillEntity;
			// ValidatorUtil is built on the same dbContext, so its checks query through the same
			// context as the SQL run directly in this class.
			this.ValidatorUtil = new CommonDomainValidator(dbContext);
		}

		private IDogsAppService dogApp
		{
			get
			{
				// Resolve is called on every access, so each of the three service checks in
				// ProcessValidation resolves the service again.
				return IocInstance.Resolve<IDogsAppService>("");
			}
		}

		/// <summary>
		/// 验证入口
		/// </summary>
		public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			// 检验狗和次数,账户信息
			ResultInfo rs = this.dogApp.ValidateDogInfo(this.IDbContext);
			// The checks run in sequence, and any Code other than "SUCCESS" throws with the
			// service's message, so the token is checked only after the info check passes and the
			// account only after the token check passes.
			BillHandleResultException.ThrowError(rs.Code != "SUCCESS", rs.Msg);
			rs = this.dogApp.ValidateToken(this.IDbContext);
			BillHandleResultException.ThrowError(rs.Code != "SUCCESS", rs.Msg);
			rs = this.dogApp.ValidateAccount(this.IDbContext, ConnectionUtils.GetFxMasterDBName);
			BillHandleResultException.ThrowError(rs.Code != "SUCCESS", rs.Msg);
			// 检验单据表头信息
			this.CheckBillIndex(IsCruxDataModify);
			// 校验单据表体
			this.CheckBillDetails(IsCruxDataModify, false);
			// 校验单据尾部
			this.CheckBillEnd(true, true);

			// 保存之前
			this.BeforeSaveIndexValidate();
		}

		/// <summary>
		/// 检验单据表头
		/// </summary>
		public void CheckBillIndex(bool IsCruxDataModify)
		{
			//检测单位账套
			this.ValidatorUtil.CheckValidateAccount();

			//检测单据号
			if (!UserConfigSetting.BillCodeAllowRepeat && this.BuyOrderBillEntity.ImportType != -789 && this.BuyOrderBillEntity.ImportType != -685)
			{
				// This whole block runs only when repeated bill codes are not allowed and
				// ImportType is neither -789 nor -685; with alerts on, IfBillCode picks a plain
				// check or a confirm check, and with alerts off the code is regenerated
				// automatically.
				if (UserConfigSetting.AlertBillCodeRepeat)
				{
					if (!UserConfigSetting.IfBillCode)
					{
						this.ValidatorUtil.CheckBillCode(this.BuyOrderBillEntity.BillType, this.BuyOrderBillEntity.Billcode,
							this.BuyOrderBillEntity.BillNumberId);
					}
					else
					{
						this.ValidatorUtil.CheckBillCodeWithConfirm(this.BuyOrderBillEntity.BillType, this.BuyOrderBillEntity.Billcode,
							this.BuyOrderBillEntity.BillNumberId);
					}

				}
				else if (!UserConfigSetting.AlertBillCodeRepeat)
				{
					//自动生成新单据号
					this.ValidatorUtil.CheckBillCodeWithAuto(this.BuyOrderBillEntity.BillType, this.BuyOrderBillEntity.Billcode,
						this.BuyOrderBillEntity.BillNumberId);
				}
			}

			//处理独立开帐期
			//校验商业业务日期
			this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.BuyOrderBillEntity.SID,
				false, this.BuyOrderBillEntity.BillDate, false, this.BuyOrderBillEntity.BillType, 0);

			// Discount and referenced-order-state checks run only for ImportType -999 or -989.
			if (this.BuyOrderBillEntity.ImportType == -999
				|| this.BuyOrderBillEntity.ImportType == -989)
			{
				//验证单据折扣
				this.ValidatorUtil.CheckDiscount(this.BuyOrderBillEntity.BillType, this.BuyOrderBillEntity.Discount);
				// 校验引用单据状态
				this.ValidatorUtil.CheckOrderBillStateChange(this.BuyOrderBillEntity.BillNumberId,
					(int)this.BuyOrderBillEntity.BillType, this.BuyOrderBillEntity.IsGoodsBillRefer,
					this.BuyOrderBillEntity.IsMoneyBillRefer, false, false, false, false, false, false, 0,
					this.BuyOrderBillEntity.IsPQDone, this.BuyOrderBillEntity.IsPQBillRefer);
			}
		}

		private bool IsBillImport()
		{
			// Only the value 1 counts as imported; 0, 2 or any other value is treated as not
			// imported.
			return this.BuyOrderBillEntity.IsImport == 1;
		}
		/// <summary>
		/// 验证单据表体
		/// </summary>
		public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			//进出价格格式校验
			if (this.BuyOrderBillEntity.ImportType == -999 || this.IsBillImport())
			{
				//校验明细商品
				this.CheckCommonDetails();
			}
			// Imported bills skip the provider match.
			if (!this.IsBillImport())
			{
				this.CheckBuybillProviderEqualPtypeProvider();
			}

			//删行和归类明细应该不做商品价格校验
			if (this.BuyOrderBillEntity.ImportType == -999)
			{
				// This branch and the one before it both test ImportType -999; the provider and
				// referenced-bill checks around them do not depend on it.
				this.CheckBuyOrSaleMinDiscount();
				//卖价范围校验
				this.CheckSalePrice();
			}

			this.CheckReferBillState();

		}

		/// <summary>
		/// 验证单据尾部
		/// </summary>
		public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			//检测优惠金额
			this.ValidatorUtil.CheckPreferenceMoney(this.BuyOrderBillEntity.PreferenceMoney, this.BuyOrderBillEntity.NPreferenceMoney,
				this.BuyOrderBillEntity.Maker);
		}

		public void BeforeSaveIndexValidate()
		{
		}

		public void PassProcessValidation()
		{
		}

		#region [ private method ]

		/// <summary>
		/// 明细综合校验
		/// </summary>
		private void CheckCommonDetails()
		{
			// 明细
			foreach (BuyOrderBillDetailEntity detail in this.BuyOrderBillEntity.Details)
			{
				//检验是否限制录入赠品
				if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
				{
					// Rows are reported one-based, so __RowIndex 0 shows as row 1.
					BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1));
				}

				// Rows with MQty of zero or less skip the price, quantity and amount checks, but
				// still reach the unit-rate check below.
				if (detail.MQty > 0)
				{
					//零单价、零金额 业务验证
					if (!Convert.ToBoolean(detail.IsGift))
					{
						// When LIMIT_BUY_NOTGIFT_PRICEZERO is off, a non-gift row fails if any one
						// of the six price or amount fields is zero.
						if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0))
						{
							BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1));
						}

					}

					//单据数量校验
					BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));

					//调整单据金额不能超过上月商业销售月结金额和本月销售金额
					ValidatorUtil.CheckBuyAndSaleAmountValidator(detail, false);
				}

				//商品默认大单位转换比为1校验
				if (UserConfigSetting.DoubleUnit == false || detail.MUnitRate == 1)
				{
					//转换比默认为1情况下的数量必须相等
					if (detail.MQty != detail.Qty)
					{
						// With single units, or a rate of 1, both quantities must match, e.g. MQty
						// 5 and Qty 5 pass while MQty 5 and Qty 10 throw.
						BillHandleResultException.ThrowError(
							string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName));
					}
				}
			}


		}

		/// <summary>
		/// 进货单表头供货与商品供货一致
		/// </summary>
		private void CheckBuybillProviderEqualPtypeProvider()
		{
			// The setting must be exactly the string "1"; any other value skips the check.
			if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
			{
				// A row comes back only when the product has a positive BID that differs from the
				// header's DealBID, so products with BID 0 never conflict.
				string sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
				foreach (var detail in BuyOrderBillEntity.Details)
				{
					var parameters = new SqlDbParameters();
					parameters.Add("@PID", detail.PID);
					parameters.Add("@DealBID", BuyOrderBillEntity.DealBID);
					// One query per detail row; the first mismatch throws, and the message carries
					// no row number.
					var value = IDbContext.QueryFirstOrDefault(sql, parameters, IDbContext.Transaction);
					if (value != null)
					{
						BillHandleResultException.ThrowError(string.Format("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！"));
					}
				}
			}
		}

		/// <summary>
		/// 折扣下限校验
		/// </summary>
		private void CheckBuyOrSaleMinDiscount()
		{
			int discountType = 1;
			// Discount type 1 is looked up for the session's employee; a result of 0 means no
			// lower limit, and the check ends.
			decimal minDiscount = this.ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, discountType);
			if (minDiscount == 0)
			{
				return;
			}

			DataTable minDiscountTable = this.ValidatorUtil.CreateMinDiscountTable();
			for (int ii = 0; ii < this.BuyOrderBillEntity.Details.Count; ii++)
			{
				var detail = this.BuyOrderBillEntity.Details[ii];
				//会员、促销及价格跟踪来源的价格不做折扣下限校验
				if (detail.PriceSource == "会员折扣" || detail.PriceSource == "会员价格" || detail.PriceSource == "促销活动"
					|| detail.PriceSource == "简易促销" || detail.PriceSource == "价格跟踪"
					|| detail.PriceSource.Contains("高级价格") || detail.PriceSource.Contains("最近价跟踪"))
				{
					continue;
				}

				// The comparison is strict, e.g. with minDiscount 0.8 a row at 0.75 is collected,
				// while one at exactly 0.8 is not.
				if (detail.Discount < minDiscount)
				{
					DataRow row = minDiscountTable.NewRow();
					row["RowIndex"] = detail.__RowIndex + 1;
					row["PtypeCode"] = detail.UserCode;
					row["PtypeFullName"] = detail.FullName;
					row["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
					row["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
					minDiscountTable.Rows.Add(row);
				}
			}

			if (minDiscountTable.Rows.Count > 0)
			{
				// All offending rows are reported together in one confirm with the collected
				// table, not one row at a time.
				BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, minDiscountTable);
			}
		}

		/// <summary>
		/// 卖价验证，任意类型的，不论赠送与否，都验证
		/// </summary>
		private void CheckSalePrice()
		{
			string errMsg = string.Empty;
			decimal topbuyprice = 0;
			string topbuyprice4ICE = string.Empty;
			for (int ii = 0; ii < this.BuyOrderBillEntity.Details.Count; ii++)
			{
				var detail = this.BuyOrderBillEntity.Details[ii];
				// Only rows whose index is above CheckIndex are checked, e.g. CheckIndex 2 checks
				// rows 3 onward and -1 checks them all; each confirm below carries ii.
				if (this.BuyOrderBillEntity.CheckIndex < ii)
				{							
					// The limit is fetched for every row past CheckIndex, gifts included, since
					// the gift test comes later.
					topbuyprice = topBuyPriceCheck(detail.PID, this.BuyOrderBillEntity.SID);
					errMsg = string.Empty;
					// HighControlPrice 0 compares Price, 1 compares DiscountPrice, and any other
					// value compares TaxPrice.
					var checkPrice = UserConfigSetting.HighControlPrice == 0 ? detail.Price : (UserConfigSetting.HighControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice);
					// A top price of 0 means no limit is set; otherwise the price must be strictly
					// higher, e.g. 10.5 against a limit of 10 is caught while 10 is not.
					if (!Convert.ToBoolean(detail.IsGift) && "2,3,4".ListContains(UserConfigSetting.TopBuyPriceCheck.ToString()) && topbuyprice != 0 &&
						checkPrice > topbuyprice)
					{
						// Without LIMIT_DEFAULT_TOPBUYPRICE, the limit is masked as "****" in the
						// message.
						if (!LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
						{
							topbuyprice4ICE = "****";
						}
						else
						{
							topbuyprice4ICE = topbuyprice.ToPriceDisplay();
						}
						errMsg += String.Format("◆ 进价（ {0}  元）高于最高进价（ {1}  元）！\n\n", checkPrice.ToString(), topbuyprice4ICE);
						if (!string.IsNullOrEmpty(errMsg))
						{
							// Only the call matching the TopBuyPriceCheck value can raise: 2 a
							// WithBillConfirm confirm, 3 a TopBuyPriceCheckPSW confirm, and 4 a
							// hard error.
							BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.TopBuyPriceCheck == 2, String.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, errMsg), MsgType.WithBillConfirm, ii);
							BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.TopBuyPriceCheck == 3, String.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, errMsg), MsgType.TopBuyPriceCheckPSW, ii);
							BillHandleResultException.ThrowError(UserConfigSetting.TopBuyPriceCheck == 4, String.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, errMsg));
						}

					}

				}
			}
		}


		/// <summary>
		/// Returns 0 when the mode is not 2, 3 or 4, when no price row exists, or when the column
		/// is null; CheckSalePrice treats 0 as no limit.
		/// </summary>
		private decimal topBuyPriceCheck(int pid, int sid)
		{
			#region 最高进价提取
			decimal result = 0;

			//借用方法的声明检查信控中该品的最高进价
			if ("2,3,4".ListContains(UserConfigSetting.TopBuyPriceCheck.ToString()))
			{
				//是否启动调价门店差异
				bool storeTypeDiff = false;
				dynamic pricetype = IDbContext.QueryFirstOrDefault(@"SELECT pricetype FROM bas_stype WHERE sid=@sid", new { sid = sid }, IDbContext.Transaction);
				// A truthy pricetype flag on the store switches the lookup to the per-store price
				// table.
				if (pricetype != null && Convert.ToBoolean(pricetype.pricetype))
				{
					storeTypeDiff = true;
				}
				//若门店类型差异调价启动那就按照门店类型的最高进价
				string _sqlsalepricemin = @"select TOP 1 topbuyprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
				if (storeTypeDiff)
				{
					// The per-store table is keyed by both PID and SID, while the general table
					// uses PID only; both read the base-unit row.
					_sqlsalepricemin = @"select TOP 1 topbuyprice from Bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
				}
				dynamic valueLimitBuyTopbuyprice = IDbContext.QueryFirstOrDefault(_sqlsalepricemin, new { PID = pid, SID = sid }, IDbContext.Transaction);
				if (valueLimitBuyTopbuyprice == null)
				{
					result = 0;
				}
				else
				{
					// A null topbuyprice column becomes 0 through the null-coalescing operator.
					result = valueLimitBuyTopbuyprice.topbuyprice ?? 0;
				}
			}
			#endregion
			return result;
		}
		#endregion
	}
}

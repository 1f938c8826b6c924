/*
 * Imports whole sale bills from spreadsheet rows. Verify checks each parsed bill and adds one
 * result per detail row. SaveExcelData turns each bill that still has no error message into a
 * SaleBillEntity and passes it to the domain service to save. Verify writes each bill's error text
 * back onto its DTO, so bills it rejects are skipped when saving. Both methods lay results out as
 * consecutive runs of DetailNum entries per bill, in list order. Before saving, DetailFeeTotal
 * converts fees with the bill's rate, and PackageModel fills import defaults and header totals.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.Config;
using System.Linq.Expressions;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill
{
	/// <summary>
	/// The class is registered under this name, so it is looked up by the string
	/// "SaleBillImportProvider".
	/// </summary>
	[IocServiceNamed("SaleBillImportProvider")]
	public class SaleBillImportProvider : WholeBillImport, ITransientDependency
	{
		private readonly ISaleBillDomainService domainService;
		private IGalbeniaObjectMapper mapper { get; set; }
		public SaleBillImportProvider(ISaleBillDomainService domainService, IGalbeniaObjectMapper mapper)
		{
			this.domainService = domainService;
			this.mapper = mapper;

		}
		/// <summary>
		/// errinde is the flat position in resultList, one slot per detail row across all bills.
		/// resultList must already hold at least the sum of every bill's DetailNum entries, because
		/// results are written by index, not added.
		/// </summary>
		public override void SaveExcelData(object data, List<ResultData> resultList)
		{
			int tworld = 1;
			int errinde = 0;
			try
			{
				List<WholeIndexModelDto> list = data as List<WholeIndexModelDto>;
				for (int i = 0; i < list.Count; i++)
				{
					SaleBillEntity model = new SaleBillEntity();
					model.Details = new List<SaleBillDetailEntity>();
					model.UserDefineDetail = new List<UserDefineBillDetailEntity>();
					model.UserDefineIndex = new UserDefineBillIndexEntity();
					var modelDto = list[i];
					// calcType 0 uses Rate as given; any other value uses its reciprocal. For
					// example, Rate 4 with calcType 1 gives 0.25. A null Rate makes rate null, and
					// rate.Value below then throws into the catch.
					decimal? rate = modelDto.calcType == 0 ? modelDto.Rate : tworld / (modelDto.Rate);
					if (!String.IsNullOrEmpty(modelDto.ErrMsg))
					{
						// A bill that already failed keeps the results Verify gave it; only the
						// index moves past its rows.
						errinde += modelDto.DetailNum;
						continue;
					}
					//验证成功后要对数据进行转换处理；主要表体处理
					model = mapper.Map<SaleBillEntity>(modelDto);
					// DetailFeeTotal and PackageModel read Count and Sum on FeeAccount, so it must
					// not be null here.
					if (model.FeeAccount == null) model.FeeAccount = new List<FeeAccountEntity>();
					foreach (var fee in modelDto.FeeSharelist)
					{
						var fsModel = new FeeAccountEntity();
						fsModel.FeeAID = fee.FeeAID != null ? fee.FeeAID.Value : 0;
						fsModel.FeeBID = fee.FeeBID.Value;
						fsModel.NTotalFee = fee.NTotalFee;
						// The local amount is the foreign amount times rate, then rounded by
						// ToTotal. For example, 100 at rate 0.25 gives 25.
						fsModel.TotalFee = ((fee.NTotalFee) * rate.Value).ToTotal();
						foreach (var tm in fee.feeaccountlist)
						{
							var detailModel = new FeeMulAccountDetailEntity();
							detailModel.FeePayAID = (long)tm.FeePayAID;
							detailModel.NTotalInMoney = tm.NFeeTotalInMoney;
							detailModel.TotalInMoney = ((tm.NFeeTotalInMoney) * rate.Value).ToTotal();
							fsModel.FeeMulAccountDetails.Add(detailModel);
						}
						model.FeeAccount.Add(fsModel);
					}

					model.KOutID = modelDto.KID.Value;
					DetailFeeTotal(modelDto, model);
					PackageModel(model);
					// Deposits are set after PackageModel, and a null deposit is saved as 0.
					model.TotalInMoney = modelDto.Deposit == null ? 0 : modelDto.Deposit.Value;
					model.NTotalInMoney = modelDto.NDeposit == null ? 0 : modelDto.NDeposit.Value;
					ResultInfo result = domainService.ImportBill(dbContext, model);
					string errStr = "导入验证失败!";
					if (result.IsSuccess())
						errStr = "";
					else
						errStr = result.Msg;
					// Every detail row of the bill gets the same message. ReturnID is 0 on success
					// and -2 on failure.
					for (int ss = 0; ss < modelDto.DetailNum; ss++)
					{
						resultList[errinde] = new ResultData { ErrMsg = errStr, ReturnID = result.IsSuccess() ? 0 : -2, RowID = errinde };
						errinde++;
					}

				}
			}
			catch (Exception ex)
			{
				// An exception marks the current bill's rows and all later rows as failed; bills
				// already saved earlier in the loop keep their results.
				for (int ss = errinde; ss < resultList.Count; ss++)
				{
					resultList[ss].ErrMsg = ex.Message;
					resultList[ss].ReturnID = -2;
				}
			}
		}

		/// <summary>
		/// Converts row fees with the same rate rule as SaveExcelData and sets the bill's pay type.
		/// Row fees are kept only when the first header fee line is "我方支付" (we pay).
		/// </summary>
		public void DetailFeeTotal(WholeIndexModelDto dto, SaleBillEntity bill)
		{
			//汇率
			int tworld = 1;
			bill.FeeDetails = new List<FeeDetailEntity>();
			decimal? rate = dto.calcType == 0 ? dto.Rate : tworld / (dto.Rate);
			// One fee detail is built per row that has a fee, all charged to the first fee
			// account. __RowIndex is the row's position in dto.Details.
			if ((dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付") && (dto.Details.Any(t => t.NTotalFee != null)) && bill.FeeAccount.Count > 0)
			{
				//表头费用和表体费用不平导单只有在（我方支付）的情况下并且表体和表头中费用金额都不为0
				foreach (var details in dto.Details.Where(t => t.NTotalFee != null))
				{
					var feeDetailsModel = new FeeDetailEntity() { FeeAID = bill.FeeAccount[0].FeeAID, NTotalFee = details.NTotalFee.Value, __RowIndex = dto.Details.IndexOf(details), TotalFee = (details.NTotalFee.Value * rate.Value).ToTotal() };
					bill.FeeDetails.Add(feeDetailsModel);
				}
			}
			//重新计算表体费用
			if ((dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付"))
			{
				foreach (var item in bill.Details)
				{
					if (item.NTotalFee != 0)
						item.TotalFee = (item.NTotalFee * rate).ToTotalFormatting();
				}
			}
			else
				foreach (var item in bill.Details)
				{
					// When it is not we-pay, or there is no header fee line, all row fees are
					// cleared to zero.
					item.NTotalFee = 0;
				}
			if (dto.FeeSharelist.Count > 0)
			{
				// "代客垫付" (advance on the customer's behalf) maps to ValetAdvances, and any other
				// text maps to WePay. With no fee lines, FeePayType is left as mapped.
				bill.FeePayType = dto.FeeSharelist[0].FeePayType == "代客垫付" ? FeePayType.ValetAdvances : FeePayType.WePay;
			}
		}
		/// <summary>
		/// Fills defaults for an imported draft bill and derives header totals from the detail
		/// rows, fee accounts and their pay-account lines. It must run after FeeAccount and Details
		/// are filled.
		/// </summary>
		public void PackageModel(SaleBillEntity bill)
		{
			if (bill == null) return;
			bill.BillNumberId = -1;
			bill.PackWay = "";
			bill.Maker = SessionManager.EID;
			bill.Draft = true;
			bill.ArticlesNumber = "";
			bill.WayBillcode = bill.WayBillcode == null ? "" : bill.WayBillcode;
			bill.RedReason = bill.RedReason == null ? "" : bill.RedReason;
			bill.DeliveryAddress = bill.DeliveryAddress == null ? "" : bill.DeliveryAddress;

			bill.TaxMoney = bill.Details.Sum(t => t.TaxMoney);
			bill.NTaxMoney = bill.Details.Sum(t => t.NTaxMoney);
			// Discounts are split by IsService: service rows feed the service discount fields, and
			// other rows feed the plain discount fields.
			bill.ServiceDiscountMoney = bill.Details.Where(t => t.IsService == true).Sum(t => t.DiscountTotal);
			bill.NServiceDiscountMoney = bill.Details.Where(t => t.IsService == true).Sum(t => t.NDiscountTotal);
			bill.DiscountMoney = bill.Details.Where(t => t.IsService == false).Sum(t => t.DiscountTotal);
			bill.NDiscountMoney = bill.Details.Where(t => t.IsService == false).Sum(t => t.NDiscountTotal);
			bill.TotalFee = bill.FeeAccount.Sum(t => t.TotalFee);
			bill.NTotalFee = bill.FeeAccount.Sum(t => t.NTotalFee);
			bill.NFeeTotalInMoney = bill.FeeAccount.Sum(t => t.FeeMulAccountDetails.Sum(e => e.NTotalInMoney));
			bill.FeeTotalInMoney = bill.FeeAccount.Sum(t => t.FeeMulAccountDetails.Sum(e => e.TotalInMoney));
			bill.SID = UserInfoSetting.SID;
			bill.IfAudit = IfAuditStatus.NoNeedAudit;
			bill.VipId = -1;
			bill.IsImport = 1;
			bill.PrePriceNum = 0;
			int detailrow = 0;
			foreach (var item in bill.Details)
			{
				item.MUnitMsg = "";
				item.FloatUnitMsg = "";
				// Detail rows are renumbered from 0 in their current order.
				item.__RowIndex = detailrow;
				item.PriceSource = "excel导入";
				item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;
                item.EID = bill.EID;
				item.PriceStyle = "0";
				detailrow++;
			}
			foreach (var item in bill.MultAType)
			{
				item.Total = item.TotalInMoney;
			}
			int urow = 0;
			foreach (var item in bill.UserDefineDetail)
			{
				item.__RowIndex = urow;
				item.InOrOut = 1;
				urow++;
			}
			if (bill.FeeAccount?.Count > 0)
			{
				foreach (var item in bill.FeeAccount)
				{
					if (item.FeeMulAccountDetails?.Count > 0)
					{
						// With one pay account, the fee account takes that account's id and
						// amounts. With several, the id is -9999 and the amounts are summed.
						if (item.FeeMulAccountDetails.Count == 1)
						{
							item.FeePayAID = Convert.ToInt32(item.FeeMulAccountDetails[0].FeePayAID);
							item.NTotalInMoney = item.FeeMulAccountDetails[0].NTotalInMoney;
							item.TotalInMoney = item.FeeMulAccountDetails[0].TotalInMoney;
						}
						else
						{
							item.FeePayAID = -9999;
							item.NTotalInMoney = item.FeeMulAccountDetails.Sum(t => t.NTotalInMoney);
							item.TotalInMoney = item.FeeMulAccountDetails.Sum(t => t.TotalInMoney);
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds detailNum results for one bill. Success gives ReturnID 0 and empty text. On
		/// failure, if errorNum is set, only that row gets the real message and the others get a
		/// generic one. For example, detailNum 3 and errorNum 1 gives generic, real, generic. If
		/// errorNum is null, every row gets the real message.
		/// </summary>
		private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
		{
			if (input == null) //验证成功
			{
				for (int i = 0; i < detailNum; i++)
				{
					output.Add(new ResultData(rowId, 0, ""));
				}
			}
			else
			{
				for (int i = 0; i < detailNum; i++)
				{
					string errStr = errorNum != null ? "导入验证失败" : input.ErrorMessage;
					output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : errStr));
				}
			}
		}
		/// <summary>
		/// Returns the first failed check as a ValidationResult, or null when every check passes.
		/// On row-level failures it sets dto.ErrNum to the zero-based row. A null AlertDay is
		/// defaulted to 9999 as a side effect.
		/// </summary>
		public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto)
		{
			if (dto.AlertDay != null)
			{
				if (dto.AlertDay.Value < 0)
					return new ValidationResult("单据收款期限不能小于0！");
			}
			else
				dto.AlertDay = 9999;
			//当表体没有费用的时候表头的费用才有意义
			if (!(dto.Details.Any(t => t.NTotalFee != null && t.NTotalFee != 0) && dto.FeeSharelist?.Count > 0) && dto.FeeSharelist != null && dto.FeeSharelist.Count > 0)
			{
				//表头费用合计与表体费用合计必须相同
				if ((dto.FeeSharelist != null && dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付" ? (dto.FeeSharelist.Sum(t => t.NTotalFee)) : (dto.Details.Sum(t => t.NTotalFee))) != dto.Details.Sum(t => t.NTotalFee))
				{
					// This check runs only when fee lines exist and no row has a nonzero fee.
					// Under we-pay, the header fee sum must then equal the row fee sum. For
					// example, header fees of 50 with no row fees are rejected.
					return new ValidationResult("表体“费用金额”的和与表尾“费用金额”的值不等！");
				}
			}
			if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType != "我方支付")
			{
				// When it is not we-pay, the first fee line's paid amounts may not exceed its fee.
				// For example, fee 100 with payments totalling 120 is rejected.
				if ((dto.FeeSharelist.Count > 0) && (dto.FeeSharelist[0].feeaccountlist.Count > 0) && (dto.FeeSharelist[0].feeaccountlist.Sum(t => t.NFeeTotalInMoney)) > (dto.FeeSharelist[0].NTotalFee))
				{
					return new ValidationResult("代客垫付：费用金额合计不能小于费用实付金额");
				}
			}
			#region 表头验证IsError为true后续判断不进行验证
			//收付互抵金额大于单据金额是否允许                   
			if (UserConfigSetting.PaymentSreceived == 0)
			{
				// With the PaymentSreceived setting at 0, offsets taken from other bills may not
				// exceed this bill's total.
				if ((dto.NTotalMoney) < (dto.MultAType.Sum(t => t.NTotalInMoney)))
				{
					return new ValidationResult("系统不允许原业务单据收付款大于本单金额");
				}
			}
			#endregion

			#region 表体验证
			// r is zero-based for ErrNum, and messages show r + 1.
			int r = 0;
			int round = DigitConfigSetting.GetRountDigit(DigitType.Price);
			foreach (WholeBillModelDto detail in list)
			{
				//效期验证
				List<ValidationResult> listproduce = CommonAppValidator.CheckProduceValiGoods(dbContext, detail.PID.Value, detail.ProduceDate, detail.GoodsNumber, detail.ValidDate, r + 1);
				if (listproduce.HasError())
				{
					dto.ErrNum = r;
					return listproduce.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
				}
				if ((detail.IsService) && !String.IsNullOrEmpty(detail.Serial))
				{
					dto.ErrNum = r;
					return new ValidationResult("明细表中第" + (r + 1) + "行信息错误：服务商品，不能输入序列号!");
				}
				if ((UserConfigSetting.IsFreeItem && detail.ItemTypeID > 0) && (detail.ItemID == null || detail.ItemID <= 0))
				{
					dto.ErrNum = r;
					return new ValidationResult("明细表中第" + (r + 1) + "行信息错误：该商品必须填写正确的自由项");
				}
				// Row fees are read against FeeSharelist[0]; a bill with a negative row fee but no
				// header fee line is refused.
				if (detail.NTotalFee != null && detail.NTotalFee < 0 && (dto.FeeSharelist.Count == 0 || dto.FeeSharelist[0].FeePayType != "我方支付"))
				{
					dto.ErrNum = r;
					return new ValidationResult("明细表中第" + (r + 1) + "行信息错误：费用金额不能小于0");
				}
				else if (detail.NTotalFee != null)
				{
					string str = detail.NTotalFee.ToString();

					if (str.IndexOf('.') > 0)
					{

						// Counts the digits after the point in the decimal's text, which keeps
						// trailing zeros. For example, "12.345" has length 6 and the point at 2,
						// so 6 - 3 = 3 digits, which fails when round is 2.
						if ((str.Length - (str.IndexOf('.') + 1)) > round)
						{
							dto.ErrNum = r;
							return new ValidationResult("明细表中第" + (r + 1) + "行信息错误：费用金额小数位数不能超过系统配置金额小数位数");
						}

					}
				}
				r++;
			}
			int j = 1;
			// j counts pay-account lines across all fee lines, starting at 1, so ErrNum is that
			// running position minus one.
			foreach (WholeFeeShare ws in dto.FeeSharelist)
			{
				if (ws.feeaccountlist != null && ws.feeaccountlist.Count > 0)
				{

					foreach (var ist in ws.feeaccountlist)
					{
						string str = ist.NFeeTotalInMoney.ToString();

						if (str.IndexOf('.') > 0)
						{
							if ((str.Length - (str.IndexOf('.') + 1)) > round)
							{
								dto.ErrNum = j - 1;
								return new ValidationResult("表尾费用第" + j + "行信息错误：费用实付金额小数位数不能超过系统配置金额小数位数");
							}

						}
						j++;

					}
				}

			}

			#endregion
			return null;
		}
		/// <summary>
		/// Produces one result per detail row for every bill. n is the 1-based bill number used as
		/// RowID.
		/// </summary>
		public override List<ResultData> Verify(object data)
		{
			try
			{
				List<ResultData> resultlist = new List<ResultData>();
				List<WholeIndexModelDto> list = data as List<WholeIndexModelDto>;
				int n = 1;
				foreach (var item in list)
				{
					if (string.IsNullOrEmpty(item.ErrMsg))
					{
						var result = VerifyDetaiData(item.Details, item);
						// The message is stored on the DTO so that SaveExcelData skips bills that
						// failed here; an empty string marks success.
						item.ErrMsg = result != null ? result.ErrorMessage : "";
						AddValidResult(resultlist, result, n, item.DetailNum, item.ErrNum);
					}
					else
					{
						for (int i = 0; i < item.DetailNum; i++)
						{
							// For bills that arrive with an error, ErrNum picks the row that shows
							// the real message, as in AddValidResult.
							string errStr = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
							if (item.ErrNum != null && i == item.ErrNum)
							{
								errStr = item.ErrMsg;
							}
							var model = new ResultData(n, -2, errStr);
							resultlist.Add(model);
						}
					}
					n++;
				}
				return resultlist;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}

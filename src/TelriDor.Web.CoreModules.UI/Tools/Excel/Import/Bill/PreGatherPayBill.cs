/*
 * Turns an Excel sheet of prepaid bills into bill models with detail rows, checks each bill head
 * and then each detail against the database, and records an error message on every detail that
 * fails. It then writes a result per sheet row back into the table and saves, through the
 * pre-settle bill service, only the bills with no detail errors. DataTableToBillList or
 * HashObjectListToBillList must run first, because DealMessage, GetBillList and SaveBill all read
 * the list they build. HeadProcess and BodyProcess use the shared _dbContext, which is open only
 * inside DataTableToBillList.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.PreGatherPayBill;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
	public class PreGatherPayBill: Bill, TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.IBill
	{
		/// <summary>
		/// Stays null until DataTableToBillList or HashObjectListToBillList runs, so the later
		/// calls need one of them first.
		/// </summary>
		private List<PreGatherPayBillModel> _importBillList;
		/// <summary>
		/// Gives the converter the name of the detail collection property, so sheet rows are
		/// grouped into NewDetails.
		/// </summary>
		private List<string> _detailNames;
		public PreGatherPayBill(int billtype)
		{
			// The int is cast without a check; an unsupported value only shows up later, when
			// HeadProcess returns its bill type error.
			_configInfo.SetBillType((ExcelType)billtype);
			_detailNames = new List<string>() { "NewDetails" };
		}
		public void DataTableToBillList(DataTable excelData)
		{
			_importBillList = new List<PreGatherPayBillModel>();
			var listBills = excelData.DataTableConvertBillEntityList<PreGatherPayBillModel,PreGatherPayBillDetailModel>(_detailNames);
            // _dbContext is disposed when this block ends, so HeadProcess and BodyProcess cannot
            // be used outside it.
            using (_dbContext = base.DbContextFacotry.Create())
			{
                foreach (PreGatherPayBillModel bill in listBills)
                {
                    // The bill is added before validation so that failed bills still keep their
                    // place for DealMessage's row indexing.
                    _importBillList.Add(bill);

                    bill.BillType = (int)this._configInfo.billtype;
                    string headErr = HeadProcess<PreGatherPayBillModel>(bill);
                    if (!string.IsNullOrEmpty(headErr))
                    {
                        // A head error is copied to every detail so each sheet row shows it; body
                        // checks are skipped and the bill's totals stay unset.
                        for (int i = 0; i < bill.NewDetails.Count; i++)
                        {
                            bill.NewDetails[i].ErrorMsg = headErr;
                        }
                    }
                    else
                    {
                        decimal totalMoney = 0;
                        decimal nTotalMoney = 0;
                        foreach (var detail in bill.NewDetails)
                        {
                            string bodyErr = this.BodyProcess<PreGatherPayBillModel, PreGatherPayBillDetailModel>(bill, detail);
                            if (!string.IsNullOrEmpty(bodyErr))
                            {
                                detail.ErrorMsg = bodyErr;
                                // A failed detail adds nothing to the totals. Example: details
                                // with NTotal 100 and 50 that pass, plus one that fails, give
                                // NTotalMoney 150.
                                continue;
                            }

                            if (detail.Total.HasValue)
                            {
                                totalMoney = totalMoney + detail.Total.Value;
                            }
                            if (detail.NTotal.HasValue)
                            {
                                nTotalMoney = nTotalMoney + detail.NTotal.Value;
                            }
                        }
                        bill.TotalMoney = totalMoney;
                        bill.NTotalMoney = nTotalMoney;
                    }
                }
            }
		}
		private string HeadProcess<T>(T bill)
		{
			string errMsg = string.Empty;
			BillHeadProcess headProcess = new BillHeadProcess(_dbContext, this._configInfo);
			// PreIniProcess returns nothing; only PreProcess can stop the head check here.
			headProcess.PreIniProcess<T>(bill);
			errMsg = headProcess.PreProcess<T>(bill);
			if (!string.IsNullOrEmpty(errMsg))
			{
				return errMsg;
			}

			enumBaseInfoChecker checker_BtypeType = enumBaseInfoChecker.None;
			enumBaseInfoChecker checker_dealBtypeType = enumBaseInfoChecker.None;
			// The bill type decides whether the business units are checked as customers or as
			// suppliers; any other type fails before the base checks.
			switch (this._configInfo.billtype)
			{
				case ExcelType.PREGATHER_VCHTYPE:
					checker_BtypeType = enumBaseInfoChecker.BtypeCustomer;
					checker_dealBtypeType = enumBaseInfoChecker.DealBtypeCustomer;
					break;
				case ExcelType.PREPAY_VCHTYPE:
					checker_BtypeType = enumBaseInfoChecker.BtypeSupply;
					checker_dealBtypeType = enumBaseInfoChecker.DealBtypeSupply;
					break;
				default:
					return "单据类型错误!";
			}

			// The flags are OR-ed so one BaseChecker call covers all these head fields at once.
			errMsg = headProcess.BaseChecker<T>(bill, enumBaseInfoChecker.Stype | checker_BtypeType | checker_dealBtypeType
							| enumBaseInfoChecker.Etype | enumBaseInfoChecker.Department
							| enumBaseInfoChecker.Currency | enumBaseInfoChecker.AcAccountWithCurrency);
			if (!string.IsNullOrEmpty(errMsg))
			{
				return errMsg;
			}
			return string.Empty;
		}

		private string BodyProcess<T, U>(T bill, U detail)//U detail绑定参数，不能改U detail为dynamic
		{
			string errMsg = string.Empty;
			// Draft is set to 1 on every detail before the item and amount checks run.
			detail.SetPropertyValue("Draft", 1);//默认值
			AcItemsProcess acItemProcess = new AcItemsProcess(_dbContext, this._configInfo);
			errMsg = acItemProcess.Process<U>(detail, AcItemsProcess.AcItemType.ZhItem);
			if (!string.IsNullOrEmpty(errMsg))
			{
				return errMsg;
			}
			CalculationProcess calc = new CalculationProcess(_dbContext, this._configInfo);
			errMsg = CheckData<U>(detail, calc);
			if (!string.IsNullOrEmpty(errMsg))
			{
				return errMsg;
			}

			// A missing rate counts as 1; calcType is read by reflection and cast to CalcType,
			// then CalNTotal derives Total from NTotal, the calc type and the rate.
			decimal NTotal = (detail.GetDecimalValue<U>("NTotal") ?? -1);
			decimal rate = (bill.GetDecimalValue<T>("Rate") ?? 1);
			CalcType calType = (CalcType)bill.GetPropertyInfo<T>("calcType").GetValue(bill);
			decimal total;
			calc.CalNTotal(NTotal, out total, calType, rate);
			detail.SetPropertyValue<U>("Total", total);
			return string.Empty;
		}

		/// <summary>
		/// 表体非BD数据检查
		/// </summary>
		public string CheckData<T>(T detail, CalculationProcess calc)
		{
			//原币金额不能小于零
			decimal nTotal = detail.GetDecimalValue<T>("NTotal") ?? -1;
			string err = string.Empty;

			// A blank NTotal reads as -1 and lands here. A value of zero or less passes only when
			// the config flag for this bill type allows it, and then it also skips the
			// decimal-place and size checks.
			if (nTotal <= 0)
			{
				if (_configInfo.billtype.Equals(ExcelType.PREGATHER_VCHTYPE))
				{
				    if (TelriDor.Web.Config.UserConfigSetting.PrecollectCashIsNegative) return err;
					
				}else if (_configInfo.billtype.Equals(ExcelType.PREPAY_VCHTYPE))
			    {
                    if (TelriDor.Web.Config.UserConfigSetting.PrepayCashIsNegative) return err;
                }
				return "原币金额没填或原币金额小于等于零!";
			}

			//原币金额小数位数不超过2位
			if (!calc.CheckDecimalFractionLenByType(nTotal, CalculationProcess.NumberType.Total))
			{
				return "原币金额小数位数大于2位!";
			}
			if (!calc.CheckDecimalSizeByType(nTotal, CalculationProcess.NumberType.Total))
			{
				return "原币金额大小超出系统允许最大范围!";
			}
			return string.Empty;
		}
		public DataTable DealMessage(DataTable excelData, string validOrSave = "验证")
		{
			// i walks the sheet rows in the order of bills and details, so the rows must match the
			// converter's detail order one to one.
			int i = 0;
            foreach (PreGatherPayBillModel bill in _importBillList)
            {
                foreach (PreGatherPayBillDetailModel detail in bill.NewDetails)
                {
                    if (!string.IsNullOrEmpty(detail.ErrorMsg))
                    {
                        excelData.Rows[i]["result"] = detail.ErrorMsg;
                    }
                    else
                    {
                        // With the default argument, a clean row gets the 验证 prefix; callers pass
                        // another word for the save step.
                        excelData.Rows[i]["result"] = validOrSave + "成功!";
                    }
                    i++;
                }
            }
            return excelData;
		}
		/// <summary>
		/// 获取保存数据对象列表
		/// </summary>
		public List<object> GetBillList()
		{
			List<object> list = new List<object>();
			foreach (PreGatherPayBillModel model in _importBillList)
			{
				list.Add(model);
			}
			return list;
		}
		/// <summary>
		/// HashObject转为特定实体
		/// </summary>
		public void HashObjectListToBillList(List<HashObject> billListData)
		{
			_importBillList = new List<PreGatherPayBillModel>();

			foreach (HashObject billEntity in billListData)
			{
				// No validation runs on this path; any ErrorMsg carried in the hash data is kept
				// and still decides whether SaveBill skips the bill.
				PreGatherPayBillModel entity = billEntity.ToEntity<PreGatherPayBillModel>();
                _importBillList.Add(entity);
			}
		}
		/// <summary>
		/// 保存数据
		/// </summary>
		public void SaveBill()
		{
			var saveService = Manger.Resolve<IPreSettleBillAppService>();

			// A bill is saved only if none of its details has an ErrorMsg.
			foreach (var entity in _importBillList.Where(
							bill=> bill.NewDetails.Count(detail=>!string.IsNullOrEmpty(detail.ErrorMsg))==0 //排除有错误数据的单据
							))
			{
					PreSettleBillInput input = AutoMapper.Mapper.Map<PreSettleBillInput>(entity);
					input.Details  = AutoMapper.Mapper.Map<List<PreSettleBillInputDetail>>(entity.NewDetails);
				   
					BillResultOutput res = saveService.Save(input);
					// The save counts as failed when Errors has any entry or the result message is
					// non-empty; a null Result with no errors counts as success.
					if ((res.Errors != null && res.Errors.Count > 0) || !string.IsNullOrEmpty(res.Result?.Message))
					{
						// When Errors has entries only its first message is used; otherwise the
						// result message is taken.
						string errMsg = (res.Errors == null || res.Errors.Count == 0) ? res.Result.Message : res.Errors[0].ErrorMessage;
						if (!string.IsNullOrEmpty(errMsg))
						{
							// input.Details was mapped from NewDetails, so both indexes refer to
							// the same detail, and each one gets the save error.
							for (int i = 0; i < input.Details.Count; i++)
							{
								entity.NewDetails[i].ErrorMsg = errMsg;
							}
						}
					}
					else
					{
						// On success an operation log is written only if the named logger resolves
						// and reports that writing is on.
						var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
						if (logger != null && logger.IsWrite("BillOperationLogExecute"))
						{
							BillOperationLogHandler.RecordExcelBillLog(input);
						}
					}
			}
		}
	}
}

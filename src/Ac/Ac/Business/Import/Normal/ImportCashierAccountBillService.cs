/*
 * Imports one bank-account bill row. It checks the Excel text fields and turns the currency,
 * cashier account, and optional settlement type, handler and counterparty into ids. It then
 * converts the amounts and inserts one Ac_Bill_Cashier_Account_Db record. Initialization must run
 * first, because Import reads the row it stores. Every CustomError.Check call comes before the
 * insert, which is the last step.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Import;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using Models;
using System;
using System.Linq;
using Ac.Sdk.S3.Service.Utils;
using Tallenex.Business.Import;

namespace Ac.Business.Import.Normal
{
	public class ImportCashierAccountBillService : ImportBase
	{
		Ac_Bill_Cashier_Account_Import_Dto excelData;

		public override void Initialization(ImportExportBase currentData, ExcelImportType importType)
		{
			excelData = (Ac_Bill_Cashier_Account_Import_Dto)currentData;
		}

		public override string Import()
		{
			CustomError.Check(BasicVerify.Required(excelData.Acfullname, "银行账户名称", 200));
			CustomError.Check(BasicVerify.RequiredDateTime(excelData.BusinessDate, "业务日期", "yyyy-MM-dd"));
			CustomError.Check(BasicVerify.Length(excelData.Efullname, "经手人名称", 100));
			CustomError.Check(BasicVerify.Length(excelData.SettlementNo, "结算号", 200));
			CustomError.Check(BasicVerify.Length(excelData.Bfullname, "对方单位编号", 200));

			if (!excelData.CidName.IsNullOrWhiteSpace())
			{
				// Names are matched ignoring case, so "usd" finds "USD". The id and rate found are
				// written back onto the row object. With no currency name, the row's own Cid and
				// Rate are used, and each falls back to 1 below when it is 0.
				var currency = CacheCurrency.Data.FirstOrDefault(p => p.fullname.ToLower().Equals(excelData.CidName.ToLower()));

				CustomError.Check(currency == default, "币种名称不存在");

				excelData.Cid = (int)currency.cid;
				excelData.Rate = currency.rate;
			}

			CustomError.Check(BasicVerify.Range(excelData.BorrowTotalY, "原币借方", decimal.MinValue, decimal.MaxValue, CacheDigit.Data["Total"].Digits));
			CustomError.Check(BasicVerify.Range(excelData.LoanTotalY, "原币贷方", decimal.MinValue, decimal.MaxValue, CacheDigit.Data["Total"].Digits));
			CustomError.Check(BasicVerify.Length(excelData.Comment, "摘要", 500));

			var saveData = new Ac_Bill_Cashier_Account_Dto
			{
				BusinessDate = DateTime.Parse(excelData.BusinessDate),
				SettlementNo = excelData.SettlementNo,
				Cid = excelData.Cid == 0 ? 1 : excelData.Cid,
				Rate = excelData.Rate == 0 ? 1 : excelData.Rate,
				BorrowTotalY = excelData.BorrowTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.BorrowTotalY),
				LoanTotalY = excelData.LoanTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.LoanTotalY),
				Comment = excelData.Comment
			};
			// Dropping the time of day means a row dated on the period's first day passes the
			// start-date comparison, whatever its time.
			saveData.BusinessDate = saveData.BusinessDate.Date;
			// The current cashier period for 2 is tried first, then the cashier period lookup.
			// Null from both counts as no period set.
			var startDate = CacheCashierCurrentPeriod.GetData(2)?.FbeginData ?? CacheCashierPeriod.GetData(2)?.FbeginData;
			CustomError.Check(startDate == null, "出纳期间未设置");
			CustomError.Check(saveData.BusinessDate < startDate, $"业务日期必须是>=当前出纳期间的开始日期({startDate.Value.Format("yyyy-MM-dd")})");
			// Exactly one side must be non-zero. Debit "100" with an empty credit gives 100/0 and
			// passes. Both blank gives 0/0 and fails, and "100" with "50" also fails.
			CustomError.Check(saveData.BorrowTotalY == 0 && saveData.LoanTotalY == 0, "借贷方不能同时为空或0");
			CustomError.Check(saveData.BorrowTotalY != 0 && saveData.LoanTotalY != 0, "借贷方不能同时有值");

			// Only a bank-type account that is not stopped and whose full name equals the trimmed
			// name is accepted. It is joined to Ac_Bas_Account_Db on Aid to read ValidCid.
			var data = DbManger.BizDb.Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db>((p, a) => p.FullName == excelData.Acfullname.Trim() && p.AccountType == (long)Ac.Model.Enum.CashierAccountType.BankAccount && p.IsStop == false && p.Aid == a.Id)
				.Select((p, a) => new { Caid = p.Id, ValidCid = a.ValidCid }).First();

			CustomError.Check(data == null, "银行账户不是有效的账户，请确认所选账户是否为银行类型的未停用账户");
			// ValidCid 0 allows only Cid 1, and ValidCid 9999 or 1 allows any currency. Any other
			// value must equal Cid.
			CustomError.Check(data.ValidCid == 0 && saveData.Cid != 1, "账户不支持当前币种");
			CustomError.Check(data.ValidCid != 9999 && data.ValidCid > 1 && data.ValidCid != saveData.Cid, "账户不支持当前币种");

			saveData.Caid = data.Caid;

			#region 经手人  对方单位

			if (!excelData.SettlementTypeName.IsNullOrWhiteSpace())
			{
				// 结算方式
				msg = BasicsInfoUtilis.ProcessSettlementType(saveData, excelData.SettlementTypeName, MatchingPattern.FullName, p => p.SettlementType);
				CustomError.Check(!msg.IsNullOrEmpty(), msg);
			}
			if (!excelData.Efullname.IsNullOrWhiteSpace())
			{
				// 经手人
				msg = BasicsInfoUtilis.ProcessEtype(saveData, excelData.Efullname, MatchingPattern.FullName, p => p.Eid, "经手人名称");
				CustomError.Check(!msg.IsNullOrEmpty(), msg);
			}
			if (!excelData.Bfullname.IsNullOrWhiteSpace())
			{
				// 对方单位
				msg = BasicsInfoUtilis.ProcessBtype(saveData, excelData.Bfullname, MatchingPattern.UserCode, p => p.Bid, "对方单位编号");
				CustomError.Check(!msg.IsNullOrEmpty(), msg);
			}

			#endregion

			// Cid 1 amounts are copied as they are. Other currencies go through ToTotalB with the
			// currency id.
			if (saveData.Cid == 1)
			{
				saveData.LoanTotal = saveData.LoanTotalY;
				saveData.BorrowTotal = saveData.BorrowTotalY;
			}
			else 
			{
				saveData.LoanTotal = saveData.LoanTotalY.ToTotalB(saveData.Cid);
				saveData.BorrowTotal = saveData.BorrowTotalY.ToTotalB(saveData.Cid);
			}
			saveData.SourceType = 3;
			saveData.CreateId = LoginUserInfo.UserID;
			saveData.Sid = 2;

			var info = ObjectMapper.Mapping<Ac_Bill_Cashier_Account_Db>(saveData);
			info.AddFill(null);
			DbManger.Insertable(info);

			return string.Empty;
		}
	}
}

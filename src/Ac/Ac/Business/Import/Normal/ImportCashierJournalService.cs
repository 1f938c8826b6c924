/*
 * Imports one cashier journal row into Ac_Bill_Cashier_Journal_Db. It follows the same path as the
 * bank-account bill import: check, resolve, convert, insert. Unlike that import, it accepts any
 * cashier account that is not stopped, of any type. It also checks an optional settlement date,
 * remark, department and counter-subject. It takes the period start from PeriodService and assigns
 * the record id itself before the insert.
 */
using Ac.Business.Core;
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.IBusiness.Cashier;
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
	public class ImportCashierJournalService : ImportBase
	{
		Ac_Bill_Cashier_Journal_Import_Dto excelData;

		public override void Initialization(ImportExportBase currentData, ExcelImportType importType)
		{
			// Initialization must run before Import, which reads this field. The cast expects the
			// DTO that BaseImport pairs with CashierJournalBill.
			excelData = (Ac_Bill_Cashier_Journal_Import_Dto)currentData;
		}

		public override string Import()
		{
			CustomError.Check(BasicVerify.Required(excelData.Acfullname, "出纳账户名称", 200));
			CustomError.Check(BasicVerify.RequiredDateTime(excelData.BusinessDate, "业务日期", "yyyy-MM-dd"));
			CustomError.Check(BasicVerify.Length(excelData.Afullname, "对方科目编号", 200));
			CustomError.Check(BasicVerify.Length(excelData.Bfullname, "对方单位编号", 200));
			CustomError.Check(BasicVerify.Length(excelData.Efullname, "经手人名称", 200));
			CustomError.Check(BasicVerify.Length(excelData.Dfullname, "部门名称", 200));
			CustomError.Check(BasicVerify.Length(excelData.Comment, "摘要", 500));
			CustomError.Check(BasicVerify.Length(excelData.Remark, "备注", 500));
			// SettlementDate may be blank. Only a filled value has to match yyyy-MM-dd, and it is
			// parsed again when the record is built.
			CustomError.Check(BasicVerify.DateTime(excelData.SettlementDate, "结算日期", "yyyy-MM-dd"));
			CustomError.Check(BasicVerify.Length(excelData.SettlementNo, "结算号", 200));

			CustomError.Check(BasicVerify.Range(excelData.BorrowTotalY, "原币借方", decimal.MinValue, decimal.MaxValue, CacheDigit.Data["Total"].Digits));
			CustomError.Check(BasicVerify.Range(excelData.LoanTotalY, "原币贷方", decimal.MinValue, decimal.MaxValue, CacheDigit.Data["Total"].Digits));

			if (!excelData.CidName.IsNullOrWhiteSpace())
			{
				// Full names are matched ignoring case. The id and rate found overwrite the row's
				// Cid and Rate before the 0-to-1 fallbacks below.
				var currency = CacheCurrency.Data.FirstOrDefault(p => p.fullname.ToLower().Equals(excelData.CidName.ToLower()));

				CustomError.Check(currency == default, "币种名称不存在");

				excelData.Cid = (int)currency.cid;
				excelData.Rate = currency.rate;
			}

			var saveData = new Ac_Bill_Cashier_Journal_Dto
			{
				BusinessDate = DateTime.Parse(excelData.BusinessDate).Date,
				Cid = excelData.Cid == 0 ? 1 : excelData.Cid,
				Rate = excelData.Rate == 0 ? 1 : excelData.Rate,
				BorrowTotalY = excelData.BorrowTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.BorrowTotalY),
				LoanTotalY = excelData.LoanTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.LoanTotalY)
			};

			// Exactly one side must be non-zero. An empty debit with credit "30" gives 0/30 and
			// passes. Both empty or both filled is rejected.
			CustomError.Check(saveData.BorrowTotalY == 0 && saveData.LoanTotalY == 0, "借贷方不能同时为空或0");
			CustomError.Check(saveData.BorrowTotalY != 0 && saveData.LoanTotalY != 0, "借贷方不能同时有值");

			var startDate = PeriodService.CurrentCashierStartDate(2);
			// DateTime.MinValue is taken to mean no cashier period is set.
			CustomError.Check(startDate == DateTime.MinValue, "出纳期间未设置");
			CustomError.Check(saveData.BusinessDate < startDate, $"业务日期必须是>=当前出纳期间的开始日期({startDate.Format("yyyy-MM-dd")})");

			// There is no account-type filter, so any cashier account with the trimmed full name
			// qualifies if it is not stopped.
			var data = DbManger.BizDb.Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db>((p, a) => p.FullName == excelData.Acfullname.Trim() && p.IsStop == false && p.Aid == a.Id)
				.Select((p, a) => new { Caid = p.Id, ValidCid = a.ValidCid }).First();

			CustomError.Check(data == null, "出纳账户不是有效的账户，请确认所选账户是否存在且未停用");
			// ValidCid 0 allows only Cid 1, and 9999 or 1 allows any currency. Any other value
			// must equal the row's Cid.
			CustomError.Check(data.ValidCid == 0 && saveData.Cid != 1, "账户不支持当前币种");
			CustomError.Check(data.ValidCid != 9999 && data.ValidCid > 1 && data.ValidCid != saveData.Cid, "账户不支持当前币种");

			saveData.Caid = data.Caid;

			#region 科目 经手人 对方单位 部门

			if (!excelData.SettlementTypeName.IsNullOrWhiteSpace())
			{
				// 结算方式
				msg = BasicsInfoUtilis.ProcessSettlementType(saveData, excelData.SettlementTypeName, MatchingPattern.FullName, p => p.SettlementType);
				CustomError.Check(!msg.IsNullOrEmpty(), msg);
			}
			// The counter-subject and the counterparty are matched by user code. Settlement type,
			// handler and department are matched by full name.
			if (!excelData.Afullname.IsNullOrWhiteSpace())
			{
				// 科目
				msg = BasicsInfoUtilis.ProcessAccount(saveData, excelData.Afullname, MatchingPattern.UserCode, p => p.Aid, "对方科目编号");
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
				msg = BasicsInfoUtilis.ProcessBtype(saveData, excelData.Bfullname, MatchingPattern.UserCode, p => p.Bid);
				CustomError.Check(!msg.IsNullOrEmpty(), msg);
			}
			if (!excelData.Dfullname.IsNullOrWhiteSpace())
			{
				// 部门
				msg = BasicsInfoUtilis.ProcessDtype(saveData, excelData.Dfullname, MatchingPattern.FullName, p => p.Did);
				CustomError.Check(!msg.IsNullOrEmpty(), msg);
			}

			#endregion

			if (saveData.Cid == 1)
			{
				saveData.LoanTotal = saveData.LoanTotalY;
				saveData.BorrowTotal = saveData.BorrowTotalY;
			}
			else
			{
				// Currencies other than Cid 1 have their original-currency amounts converted with
				// ToTotalB.
				saveData.LoanTotal = saveData.LoanTotalY.ToTotalB(saveData.Cid);
				saveData.BorrowTotal = saveData.BorrowTotalY.ToTotalB(saveData.Cid);
			}

			var info = ObjectMapper.Mapping<Ac_Bill_Cashier_Journal_Db>(saveData);

			// Mid is given the new Id, so the two are equal for an imported journal line.
			info.Id = IdTools.NextId();
			info.Mid = info.Id;
			info.Sid = 2;
			info.CreateDate = DateTime.Now;
			info.CreateId = LoginUserInfo.UserID;
			// These fields are set on the entity after mapping, straight from the row. A blank
			// settlement date leaves SettlementDate as the mapping produced it.
			if (!string.IsNullOrWhiteSpace(excelData.SettlementDate))
			{
				info.SettlementDate = DateTime.Parse(excelData.SettlementDate).Date;
			}
			info.SettlementNo = excelData.SettlementNo;
			info.Comment = excelData.Comment;
			info.Remark = excelData.Remark;
			info.SourceType = 7;

			DbManger.Insertable(info);

			return string.Empty;
		}
	}
}

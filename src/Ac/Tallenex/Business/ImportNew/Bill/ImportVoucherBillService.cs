/*
 * Imports one accounting voucher from spreadsheet rows, with the first row carrying the header
 * fields. Initialization must run first because it fills the row list and firstRow, which the
 * other members read. SimpleVerification checks text formats, the debit/credit split per row and
 * the overall balance. Import then resolves accounts, currencies and auxiliary codes for each row.
 * It drops zero lines, rechecks the line count and balance, and saves the header and lines in one
 * transaction. Each check writes msg and passes the offending row to ProcessMsg; a true result
 * ends the method with false.
 */
using Tallenex.Business.Import;
using Tallenex.Business.Import.Utilities;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ac.IBusiness.Import;
using Ac.Model.System.Excel;
using Ac.Model.System.ExcelNew;
using Ac.Model.System.ExcelNew.Entity;
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.IBusiness.Bill;
using Ac.Model.Enum.Bill;
using Ac.Sdk.S3.Service.Utils;

namespace Tallenex.Business.ImportNew.Bill
{
    public class ImportVoucherBillService : ImportBaseNew
    {
        /// <summary>
        /// 凭证实体数据
        /// </summary>
        List<Ac_Bill_Voucher_Import_Dto> excelDataList;

        /// <summary>
        /// Voucher header built in Import; its Id becomes the Mid of every saved line.
        /// </summary>
        Ac_Bill_Voucher_Index_Db dbIndex;

        /// <summary>
        /// 分录
        /// </summary>
        List<Ac_Bill_Voucher_Item_Db> dbItem;

        /// <summary>
        /// 第一行
        /// </summary>
        Ac_Bill_Voucher_Import_Dto firstRow;

        /// <summary>
        /// An empty row list makes the index at 0 throw, so at least one row is expected.
        /// </summary>
        public override void Initialization(IEnumerable<ImportExportBase> list, ImportParametersDto par)
        {
            base.Initialization(list, par);
            excelDataList = ConvertDto<Ac_Bill_Voucher_Import_Dto>(list);
            firstRow = excelDataList[0];
        }

        /// <summary>
        /// Header fields are checked only on row 0, while account, currency, amount and quantity
        /// fields are checked on every row. Import relies on these checks because it converts the
        /// same text with int.Parse and decimal.Parse.
        /// </summary>
        public override bool SimpleVerification()
        {
            if (excelDataList.Count < 2)
            {
                msg = "凭证分录行少于两行";
                if (ProcessMsg(firstRow)) return false;
            }

            // The balance check runs before the per-row checks, so an unparseable debit or credit
            // is reported before any format error.
            if (!CheckBorrowLoan()) return false;
            if (ProcessMsg(firstRow)) return false;

            for (var i = 0; i < excelDataList.Count; i++)
            {
                var item = excelDataList[i];
                if (i == 0)
                {
                    //基础检验信息：是否为空、是否符合主表要求
                    msg = BasicVerify.RequiredDateTime(item.BillDate, "凭证日期", "yyyy-MM-dd");
                    if (ProcessMsg(item)) return false;

                    // The allowed set matches the array in Import, where the position gives the
                    // enum value.
                    msg = BasicVerify.RequiredRange(item.Type, "凭证字", new string[] { "记", "收", "付", "转" });
                    if (ProcessMsg(item)) return false;

                    msg = BasicVerify.Required(item.VoucherNo, "凭证号");
                    if (ProcessMsg(item)) return false;

                    // The bound of int.MaxValue keeps the later int.Parse in Import within range.
                    msg = BasicVerify.Range(item.VoucherNo, "凭证号", decimal.One, int.MaxValue, 0);
                    if (ProcessMsg(item)) return false;

                    if (!item.AttachCount.IsNullOrWhiteSpace())
                    {
                        msg = BasicVerify.Range(item.AttachCount, "附件数", decimal.Zero, int.MaxValue, 0);
                        if (ProcessMsg(item)) return false;
                    }

                    if (!item.Comment.IsNullOrWhiteSpace())
                    {
                        msg = BasicVerify.Length(item.Comment, "备注", 500);
                        if (ProcessMsg(item)) return false;
                    }
                }

                if (!item.CommentDetail.IsNullOrWhiteSpace())
                {
                    msg = BasicVerify.Length(item.CommentDetail, "摘要", 500);
                    if (ProcessMsg(item)) return false;
                }

                msg = BasicVerify.Required(item.AUserCode, "科目编号", 50);
                if (ProcessMsg(item)) return false;

                // The code must be 4 to 50 digits only. For example, 1001 passes, while 100 and
                // 10A1 fail.
                if (!Regex.IsMatch(item.AUserCode, "^\\d{4,50}$"))
                {
                    msg = "科目编号格式错误，必须是3位以上纯数字";
                    if (ProcessMsg(item)) return false;
                }

                if (!item.CUserCode.IsNullOrWhiteSpace())
                {
                    msg = BasicVerify.Length(item.CUserCode, "币种编号", 200);
                    if (ProcessMsg(item)) return false;
                }
                // This uses an exact empty-string comparison, so it fires only when the currency
                // text is "" and the rate text is not.
                if (item.CUserCode == string.Empty && item.Rate != string.Empty)
                {
                    msg = "汇率不为空时，币种编号为必填项";
                    if (ProcessMsg(item)) return false;
                }
                //汇率>0的数字，当原币不为本币时为必填项
                if (!item.Rate.IsNullOrWhiteSpace())
                {
                    // The decimal places allowed for each amount come from configDigit, keyed by
                    // field name.
                    msg = BasicVerify.Range(item.Rate, "汇率", decimal.Zero, decimal.MaxValue, configDigit["ExchangeRate"]);
                    if (ProcessMsg(item)) return false;
                }

                if (!item.Total.IsNullOrWhiteSpace())
                {
                    msg = BasicVerify.Range(item.Total, "原币金额", decimal.MinValue, decimal.MaxValue, configDigit["Total"]);
                    if (ProcessMsg(item)) return false;
                }

                //借贷金额判断
                SetMsg((item.BorrowTotal.IsNullOrWhiteSpace() || item.BorrowTotal == "0") && (item.LoanTotal.IsNullOrWhiteSpace() || item.LoanTotal == "0"), "本币借方、本币贷方不能同时为空或0");
                if (ProcessMsg(item)) return false;
                // A line must be one-sided. A debit of "100" with a credit of "50" is rejected.
                SetMsg(item.BorrowTotal?.Length > 0 && item.BorrowTotal != "0" && item.LoanTotal?.Length > 0 && item.LoanTotal != "0", "本币借方、本币贷方不能同时有非0的值");
                if (ProcessMsg(item)) return false;

                if (!item.BorrowTotal.IsNullOrWhiteSpace())
                {
                    msg = BasicVerify.Range(item.BorrowTotal, "本币借方", decimal.MinValue, decimal.MaxValue, configDigit["Total"]);
                    if (ProcessMsg(item)) return false;
                }
                if (!item.LoanTotal.IsNullOrWhiteSpace())
                {
                    msg = BasicVerify.Range(item.LoanTotal, "本币贷方", decimal.MinValue, decimal.MaxValue, configDigit["Total"]);
                    if (ProcessMsg(item)) return false;
                }

                if (!item.Qty.IsNullOrWhiteSpace())
                {
                    msg = BasicVerify.Range(item.Qty, "数量", decimal.MinValue, decimal.MaxValue, configDigit["Qty"]);
                    if (ProcessMsg(item)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 检验借贷方不平衡
        /// </summary>
        /// <returns></returns>
        private bool CheckBorrowLoan()
        {
            //借贷方报表层金额相等
            decimal borrowTotal = default;
            decimal loanTotal = default;
            foreach (var item in excelDataList)
            {
                if (!item.BorrowTotal.IsNullOrWhiteSpace())
                {
                    var bo = decimal.TryParse(item.BorrowTotal, out var bar);
                    if (bo)
                        borrowTotal += bar;
                    else
                    {
                        msg = "本币借方不是有效数字录入";
                        if (ProcessMsg(item)) return false;
                    }
                }

                if (!item.LoanTotal.IsNullOrWhiteSpace())
                {
                    var lo = decimal.TryParse(item.LoanTotal, out var lar);
                    if (lo)
                        loanTotal += lar;
                    else
                    {
                        msg = "本币贷方不是有效数字录入";
                        if (ProcessMsg(item)) return false;
                    }
                }
            }
            if (borrowTotal != loanTotal)
            {
                msg = $"借贷不平衡，借方：{borrowTotal} 贷方：{loanTotal}";
                if (ProcessMsg(firstRow)) return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the header from the first row, then turns each row into a line. A line is
        /// accepted only after its account, currency and auxiliary codes resolve. The totals are
        /// checked again on the parsed values before anything is written.
        /// </summary>
        public override bool Import()
        {
            dbIndex = new Ac_Bill_Voucher_Index_Db();
            dbItem = new List<Ac_Bill_Voucher_Item_Db>();

            // Sid 2 matches the filter GetAccountDictionary applies to accounts.
            dbIndex.Sid = 2;
            dbIndex.BillDate = DateTime.Parse(firstRow.BillDate).Date;
            msg = BillDataService.VocherBillDataCheck(dbIndex);
            if (ProcessMsg(firstRow)) return false;

            // The leading empty entry shifts positions, so 记 maps to 1, 收 to 2, 付 to 3 and 转 to 4
            // before the cast.
            dbIndex.Type = (BillVoucherType)Array.IndexOf(new string[] { string.Empty, "记", "收", "付", "转" }, firstRow.Type);
            dbIndex.VoucherNo = int.Parse(firstRow.VoucherNo);
            dbIndex.AttachCount = firstRow.AttachCount.IsNullOrWhiteSpace() ? 0 : int.Parse(firstRow.AttachCount);
            dbIndex.Comment = firstRow.Comment ?? string.Empty;
            dbIndex.SourceType = 20;

            // This runs before the duplicate check, so the check sees whatever it sets on dbIndex.
            IocManager.Resolve<IVoucherBillService>().VoucherTypeNoSet(dbIndex);

            //凭证号是否重复
            if (BillCodeService.VocherNoRepeatCheck(dbIndex))
                msg = "凭证号已存在";
            if (ProcessMsg(firstRow)) return false;

            //键值对字典：编号为Key，科目模型为Value
            Dictionary<string, Ac_Bas_Account_Db> accountDict = null;
            // Fetches all accounts for the distinct codes in one query. Later lookups are
            // exact-key matches on the stored UserCode.
            accountDict = BasicsInfoUtilisNew.GetAccountDictionary(excelDataList.Select(p => p.AUserCode).Distinct().ToArray(), Ac.Model.System.Excel.Entity.MatchingPattern.UserCode);
            for (int i = 0; i < excelDataList.Count; i++)
            {
                var excelData = excelDataList[i];
                var dbEvery = new Ac_Bill_Voucher_Item_Db();

                var accountModel = accountDict.ContainsKey(excelData.AUserCode) ? accountDict[excelData.AUserCode] : null;
                if (accountModel == null)
                {
                    msg = BasicsInfoUtilis.GetNotExistMsg("科目编号", excelData.AUserCode);
                    if (ProcessMsg(excelData)) return false;
                }
                if (accountModel.SonNum > 0)
                {
                    msg = BasicsInfoUtilis.GetClassifyMsg("科目编号", excelData.AUserCode);
                    if (ProcessMsg(excelData)) return false;
                }
                if (accountModel.IsStop)
                {
                    msg = BasicsInfoUtilis.GetStopMsg("科目编号", excelData.AUserCode);
                    if (ProcessMsg(excelData)) return false;
                }

                // An account with ValidCid 0, or a row without a currency code, gets currency 1 at
                // rate 1.
                if (accountModel.ValidCid == 0 || excelData.CUserCode.IsNullOrWhiteSpace())
                {
                    dbEvery.Cid = 1;
                    dbEvery.Rate = 1m;
                }
                // This runs only when the branch above left Cid at 0, meaning a currency code was
                // given for an account that accepts currencies.
                if (dbEvery.Cid == 0 && !excelData.CUserCode.IsNullOrWhiteSpace())
                {
                    // Currency codes are matched case-insensitively against the cached currency
                    // list.
                    var dbCurrency = CacheCurrency.Data.FirstOrDefault(p => p.usercode.ToLower().Equals(excelData.CUserCode.ToLower()));
                    SetMsg(dbCurrency == null, "币种编号不存在");
                    if (ProcessMsg(excelData)) return false;

                    dbEvery.Cid = dbCurrency.cid;

                    // For any currency other than 1 the rate must be present and above zero. For
                    // currency 1 the rate is forced to 1 whatever was entered.
                    SetMsg(dbEvery.Cid != 1 && (excelData.Rate.IsNullOrWhiteSpace() || decimal.Parse(excelData.Rate) <= decimal.Zero), "当币种为外币时，汇率必须是>0的数字");
                    if (ProcessMsg(excelData)) return false;

                    dbEvery.Rate = excelData.Rate.IsNullOrWhiteSpace() ? 1m : decimal.Parse(excelData.Rate);
                    if (dbEvery.Cid == 1)
                    {
                        dbEvery.Rate = 1m;
                    }
                }
                // ValidCid 0 allows only currency 1, and 9999 allows any currency. Values above 1
                // must equal the line's currency; for example, ValidCid 3 accepts currency 3 and
                // rejects currency 1.
                SetMsg(accountModel.ValidCid == 0 && dbEvery.Cid != 1, "币种不是该科目所核算的币种");
                if (ProcessMsg(excelData)) return false;
                SetMsg(accountModel.ValidCid != 9999 && accountModel.ValidCid > 1 && accountModel.ValidCid != dbEvery.Cid, "币种不是该科目所核算的币种");
                if (ProcessMsg(excelData)) return false;

                //检验科目相关属性
                SetMsg(dbEvery.Cid != 1 && (excelData.Total.IsNullOrWhiteSpace() || decimal.Parse(excelData.Total) == decimal.Zero), "当币种为外币时，原币金额必须有值");
                if (ProcessMsg(excelData)) return false;
                // Each enabled account option makes its matching code column mandatory; disabled
                // options skip both this check and the lookup below.
                SetMsg(accountModel.ValidQty && (excelData.Qty.IsNullOrWhiteSpace() || excelData.Qty == "0"), "科目启用核算数量，数量必须是非0的数字");
                if (ProcessMsg(excelData)) return false;
                SetMsg(accountModel.CheckBtype && excelData.BUserCode == string.Empty, "科目启用核算往来，往来单位编号没有录入数据");
                if (ProcessMsg(excelData)) return false;
                SetMsg(accountModel.CheckEmployee && excelData.EUserCode == string.Empty, "科目启用核算职员，职员编号没有录入数据");
                if (ProcessMsg(excelData)) return false;
                SetMsg(accountModel.CheckDepartment && excelData.DUserCode == string.Empty, "科目启用核算部门，部门编号没有录入数据");
                if (ProcessMsg(excelData)) return false;
                SetMsg(accountModel.CheckPtype && excelData.PUserCode == string.Empty, "科目启用核算商品，商品编号没有录入数据");
                if (ProcessMsg(excelData)) return false;

                if (accountModel.CheckBtype)
                {
                    //检验往来单位
                    msg = BasicsInfoUtilis.ProcessBtype(dbEvery, excelData.BUserCode, Ac.Model.System.Excel.Entity.MatchingPattern.UserCode, p => p.Bid);
                    if (ProcessMsg(excelData)) return false;
                }

                if (accountModel.CheckEmployee)
                {
                    msg = BasicsInfoUtilis.ProcessEtype(dbEvery, excelData.EUserCode, Ac.Model.System.Excel.Entity.MatchingPattern.UserCode, p => p.Eid);
                    if (ProcessMsg(excelData)) return false;
                }

                if (accountModel.CheckDepartment)
                {
                    msg = BasicsInfoUtilis.ProcessDtype(dbEvery, excelData.DUserCode, Ac.Model.System.Excel.Entity.MatchingPattern.UserCode, p => p.Did);
                    if (ProcessMsg(excelData)) return false;
                }

                if (accountModel.CheckPtype)
                {
                    msg = BasicsInfoUtilis.ProcessPtype(dbEvery, excelData.PUserCode, Ac.Model.System.Excel.Entity.MatchingPattern.UserCode, p => p.Pid);
                    if (ProcessMsg(excelData)) return false;
                }

                dbEvery.Comment = excelData.CommentDetail ?? string.Empty;

                dbEvery.Aid = accountModel.Id;
                // Empty debit or credit text becomes zero.
                dbEvery.BorrowTotal = !excelData.BorrowTotal.IsNullOrWhiteSpace() ? decimal.Parse(excelData.BorrowTotal) : decimal.Zero;
                dbEvery.LoanTotal = !excelData.LoanTotal.IsNullOrWhiteSpace() ? decimal.Parse(excelData.LoanTotal) : decimal.Zero;
                // For currency 1, Total is whichever side is nonzero; otherwise it is the parsed
                // original amount.
                dbEvery.Total = dbEvery.Cid == 1 ? (dbEvery.BorrowTotal != decimal.Zero ? dbEvery.BorrowTotal : dbEvery.LoanTotal) : decimal.Parse(excelData.Total);
                dbEvery.Qty = accountModel.ValidQty ? decimal.Parse(excelData.Qty) : decimal.Zero;
                // The unit price is the nonzero side divided by the quantity, then passed through
                // ToPrice. For example, a debit of 300 with quantity 4 gives 75 before rounding.
                dbEvery.Price = dbEvery.Qty == 0 ? 0 : ((dbEvery.BorrowTotal != decimal.Zero ? dbEvery.BorrowTotal : dbEvery.LoanTotal) / dbEvery.Qty).ToPrice();
                dbEvery.UnitId = accountModel.ValidQty ? accountModel.UnitId : 0;

                dbItem.Add(dbEvery);
            }

            // Drops lines whose parsed debit and credit are both zero. Such lines can reach this
            // point, for example as "0.00" on both sides, so the count and balance are checked
            // again on the remaining lines.
            dbItem = dbItem.Where(p => p.BorrowTotal != decimal.Zero || p.LoanTotal != decimal.Zero).ToList();
            SetMsg(dbItem.Count() < 2, "凭证分录行少于两行");
            if (ProcessMsg(firstRow)) return false;

            var borrowTotal = dbItem.Sum(p => p.BorrowTotal);
            var loanTotal = dbItem.Sum(p => p.LoanTotal);

            SetMsg(borrowTotal != loanTotal, $"借贷不平衡，借方：{borrowTotal} 贷方：{loanTotal}");
            if (ProcessMsg(firstRow)) return false;

            try
            {
                // Line ids are assigned after AddFill, so each Mid takes dbIndex.Id as it stands
                // after that call.
                dbIndex.AddFill();
                dbIndex.CreateId = LoginUserInfo.UserID;

                dbItem.ForEach(x => { x.Id = IdTools.NextId(); x.Mid = dbIndex.Id; });

                // The header and all lines are inserted in one transaction. Any exception rolls
                // both back and reports the message against the first row.
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Insertable(dbIndex);
                DbManger.InsertableList(dbItem);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception err)
            {
                DbManger.BizDb.Ado.RollbackTran();
                msg = "保存失败：" + err.Message;
                if (ProcessMsg(firstRow)) return false;
            }

            return true;
        }

        void InitItemKeys(Ac_Bill_Voucher_Item_Db x) { x.Id = IdTools.NextId(); x.Mid = dbIndex.Id; }
    }
}

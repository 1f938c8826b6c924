/*
 * Imports the opening balances of one ledger account from spreadsheet rows. The result is one
 * header record plus one item per row that breaks the balance down by quantity or linked records.
 * Initialization keeps the typed rows, SimpleVerification checks formats and sets the opening
 * period and currency, and Import resolves the account and linked records and writes everything.
 * They must run in that order, because Import reads the startPeriod and cid that
 * SimpleVerification sets. The save replaces any earlier opening record for the same account and
 * currency inside one transaction.
 */
using Ac.Core.Cache;
using Ac.Core.Utils;
using Ac.IBusiness.Import;
using Ac.Model;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using Ac.Model.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Ac.Business.Core.Bill;
using Ac.Sdk.S3.Service.Utils;
using Tallenex.Business.Import;

namespace Ac.Business.Import.Special
{
    public class ImportFinanceInitService : ImportBase
    {
        /// <summary>
        /// Holds only rows of the import type, filled by Initialization. Both later passes walk it
        /// by index so that row 0 can be handled specially.
        /// </summary>
        List<Ac_Bas_Finance_Init_Import_Dto> excelDataList;
        /// <summary>
        /// Items built by Import, one per row in row order. They are summed into the header, but
        /// inserted only for accounts with quantity or auxiliary tracking.
        /// </summary>
        List<Ac_Bas_Finance_Init_Item_Db> dbItem;
        /// <summary>
        /// Account found from the first row's code in Import, then used to check and stamp every
        /// row.
        /// </summary>
        Ac_Bas_Account_Db account;
        /// <summary>
        /// Opening period read at the start of SimpleVerification. Its month decides which amount
        /// columns may be filled, and its year and month go into the header.
        /// </summary>
        Ac_Bas_Period_Dto startPeriod;
        /// <summary>
        /// Currency for the whole import, RMB unless the first row names another one. It drives the
        /// currency checks, the conversion to base amounts and the lookup of the record to replace.
        /// </summary>
        int cid = (int)SysCurrency.RMB;
        decimal rate = 1;
        public override void Initialization(IEnumerable<ImportExportBase> list, ExcelImportType importType)
        {
            // OfType drops any row that is not a finance opening row, so a mixed list yields only
            // the matching rows.
            excelDataList = list.OfType<Ac_Bas_Finance_Init_Import_Dto>().ToList();
        }

        /// <summary>
        /// Checks each row's text lengths and number formats without reading the account table. It
        /// returns the first failure message, or an empty string when all rows pass, stopping as
        /// soon as ProcessMsg reports the current msg for a row.
        /// </summary>
        public override string SimpleVerification()
        {
            // Loaded before the loop because the month test inside it depends on it; Import reuses
            // it for the header.
            startPeriod = PeriodService.GetStartUsingPeroidInfo();
            for (int i = 0; i < excelDataList.Count; i++)
            {
                var excelData = excelDataList[i];
                // Account code and currency are read from the first row only; those columns on
                // later rows are neither checked nor used.
                if (i == 0)
                {
                    msg = BasicVerify.Required(excelData.UserCode, "科目编号", 100);
                    if (ProcessMsg(excelData))
                        return msg;
                    if (!excelData.CidName.IsNullOrWhiteSpace())
                    {
                        msg = BasicVerify.Length(excelData.CidName, "币种名称", 100);
                        if (ProcessMsg(excelData))
                            return msg;
                        // Names match case-insensitively on fullname, so a cell typed in lower
                        // case finds a name stored in upper case, and the first match is taken.
                        var tempCurr = CacheCurrency.Data.FirstOrDefault(p => p.fullname.ToLower().Equals(excelData.CidName.ToLower()));
                        SetMsg(tempCurr == null, "币种名称不存在");
                        if (ProcessMsg(excelData))
                            return msg;
                        // cid and rate change only when a currency name is given; a blank cell
                        // keeps RMB and a rate of 1.
                        cid = tempCurr.cid;
                        rate = tempCurr.rate;
                    }
                }
                // Auxiliary names are only length-checked here; whether each is required or
                // forbidden depends on the account and is checked in Import.
                msg = BasicVerify.Length(excelData.Bfullname, "往来单位编号", 200);
                if (ProcessMsg(excelData))
                    return msg;
                msg = BasicVerify.Length(excelData.Efullname, "职员编号", 200);
                if (ProcessMsg(excelData))
                    return msg;
                msg = BasicVerify.Length(excelData.Dfullname, "部门编号", 200);
                if (ProcessMsg(excelData))
                    return msg;
                msg = BasicVerify.Length(excelData.Pfullname, "商品编号", 200);
                if (ProcessMsg(excelData))
                    return msg;

                // Amounts use the decimal places configured for totals and quantities use the
                // quantity setting; the full decimal range is allowed, so negative values pass.
                msg = BasicVerify.Range(excelData.YearTotalY, "年初余额", decimal.MinValue, decimal.MaxValue, CacheDigit.Data[DigitTypeEnum.Total.ToString()].Digits);
                if (ProcessMsg(excelData))
                    return msg;

                // When the books open in the first month of a year there is no year-to-date
                // activity, so all three year columns must be blank; a typed 0 still counts as
                // data and is rejected.
                if (startPeriod.FMonth == 1)
                {
                    SetMsg(!excelData.YearBorrowY.IsNullOrWhiteSpace(), "总账开账期间为年度第一期间，本年累计借方发生额不能录入数据");
                    if (ProcessMsg(excelData))
                        return msg;
                    SetMsg(!excelData.YearLoanY.IsNullOrWhiteSpace(), "总账开账期间为年度第一期间，本年累计贷方发生额不能录入数据");
                    if (ProcessMsg(excelData))
                        return msg;
                    SetMsg(!excelData.PlTotalY.IsNullOrWhiteSpace(), "总账开账期间为年度第一期间，实际损益发生额不能录入数据");
                    if (ProcessMsg(excelData))
                        return msg;
                }
                else
                {
                    // From the second month on these columns are optional but must be valid
                    // numbers.
                    msg = BasicVerify.Range(excelData.YearBorrowY, "本年累计借方发生额", decimal.MinValue, decimal.MaxValue, CacheDigit.Data[DigitTypeEnum.Total.ToString()].Digits);
                    if (ProcessMsg(excelData))
                        return msg;
                    msg = BasicVerify.Range(excelData.YearLoanY, "本年累计贷方发生额", decimal.MinValue, decimal.MaxValue, CacheDigit.Data[DigitTypeEnum.Total.ToString()].Digits);
                    if (ProcessMsg(excelData))
                        return msg;
                    msg = BasicVerify.Range(excelData.PlTotalY, "实际损益发生额", decimal.MinValue, decimal.MaxValue, CacheDigit.Data[DigitTypeEnum.Total.ToString()].Digits);
                    if (ProcessMsg(excelData))
                        return msg;
                }
                msg = BasicVerify.Range(excelData.IniTotalY, "期初余额", decimal.MinValue, decimal.MaxValue, CacheDigit.Data[DigitTypeEnum.Total.ToString()].Digits);
                if (ProcessMsg(excelData))
                    return msg;
                msg = BasicVerify.Range(excelData.IniQty, "期初数量", decimal.MinValue, decimal.MaxValue, CacheDigit.Data[DigitTypeEnum.Qty.ToString()].Digits);
                if (ProcessMsg(excelData))
                    return msg;
            }
            return string.Empty;
        }

        /// <summary>
        /// Resolves the account and each row's linked records, builds the items and a header, and
        /// saves them, returning the first error or an empty string. Amount cells are parsed with
        /// decimal.Parse, which relies on SimpleVerification having accepted them.
        /// </summary>
        public override string Import()
        {
            // Rebuilt on each call so that a repeated import does not keep items from an earlier
            // run.
            dbItem = new List<Ac_Bas_Finance_Init_Item_Db>();
            for (int i = 0; i < excelDataList.Count; i++)
            {
                var excelData = excelDataList[i];
                var tempDbItem = new Ac_Bas_Finance_Init_Item_Db();
                if (i == 0)
                {
                    // The code is trimmed before matching, so a cell with stray spaces still finds
                    // the account; only records with the account Sid are searched.
                    account = DbManger.GetFirst<Ac_Bas_Account_Db>(p => p.Sid == (int)SidTypeEnum.Account && p.UserCode == excelData.UserCode.Trim());
                    SetMsg(account == null, $"科目编号{excelData.UserCode}不存在");
                    if (ProcessMsg(excelData))
                        return msg;

                    // Only leaf accounts, those with no child accounts, can carry opening
                    // balances.
                    SetMsg(account.SonNum > 0, $"科目编号{excelData.UserCode}不能是父类科目");
                    if (ProcessMsg(excelData))
                        return msg;
                    SetMsg(account.IsStop, $"科目编号{excelData.UserCode}已停用");
                    if (ProcessMsg(excelData))
                        return msg;
                    // An account with ValidCid 0 accepts only RMB. The next rule covers accounts
                    // bound to one currency above RMB: such an account accepts only that cid,
                    // while an ALL account accepts any currency.
                    SetMsg(account.ValidCid == 0 && cid != (int)SysCurrency.RMB, "币种不是该科目所核算的币种");
                    if (ProcessMsg(excelData))
                        return msg;
                    SetMsg(account.ValidCid != (int)SysCurrency.ALL && account.ValidCid > (int)SysCurrency.RMB && account.ValidCid != cid, "币种不是该科目所核算的币种");
                    if (ProcessMsg(excelData))
                        return msg;
                }
                // A blank cell or the exact text "0" passes on non profit-and-loss accounts, but
                // "0.00" does not, since the test compares strings.
                SetMsg(account.Type != (int)AcTypeEnum.PL && !excelData.PlTotalY.IsNullOrWhiteSpace() && excelData.PlTotalY != "0", "非损益类科目，不能录入实际损益发生额");
                if (ProcessMsg(excelData))
                    return msg;
                // Quantity is required exactly when the account tracks quantity; otherwise blank
                // or "0" is allowed.
                SetMsg(!account.ValidQty && !excelData.IniQty.IsNullOrWhiteSpace() && excelData.IniQty != "0", "科目未启用核算数量，期初数量不能有数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(account.ValidQty && excelData.IniQty.IsNullOrWhiteSpace(), "科目启用核算数量，期初数量没有录入数据");
                if (ProcessMsg(excelData))
                    return msg;


                // Each of the four auxiliary dimensions follows the same two-way rule: the name
                // must be filled when the account tracks it and empty when it does not.
                SetMsg(!account.CheckBtype && !excelData.Bfullname.IsNullOrWhiteSpace(), "科目未启用核算往来，往来单位不能录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(account.CheckBtype && excelData.Bfullname.IsNullOrWhiteSpace(), "科目启用核算往来，往来单位没有录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(!account.CheckEmployee && !excelData.Efullname.IsNullOrWhiteSpace(), "科目未启用核算职员，职员不能录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(account.CheckEmployee && excelData.Efullname.IsNullOrWhiteSpace(), "科目启用核算职员，职员没有录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(!account.CheckDepartment && !excelData.Dfullname.IsNullOrWhiteSpace(), "科目未启用核算部门，部门不能录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(account.CheckDepartment && excelData.Dfullname.IsNullOrWhiteSpace(), "科目启用核算部门，部门没有录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(!account.CheckPtype && !excelData.Pfullname.IsNullOrWhiteSpace(), "科目未启用核算商品，商品不能录入数据");
                if (ProcessMsg(excelData))
                    return msg;
                SetMsg(account.CheckPtype && excelData.Pfullname.IsNullOrWhiteSpace(), "科目启用核算商品，商品没有录入数据");
                if (ProcessMsg(excelData))
                    return msg;


                // Names are matched by full name, and the found id is written into the item's Bid,
                // Eid, Did or Pid through the selector; a returned message stops the import at
                // this row.
                if (account.CheckBtype)
                {
                    msg = BasicsInfoUtilis.ProcessBtype(tempDbItem, excelData.Bfullname, MatchingPattern.FullName, p => p.Bid);
                    if (ProcessMsg(excelData))
                        return msg;
                }
                if (account.CheckEmployee)
                {
                    msg = BasicsInfoUtilis.ProcessEtype(tempDbItem, excelData.Efullname, MatchingPattern.FullName, p => p.Eid);
                    if (ProcessMsg(excelData))
                        return msg;
                }
                if (account.CheckDepartment)
                {
                    msg = BasicsInfoUtilis.ProcessDtype(tempDbItem, excelData.Dfullname, MatchingPattern.FullName, p => p.Did);
                    if (ProcessMsg(excelData))
                        return msg;
                }
                if (account.CheckPtype)
                {
                    msg = BasicsInfoUtilis.ProcessPtype(tempDbItem, excelData.Pfullname, MatchingPattern.FullName, p => p.Pid);
                    if (ProcessMsg(excelData))
                        return msg;
                }
                // Blank cells become 0; all other cells are parsed as decimals.
                tempDbItem.IniQty = excelData.IniQty.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.IniQty);
                tempDbItem.YearTotalY = excelData.YearTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.YearTotalY);
                tempDbItem.YearBorrowY = excelData.YearBorrowY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.YearBorrowY);
                tempDbItem.YearLoanY = excelData.YearLoanY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.YearLoanY);
                tempDbItem.IniTotalY = excelData.IniTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.IniTotalY);
                tempDbItem.PlTotalY = excelData.PlTotalY.IsNullOrWhiteSpace() ? 0 : decimal.Parse(excelData.PlTotalY);
                dbItem.Add(tempDbItem);
            }
            // One id links the header and all its items through Mid.
            var mid = IdTools.NextId();
            dbItem.ForEach(x =>
            {
                x.Id = IdTools.NextId();
                x.Mid = mid;
                x.Aid = account.Id;

                // The Y fields hold amounts as entered; the paired fields without Y are filled by
                // ToTotalB using the import's cid.
                x.YearTotal = x.YearTotalY.ToTotalB(cid);
                x.YearBorrow = x.YearBorrowY.ToTotalB(cid);
                x.YearLoan = x.YearLoanY.ToTotalB(cid);
                x.IniTotal = x.IniTotalY.ToTotalB(cid);
                x.PlTotal = x.PlTotalY.ToTotalB(cid);


            });
            // Header totals are sums over the items. For example, two rows with opening balances
            // 100 and 50 give an IniTotalY of 150.
            var header = new Ac_Bas_Finance_Init_Db
            {
                Id = mid,
                Sid = (int)SidTypeEnum.Account,
                IniYear = (int)startPeriod.FYear,
                IniMonth = (int)startPeriod.FMonth,
                Cid = cid,
                Aid = account.Id,
                CreateDate = DateTime.Now,
                IniQty = dbItem.Sum(p => p.IniQty),
                YearTotal = dbItem.Sum(p => p.YearTotal),
                YearTotalY = dbItem.Sum(p => p.YearTotalY),
                YearBorrow = dbItem.Sum(p => p.YearBorrow),
                YearBorrowY = dbItem.Sum(p => p.YearBorrowY),
                YearLoan = dbItem.Sum(p => p.YearLoan),
                YearLoanY = dbItem.Sum(p => p.YearLoanY),
                IniTotal = dbItem.Sum(p => p.IniTotal),
                IniTotalY = dbItem.Sum(p => p.IniTotalY),
                PlTotal = dbItem.Sum(p => p.PlTotal),
                PlTotalY = dbItem.Sum(p => p.PlTotalY),

            };

            try
            {
                DbManger.BizDb.Ado.BeginTran();
                // Only one opening record per account and currency is kept, so an existing one is
                // found here and removed with its items before the new one goes in. An Id above 0
                // is taken as a hit.
                var oldId = DbManger.Queryable<Ac_Bas_Finance_Init_Db>().Where(p => p.Aid == account.Id && p.Cid == cid).Select(p => p.Id).First();
                if (oldId > 0)
                {
                    DbManger.Deleteable<Ac_Bas_Finance_Init_Db>(p => p.Id == oldId);
                    DbManger.Deleteable<Ac_Bas_Finance_Init_Item_Db>(p => p.Mid == oldId);
                }
                DbManger.Insertable<Ac_Bas_Finance_Init_Db>(header);
                // Without quantity or auxiliary tracking, the header alone holds the balances,
                // though the items still fed its sums.
                if (account.ValidQty || account.CheckBtype || account.CheckDepartment || account.CheckEmployee || account.CheckPtype)
                {
                    DbManger.InsertableList<Ac_Bas_Finance_Init_Item_Db>(dbItem);
                }
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                // Rolling back also undoes the delete, so a failed save leaves the previous
                // opening record in place; the error comes back as a message rather than being
                // thrown.
                DbManger.BizDb.Ado.RollbackTran();
                return $"保存失败：{ex.Message}";
            }
            return string.Empty;
        }

    }
}

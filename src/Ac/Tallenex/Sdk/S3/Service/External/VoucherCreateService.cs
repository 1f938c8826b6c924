/*
 * Validates and saves a batch of accounting vouchers from external requests, with up to 50 per
 * call. BatchCreate loads the digit and currency settings from caches, then handles each request
 * in turn: it stores the request in the shared `bill` field, runs SimpleVerification for format,
 * balance and per-line checks, and only then runs InsertDb. InsertDb checks the request against
 * stored accounts, currencies and voucher numbers, then writes the header, lines and attachments
 * in one transaction. The helper methods read `bill` and write `msg` instead of taking arguments,
 * so BatchCreate must set `bill` before calling them. Each request yields exactly one response
 * string, in input order: empty on success, otherwise an error message.
 */
using Ac.Business.Core.Bill;
using Tallenex.Business.Import;
using Tallenex.Business.Import.Utilities;
using Ac.Core.Cache;
using Ac.IBusiness.Bill;
using Ac.Model.Bill;
using Ac.Model.Enum.Bill;
using Ac.Model.System;
using Ac.Model.System.Excel.Entity;
using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request.External;
using Ac.Sdk.S3.Service.Utils;
using Microsoft.AspNetCore.StaticFiles;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tallenex.Sdk.S3.Service.External
{
    /// <summary>
    /// 凭证添加
    /// </summary>
    public class VoucherCreateService
    {
        /// <summary>
        /// Shared scratch field for the latest validation message; each check overwrites it, and
        /// SimpleVerification returns its final value.
        /// </summary>
        string msg = string.Empty;

        /// <summary>
        /// The request being processed, set by BatchCreate before SimpleVerification and InsertDb
        /// read it.
        /// </summary>
        RequestVoucherCreate bill;
        Ac_Sys_Finacial_Setting acConfig { get; set; }
        Dictionary<string, string> businessConfig { get; set; }
        /// <summary>
        /// Decimal-digit counts by setting key; "ExchangeRate", "Total" and "Qty" are read by
        /// indexer, so a missing key throws, and BatchCreate's catch turns that into an error entry
        /// for the item.
        /// </summary>
        public Dictionary<string, int> configDigit { get; set; }
        /// <summary>
        /// Currencies keyed by lower-cased user code, so InsertDb lower-cases request codes to make
        /// the lookup case-insensitive; two codes that differ only in case make ToDictionary throw
        /// before any item is processed.
        /// </summary>
        public Dictionary<string, Ac_Bas_Currency_Dto> configCurrency { get; set; }

        /// <summary>
        /// 批量添加凭证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ApiResult<List<string>> BatchCreate(List<RequestVoucherCreate> request)
        {
            if (request.Count > 50)
                return ApiResult<List<string>>.Error("批量添加凭证最多一次添加50张凭证");

            // Settings are reloaded from the caches on every batch, so each call sees the current
            // values.
            acConfig = CacheFinancialParameterSetting.Data;
            configDigit = CacheDigit.Data.ToDictionary(p => p.Key, p => p.Value.Digits);
            configCurrency = CacheCurrency.Data.ToDictionary(p => p.usercode.ToLower(), p => p);

            List<string> response = new List<string>(request.Count);
            string itemMsg = string.Empty;
            // Every branch below adds exactly one entry, so response[i] always belongs to
            // request[i].
            foreach (RequestVoucherCreate item in request)
            {
                try
                {
                    // Must be set before the helper methods run, because they read the current
                    // request from this field.
                    bill = item;

                    itemMsg = SimpleVerification();
                    if (!string.IsNullOrEmpty(itemMsg))
                    {
                        response.Add(itemMsg);
                        continue;
                    }

                    // Runs only after SimpleVerification returned null or empty, so the database
                    // lookups never see malformed input.
                    itemMsg = InsertDb();
                    if (!string.IsNullOrEmpty(itemMsg))
                    {
                        response.Add(itemMsg);
                        continue;
                    }

                    // Reached on success, where InsertDb returned string.Empty, so success shows
                    // as an empty entry.
                    response.Add(itemMsg);
                }
                catch (Exception ex)
                {
                    // The exception is caught per item, so one failing voucher is logged and
                    // reported without stopping the rest of the batch.
                    LogTools.Error(ex, "凭证添加遇到错误");
                    response.Add("凭证添加遇到错误：" + ex.Message);
                }
            }

            return new ApiResult<List<string>>(response);
        }

        /// <summary>
        /// 简单校验
        /// </summary>
        /// <returns></returns>
        private string SimpleVerification()
        {
            // An unset DateTime equals MinValue, so a missing date is caught here.
            if (bill.BillDate == DateTime.MinValue || bill.BillDate == DateTime.MaxValue)
            {
                return $"凭证日期不能为空";
            }

            // Only 1 to 4 are accepted; InsertDb later casts this value straight to
            // BillVoucherType.
            if (!new[] { 1, 2, 3, 4 }.Contains(bill.Type))
            {
                return $"凭证字参数【{bill.Type}】错误";
            }

            // Zero is allowed and means InsertDb should generate the next number.
            if (bill.VoucherNo < 0)
            {
                return $"凭证号参数【{bill.VoucherNo}】错误";
            }

            if (bill.CreateId <= 0)
            {
                return $"创建人id【{bill.CreateId}】错误";
            }

            if (!string.IsNullOrWhiteSpace(bill.Comment))
            {
                msg = BasicVerify.Length(bill.Comment, "备注", 500);
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }

            msg = VerifyUtils.AttachProcess(bill.AttachDetails, 5);
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            // At least two lines are required, e.g. one debit line and one credit line.
            if (bill.ItemDetails == null || bill.ItemDetails.Length < 2)
            {
                return $"分录行不能为空或少于两行";
            }

            // First balance check on the raw request amounts; e.g. debits 100 and 50 against a
            // single credit of 150 pass, and the decimal comparison is exact.
            var bor = bill.ItemDetails.Sum(p => p.BorrowTotal);
            var loa = bill.ItemDetails.Sum(p => p.LoanTotal);
            if (bor != loa)
            {
                return $"借贷不平衡，借方：{bor} 贷方：{loa}";
            }

            // Stops at the first failing line and reports its 1-based position.
            for (int i = 0; i < bill.ItemDetails.Length; i++)
            {
                VoucherItem item = bill.ItemDetails[i];

                msg = VoucherItemSimpleVerification(item);
                if (!string.IsNullOrEmpty(msg))
                {
                    return $"明细第{i + 1}行 " + msg;
                }
            }

            // After the loop, msg holds the last line's result, which is null when every line
            // passed, so callers treat it as success.
            return msg;
        }

        /// <summary>
        /// 简单校验
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string VoucherItemSimpleVerification(VoucherItem item)
        {
            msg = BasicVerify.Length(item.Comment, "备注", 500);
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            msg = BasicVerify.Required(item.AUserCode, "科目编号", 50);
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            // Requires 4 to 50 digits only; e.g. "1001" passes, while "100" and "10A1" fail.
            if (!Regex.IsMatch(item.AUserCode, @"^\d{4,50}$"))
            {
                return "科目编号格式错误，必须是4位及以上纯数字";
            }

            msg = BasicVerify.Length(item.CUserCode, "币种编号", 200);
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            // Only the exact empty string is matched here, so a null code with a nonzero rate is
            // not caught by this check.
            if (item.CUserCode == string.Empty && item.Rate != 0)
            {
                return "汇率不为0时，币种编号为必填项";
            }

            // A zero rate skips the range check; InsertDb separately requires a rate above zero
            // for foreign currencies.
            if (item.Rate != 0)
            {
                // The range is checked using the decimal-digit count configured under
                // "ExchangeRate".
                msg = BasicVerify.Range(item.Rate, "汇率", 0, decimal.MaxValue, configDigit["ExchangeRate"]);
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }

            if (item.Total != 0)
            {
                msg = BasicVerify.Range(item.Total, "原币金额", decimal.MinValue, decimal.MaxValue, configDigit["Total"]);
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }

            // Exactly one side must be nonzero: Borrow 100 with Loan 0 passes, while both 0 or
            // both 100 fail.
            if (item.BorrowTotal == 0 && item.LoanTotal == 0)
            {
                return "本币借方、本币贷方不能同时0";
            }
            if (item.BorrowTotal != 0 && item.LoanTotal != 0)
            {
                return "本币借方、本币贷方不能同时有非0的值";
            }
            if (item.BorrowTotal != 0)
            {
                msg = BasicVerify.Range(item.BorrowTotal, "本币借方", decimal.MinValue, decimal.MaxValue, configDigit["Total"]);
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }
            if (item.LoanTotal != 0)
            {
                msg = BasicVerify.Range(item.LoanTotal, "本币贷方", decimal.MinValue, decimal.MaxValue, configDigit["Total"]);
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }

            if (item.Qty != 0)
            {
                msg = BasicVerify.Range(item.Qty, "数量", decimal.MinValue, decimal.MaxValue, configDigit["Qty"]);
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }

            return null;
        }

        /// <summary>
        /// 添加凭证
        /// </summary>
        /// <returns></returns>
        private string InsertDb()
        {
            // Header and lines are built in memory; nothing is written until the transaction at
            // the end.
            Ac_Bill_Voucher_Index_Db dbIndex = new Ac_Bill_Voucher_Index_Db();
            List<Ac_Bill_Voucher_Item_Db> dbItem = new List<Ac_Bill_Voucher_Item_Db>();

            // The creator id is checked through BasicsInfoUtilis.ProcessEtype before any header
            // field is used.
            msg = BasicsInfoUtilis.ProcessEtype(bill.CreateId, "创建人id");
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            dbIndex.CreateId = bill.CreateId;
            dbIndex.Sid = 2;
            // The time part is dropped, so the date check and numbering work on the calendar day.
            dbIndex.BillDate = bill.BillDate.Date;
            // The check gets a header with only CreateId, Sid and BillDate set, so these three
            // assignments must come first.
            msg = BillDataService.VocherBillDataCheck(dbIndex);
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            dbIndex.Type = (BillVoucherType)bill.Type;
            dbIndex.VoucherNo = bill.VoucherNo;

            dbIndex.AttachCount = bill.AttachDetails?.Length ?? 0;
            dbIndex.Comment = bill.Comment ?? string.Empty;
            dbIndex.SourceType = 19;

            // Type and BillDate must already be set, because both numbering and the duplicate
            // check use them together with Sid.
            if (bill.VoucherNo == 0)
            {
                var numProvider = BillCodeService.GetNewVocherNo(new VocherNoCodeDto { BillDate = dbIndex.BillDate, Sid = dbIndex.Sid, Type = dbIndex.Type });
                dbIndex.VoucherNo = numProvider;
            }
            else if (BillCodeService.VocherNoRepeatCheck(dbIndex))
            {
                return "凭证号已存在";
            }

            // Called only once the voucher number is final, whether it was generated or supplied.
            IocManager.Resolve<IVoucherBillService>().VoucherTypeNoSet(dbIndex);

            //获取科目数据并做基础校验
            Dictionary<string, Ac_Bas_Account_Db> accountDic = null;
            {
                // Distinct codes mean each account is fetched once, and every missing code is
                // reported in one message; e.g. for 1001 and 6601 with only 1001 found, the
                // message lists 6601.
                string[] accountCodeArr = bill.ItemDetails.Select(p => p.AUserCode).Distinct().ToArray();

                accountDic = BasicsInfoUtilisNew.GetAccountDictionary(accountCodeArr, MatchingPattern.UserCode);
                // Except compares exact strings, so a code counts as found only when the returned
                // dictionary key matches the request text.
                string[] accountCodeExcept = accountCodeArr.Except(accountDic.Keys.ToArray()).ToArray();
                if (accountCodeExcept.Length != 0)
                {
                    return $"科目编号【{string.Join(",", accountCodeExcept)}】在系统中不存在";
                }
            }

            #region 分录行校验

            for (int i = 0; i < bill.ItemDetails.Length; i++)
            {
                VoucherItem rebateItem = bill.ItemDetails[i];

                Ac_Bill_Voucher_Item_Db voucherItem = new Ac_Bill_Voucher_Item_Db();

                // This lookup always hits, because the check above already returned for any code
                // missing from accountDic.
                Ac_Bas_Account_Db accountDb = accountDic[rebateItem.AUserCode];
                // Accounts with SonNum above zero are rejected with the message from
                // GetClassifyMsg, if it is non-empty.
                if (accountDb.SonNum > 0)
                {
                    msg = BasicsInfoUtilis.GetClassifyMsg("科目编号", rebateItem.AUserCode);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return $"明细第{i + 1}行 {msg}";
                    }
                }
                if (accountDb.IsStop)
                {
                    msg = BasicsInfoUtilis.GetStopMsg("科目编号", rebateItem.AUserCode);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return $"明细第{i + 1}行 {msg}";
                    }
                }

                // This and the next condition are complements: with ValidCid 0 or no currency
                // code, the line uses local currency with Cid 1 and rate 1, and the request's rate
                // is ignored.
                if (accountDb.ValidCid == 0 || string.IsNullOrWhiteSpace(rebateItem.CUserCode))
                {
                    voucherItem.Cid = 1; //未填写币种编号的时候取本币 CID为1
                    voucherItem.Rate = 1M;
                }
                if (accountDb.ValidCid != 0 && !string.IsNullOrWhiteSpace(rebateItem.CUserCode))
                {
                    if (configCurrency.ContainsKey(rebateItem.CUserCode.ToLower()))
                    {
                        Ac_Bas_Currency_Dto currencyDto = configCurrency[rebateItem.CUserCode.ToLower()];


                        // ValidCid 9999 accepts any currency; any other value must equal the
                        // currency's cid. E.g. account ValidCid 3 with currency cid 5 gives an
                        // error.
                        if (accountDb.ValidCid != 9999 && currencyDto.cid != accountDb.ValidCid)
                        {
                            return $"明细第{i + 1}行 币种编号{rebateItem.CUserCode}不是该科目所核算的币种";
                        }
                        voucherItem.Cid = currencyDto.cid;
                        voucherItem.Rate = rebateItem.Rate;
                    }
                    else
                    {
                        return $"明细第{i + 1}行 币种编号【{rebateItem.CUserCode}】在系统中不存在";
                    }
                }

                // Foreign-currency lines need a rate above zero and a nonzero original amount; a
                // code that resolves to cid 1 is treated as local currency and skips both checks.
                if (voucherItem.Cid != 1 && rebateItem.Rate <= 0)
                {
                    return $"明细第{i + 1}行 币种编号【{rebateItem.CUserCode}】为外币，汇率必须是>0的数字";
                }
                if (voucherItem.Cid != 1 && rebateItem.Total == 0)
                {
                    return $"明细第{i + 1}行 币种编号【{rebateItem.CUserCode}】为外币，原币金额必须录入值";
                }

                // Each auxiliary code is resolved only when the account requires that dimension
                // and a code is given; the Process* helpers write the resolved id into voucherItem
                // through the selector lambda.
                if (accountDb.CheckBtype && !string.IsNullOrWhiteSpace(rebateItem.BUserCode))
                {
                    msg = BasicsInfoUtilis.ProcessBtype(voucherItem, rebateItem.BUserCode, MatchingPattern.UserCode, p => p.Bid, null);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return $"明细第{i + 1}行 {msg}";
                    }
                }

                if (accountDb.CheckEmployee && !string.IsNullOrWhiteSpace(rebateItem.EUserCode))
                {
                    msg = BasicsInfoUtilis.ProcessEtype(voucherItem, rebateItem.EUserCode, MatchingPattern.UserCode, p => p.Eid, null);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return $"明细第{i + 1}行 {msg}";
                    }
                }
                if (accountDb.CheckDepartment && !string.IsNullOrWhiteSpace(rebateItem.DUserCode))
                {
                    msg = BasicsInfoUtilis.ProcessDtype(voucherItem, rebateItem.DUserCode, MatchingPattern.UserCode, p => p.Did, null);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return $"明细第{i + 1}行 {msg}";
                    }
                }
                if (accountDb.CheckPtype && !string.IsNullOrWhiteSpace(rebateItem.PUserCode))
                {
                    msg = BasicsInfoUtilis.ProcessPtype(voucherItem, rebateItem.PUserCode, MatchingPattern.UserCode, p => p.Pid, null);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return $"明细第{i + 1}行 {msg}";
                    }
                }

                voucherItem.Comment = rebateItem.Comment ?? string.Empty;

                voucherItem.Aid = accountDb.Id;
                voucherItem.BorrowTotal = rebateItem.BorrowTotal;
                voucherItem.LoanTotal = rebateItem.LoanTotal;
                // For local currency, Total takes whichever side is nonzero, e.g. Borrow 0 and
                // Loan 250 give Total 250; foreign lines keep the request's original amount.
                voucherItem.Total = voucherItem.Cid == 1 ? (voucherItem.BorrowTotal == 0 ? voucherItem.LoanTotal : voucherItem.BorrowTotal) : rebateItem.Total;

                voucherItem.Qty = accountDb.ValidQty ? rebateItem.Qty : 0;
                // Price is the nonzero side divided by Qty, passed through ToPrice, e.g. 300 / 4 =
                // 75; Qty 0 gives price 0 and avoids division by zero.
                voucherItem.Price = voucherItem.Qty == 0 ? 0 : ((voucherItem.BorrowTotal == 0 ? voucherItem.LoanTotal : voucherItem.BorrowTotal) / voucherItem.Qty).ToPrice();
                // Unit and quantity are kept only for accounts with ValidQty; otherwise both are
                // zero.
                voucherItem.UnitId = accountDb.ValidQty ? accountDb.UnitId : 0;

                dbItem.Add(voucherItem);
            }

            dbItem = dbItem.Where(p => p.BorrowTotal != 0 || p.LoanTotal != 0).ToList();
            if (dbItem.Count < 2)
            {
                return $"凭证分录行少于两行";
            }
            // Balance is checked again on the amounts that will actually be stored.
            var borrowSum = dbItem.Sum(p => p.BorrowTotal);
            var loanSum = dbItem.Sum(p => p.LoanTotal);
            if (borrowSum != loanSum)
            {
                return $"借贷不平衡，借方：{borrowSum} 贷方：{loanSum}";
            }
            #endregion

            // AddFill is called before dbIndex.Id and CreateDate are read below, since lines link
            // through Mid and attachments use Id and CreateDate.
            dbIndex.AddFill();
            dbItem.ForEach(x =>
            {
                // Each line gets its own new id, and Mid ties it to the header.
                x.Id = IdTools.NextId();
                x.Mid = dbIndex.Id;
            });

            #region 附件
            var attachmentList = new List<Ac_Sys_Attachment_Db>();
            // Attachments are linked to the voucher through BusinessId with BusinessType 1;
            // Path.GetFileName keeps only the file-name part, and Size is the byte length of
            // Content.
            if ((bill.AttachDetails?.Length ?? 0) > 0)
            {
                foreach (Attach attachItem in bill.AttachDetails)
                {
                    attachmentList.Add(new Ac_Sys_Attachment_Db
                    {
                        Id = IdTools.NextId(),
                        BusinessType = 1,
                        IsValid = true,
                        BusinessId = dbIndex.Id,
                        UploadDate = dbIndex.CreateDate,
                        Name = Path.GetFileName(attachItem.Name),
                        Size = attachItem.Content.Length,
                        FileData = attachItem.Content,
                        Comment = attachItem.Comment ?? string.Empty,
                        UploadId = dbIndex.CreateId,
                        FileType = GetMimeType(attachItem.Name),
                    });
                }
            }
            #endregion

            try
            {
                // Header, lines and attachments are inserted in one transaction, so any exception
                // rolls back all of them and no partial voucher remains.
                DbManger.BizDb.Ado.BeginTran();

                DbManger.Insertable(dbIndex);
                DbManger.InsertableList(dbItem);
                if (attachmentList.Count > 0)
                {
                    DbManger.InsertableList(attachmentList);
                }

                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                // The failure is returned as a message rather than thrown, so BatchCreate records
                // it as this item's response.
                msg = "保存失败：" + ex.Message;
                return msg;
            }

            // An empty string signals success to BatchCreate.
            return string.Empty;
        }

        /// <summary>
        /// 获取文件MIME类型
        /// </summary>
        /// <param name="fileName">文件名（如：document.pdf）</param>
        /// <returns>MIME类型（如：application/pdf）</returns>
        private string GetMimeType(string fileName)
        {
            // FileExtensionContentTypeProvider maps a name to a type by its extension only; an
            // unknown or missing extension falls through to the generic binary type.
            var provider = new FileExtensionContentTypeProvider();

            // 尝试获取MIME类型
            if (provider.TryGetContentType(fileName, out string contentType))
            {
                return contentType;
            }

            return "application/octet-stream";
        }
    }
}

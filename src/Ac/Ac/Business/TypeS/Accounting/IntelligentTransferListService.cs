/*
 * Builds period-end transfer vouchers from stored transfer templates, either saving them or, in
 * preview, only returning the computed rows. CreateVouchers loads the current period and the year
 * start date, then runs VerifyTemplate, GetTemplateIdDetials, GetAccountInfo and GenerateVoucher
 * in that order. GenerateVoucher turns each template's item rows into voucher lines by reading
 * opening balances and posted voucher amounts through the query helpers, and saves each voucher in
 * its own transaction. All steps share state through instance fields (current period, current
 * template, voucher header and lines, account dictionary), and every call overwrites them.
 * PreviewVoucher reuses the same path and reads voucherDetails afterwards.
 */
namespace Ac.Business.TypeS.Accounting;

using Ac.Core.Cache;
using Ac.IBusiness.Accounting.IntelligentTransfer;
using Ac.IBusiness.Bill;
using Ac.Model.Accounting.IntelligentTransfer;
using Ac.Model.Bill;
using Ac.Model.Enum.IntelligentTransfer;
using Ac.Model.Report.FormulaReport;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Stateful service: the fields below are filled by CreateVouchers and read by the private helpers,
/// so the helpers are only meaningful after CreateVouchers has set them.
/// </summary>
public class IntelligentTransferListService : IIntelligentTransferListService
{

    /// <summary>
    /// Set at the start of CreateVouchers; its FYear, FMonth, FbeginData and FEndData bound every
    /// date filter and become the saved voucher's date and period.
    /// </summary>
    Ac_Bas_Period_Dto currentPeriod;

    /// <summary>
    /// Set only by PreviewVoucher and reset to 0 once the preview finishes; CreateVouchers builds
    /// templateIds from it when previewing.
    /// </summary>
    long previewTemplateId;
    /// <summary>
    /// Ids placed in the IN lists that load template rows, formulas and accounts.
    /// </summary>
    long[] templateIds;

    /// <summary>
    /// Keyed by account Id; holds the accounts referenced by the loaded templates plus the leaf
    /// accounts under any referenced summary account. The indexer lookups in the helpers throw if
    /// an Aid is not in it.
    /// </summary>
    Dictionary<int, AccountInfo> dicAllAtype;

    /// <summary>
    /// Item rows of all loaded templates; GenerateVoucher picks each template's rows by Mid.
    /// </summary>
    List<Ac_Bas_End_Transfer_Item_Dto> listTemplateItems;
    /// <summary>
    /// Formula lines of all loaded templates; HandleTemplateRow picks them by ItemId.
    /// </summary>
    List<Ac_Bas_End_Transfer_Item_Formula_Dto> listTemplateFormulas;

    /// <summary>
    /// Replaced by GenerateVoucher; holds one message per template whose save failed.
    /// </summary>
    ObjResult<List<string>> result;

    /// <summary>
    /// In generate mode VerifyTemplate replaces it with rows that merge the caller's Id and
    /// UserCode with the stored Type and IsAxiliaryTransfer; in preview it becomes the single
    /// stored template.
    /// </summary>
    Ac_Bas_End_Transfer_Index_Dto[] template;
    /// <summary>
    /// 当前凭证主表
    /// </summary>
    Ac_Bill_Voucher_Index_Db voucherIndex;
    /// <summary>
    /// 当前凭证明细
    /// </summary>
    List<Ac_Bill_Voucher_Item_Db> voucherDetails;

    //当前年度开始日期
    DateTime yearStartDate;
    //当前处理的模板
    Ac_Bas_End_Transfer_Index_Dto currentTemplate;
    //当前是否是预览，true 预览，false生成凭证，用于区别处理业务层逻辑
    bool isPreview;

    /// <summary>
    /// 生成凭证
    /// </summary>
    /// <param name="IsPreview">是否是预览</param>
    /// <returns></returns>
    public ObjResult<List<string>> CreateVouchers(Ac_Bas_End_Transfer_Index_Dto[] template, bool IsPreview = false)
    {
        // Without a current period none of the date filters or the voucher header can be built, so
        // the call stops here.
        currentPeriod = PeriodService.CurrentPeriod((int)BasType.Sob_Ac);
        // Returned before isPreview is set, so a preview that stops here leaves the earlier flag
        // value in place.
        if (currentPeriod == null) return Message("没有总账期间信息，请设置期间信息！");
        isPreview = IsPreview;
        //当前年度开始日期
        yearStartDate = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == (int)BasType.Sob_Ac && p.FYear == currentPeriod.FYear && p.FMonth == 1).Select(p => p.FbeginData).First();

        //模版预览时使用previewTemplateId获取模版数据，生成凭证时使用templateIds获取模版数据
        templateIds = isPreview ? new long[] { this.previewTemplateId } : template.Select(p => p.Id).ToArray();
        // Must be assigned before VerifyTemplate, whose generate branch reads the caller's array;
        // in preview it is null here and VerifyTemplate replaces it.
        this.template = template;
        //生成凭证前先检查模板是否全部有效
        var errorTemplate = this.VerifyTemplate();
        if (!errorTemplate.IsNullOrEmpty()) return Message(errorTemplate);
        // Item and formula rows are loaded before the accounts and the generation step, which both
        // depend on the loaded template data.
        this.GetTemplateIdDetials();
        // Must run before GenerateVoucher because every balance and amount helper looks up
        // dicAllAtype.
        this.GetAccountInfo();
        this.GenerateVoucher();
        // In preview the list stays empty, because saving and its messages are skipped.
        return result;
    }

    /// <summary>
    /// 生成凭证数据
    /// </summary>
    void GenerateVoucher()
    {
        // A fresh result per run, so messages from an earlier call never carry over.
        result = new ObjResult<List<string>>()
        {
            data = new List<string>()
        };
        // Each template yields at most one voucher: one header and the lines its rows produce.
        foreach (var index in this.template)
        {
            // Read by HandleTemplateRow, the query helpers (IsAxiliaryTransfer), DbSaveVoucher and
            // GetMessageByTemplate, so it must be set before the rows are handled.
            this.currentTemplate = index;
            //保存到数据库凭证主表
            voucherIndex = new Ac_Bill_Voucher_Index_Db();
            // Lines added later link to voucherIndex.Id as their Mid.
            voucherIndex.AddFill();
            //保存到数据库凭证明细
            voucherDetails = new List<Ac_Bill_Voucher_Item_Db>();
            // This template's rows in the order the query returned them.
            var list = listTemplateItems.Where(p => p.Mid == index.Id).ToList();
            //将结转自类型的项放到最后
            if (list.Any(p => p.TransferType == TransferTypeEnum.JZ))
            {
                // JZ rows total the lines already in voucherDetails, so they must run after every
                // other row. For example, earlier lines with 500 debit and 200 credit give a JZ
                // row 300.
                var removeItem = list.Where(p => p.TransferType == TransferTypeEnum.JZ).ToList();
                list.RemoveAll(p => removeItem.Contains(p));
                list.AddRange(removeItem);
            }
            // Each row appends zero, one or, for auxiliary transfers, several lines to
            // voucherDetails.
            foreach (var row in list)
            {
                this.HandleTemplateRow(row);
            }
            // Preview skips saving so voucherDetails still holds the last template's lines for
            // PreviewVoucher.
            if (!isPreview)
            {
                //保存到数据库
                var item = this.DbSaveVoucher();
                // DbSaveVoucher returns null on success, so only failures reach the result list.
                if (!item.IsNullOrEmpty()) result.data.Add(item);
            }
        }
    }

    /// <summary>
    /// Computes one template row's amount by its TransferType and appends the matching line or
    /// lines. Auxiliary CZ/CZMXZH and WZPX rows add their own per-dimension lines and leave total
    /// at zero.
    /// </summary>
    void HandleTemplateRow(Ac_Bas_End_Transfer_Item_Dto row)
    {
        // Stays zero for unmatched TransferType values and for auxiliary branches, so the final
        // check adds no line for them.
        decimal total = default;
        if (row.TransferType == TransferTypeEnum.JZ)//结转自
        {
            // Nets debit minus credit over the lines built so far, leaving out lines whose stored
            // TransferType is 1. Direction 1 keeps the sign and posts it as a credit, so 500 debit
            // and 200 credit give a 300 credit that balances the voucher.
            total = (row.Direction == 1 ? 1 : -1) * voucherDetails.Where(p => p.TransferType != 1).Sum(p => p.BorrowTotal - p.LoanTotal);
        }
        else if (row.TransferType == TransferTypeEnum.WPX)//结转他
        {
            decimal currentTotal = default;
            bool atype_direct = false;
            // A row with no formulas keeps total 0 and adds no line.
            foreach (var item in this.listTemplateFormulas.Where(p => p.ItemId == row.Id))
            {
                // Cleared per formula so an unmatched ValueRule contributes 0.
                currentTotal = default;
                // Balance-type rules: the History rules read amounts before the period start, and
                // the CurrentAccumulated rules read amounts through the period end.
                if (item.ValueRule == ValueRuleEnum.HistoryBalance|| 
                    item.ValueRule == ValueRuleEnum.HistoryDebit || 
                    item.ValueRule == ValueRuleEnum.HistoryCredit|| 
                    item.ValueRule == ValueRuleEnum.CurrentAccumulatedBalance ||
                    item.ValueRule == ValueRuleEnum.CurrentAccumulatedDebit||
                    item.ValueRule == ValueRuleEnum.CurrentAccumulatedCredit)
                {
                    // A true Direction marks the account as a debit-balance account, per the
                    // comment. It sets the sign applied to the voucher movement below.
                    atype_direct = dicAllAtype[item.Aid].Direction;//是否是借方余额
                    #region 取期初余额
                    var initData = this.GetFinanceInitData(item.Aid, row.Cid);
                    #endregion
                    // Query type 1 limits to bills before the period start; type 2 includes
                    // everything up to the period end.
                    var vouhcherData = this.GetVoucherData(item.Aid, row.Cid,
                        item.ValueRule == ValueRuleEnum.CurrentAccumulatedBalance||
                        item.ValueRule == ValueRuleEnum.CurrentAccumulatedDebit||
                        item.ValueRule == ValueRuleEnum.CurrentAccumulatedCredit ? 2 : 1);
                    // Example: init 1000, credit 300, debit 100, Direction true gives 1000 + 200 =
                    // 1200; with Direction false it gives 800.
                    currentTotal = initData.IniTotalY + (atype_direct ? 1 : -1) * (vouhcherData.LoanTotal - vouhcherData.BorrowTotal);
                    // Debit and credit rules turn the signed balance into a one-sided amount. A
                    // zero balance skips this step, since it would give 0 on either side.
                    if ((item.ValueRule != ValueRuleEnum.HistoryBalance && item.ValueRule != ValueRuleEnum.CurrentAccumulatedBalance) && currentTotal != 0)//期初借贷计算的余额取出的数据需要取有效方向的值
                    {
                        decimal _debitTotalY = default;//借方金额
                        decimal _creditTotalY = default; //贷方金额
                        // For a debit-balance account a positive value lands on the credit side
                        // and a negative one on the debit side, so -50 gives debit 50 and credit
                        // 0.
                        if (atype_direct)//借方余额
                        {
                            _debitTotalY = (currentTotal > 0) ? 0 : -currentTotal;//余额为签字进行计算
                            _creditTotalY = (currentTotal > 0) ? currentTotal : 0;
                        }
                        else//贷方余额
                        {
                            _debitTotalY = (currentTotal > 0) ? currentTotal : 0;//余额为签字进行计算
                            _creditTotalY = (currentTotal > 0) ? 0 : -currentTotal;
                        }
                        currentTotal = item.ValueRule == ValueRuleEnum.HistoryDebit||item.ValueRule ==ValueRuleEnum.CurrentAccumulatedDebit ? _debitTotalY : _creditTotalY;
                    }
                }
                else if (item.ValueRule == ValueRuleEnum.CredentialOccurrenceDebit|| item.ValueRule == ValueRuleEnum.CredentialOccurrenceCredit)//取发生额同向取借方，反向取贷方
                {
                    // Type 3 limits to bills dated inside the current period.
                    var vouhcherData = this.GetVoucherData(item.Aid, row.Cid, 3);
                    currentTotal = item.ValueRule == ValueRuleEnum.CredentialOccurrenceDebit ? vouhcherData.BorrowTotal : vouhcherData.LoanTotal;
                }
                else if (item.ValueRule == ValueRuleEnum.PeriodOccurrenceDebit|| item.ValueRule == ValueRuleEnum.PeriodOccurrenceCredit)//取发生额同向取借方，反向取贷方
                {
                    // Type 4 spans from the first day of the fiscal year to the period end.
                    var vouhcherData = this.GetVoucherData(item.Aid, row.Cid, 4);
                    currentTotal = item.ValueRule == ValueRuleEnum.PeriodOccurrenceDebit? vouhcherData.BorrowTotal : vouhcherData.LoanTotal;
                }
                // A ratio of 100 leaves the value unchanged; otherwise it is a percentage, so
                // 1234.56 at 50 becomes 617.28 before ToTotal is applied.
                currentTotal = item.TransferRatio != 100 ? (currentTotal * item.TransferRatio / 100).ToTotal() : currentTotal;
                // Operator 1 adds the formula's value and any other operator subtracts it.
                total += item.Operator == 1 ? currentTotal : -currentTotal;
            }
        }
        else if (row.TransferType == TransferTypeEnum.CZ || row.TransferType == TransferTypeEnum.CZMXZH) //结转余额  具体明细账户 综合结转
        {
            // Auxiliary templates post one line per auxiliary combination instead of one combined
            // line.
            if (currentTemplate.IsAxiliaryTransfer)//辅助结转
            {
                // One row per combination of the auxiliary ids the account checks, with this
                // period's debit and credit sums.
                var datas = this.GetVoucherDataAxiliary(row.Aid, row.Cid, 3);//取发生额
                foreach (var data in datas)
                {
                    // CZ takes the debit sum and CZMXZH the credit sum; combinations that net to
                    // zero get no line.
                    data.TotalY = row.TransferType == TransferTypeEnum.CZ ? data.BorrowTotalY : data.LoanTotalY;
                    if (data.TotalY != 0) this.AddVoucherItemRow(row, data.TotalY, data);
                }
            }
            else
            {
                // Non-auxiliary case: a single period sum for the account, or for the leaf
                // accounts under a summary account.
                var data = this.GetVoucherData(row.Aid, row.Cid, 3);//取发生额
                total = row.TransferType == TransferTypeEnum.CZ ? data.BorrowTotal : data.LoanTotal;
            }
        }        
        else if (row.TransferType == TransferTypeEnum.WZPX)//结转余额
        {
            // The account's Direction fixes the sign of the movement added to the opening balance,
            // as in the WPX balance rules.
            var atype = dicAllAtype[row.Aid];
            if (currentTemplate.IsAxiliaryTransfer)//辅助结转
            {
                // Opening balances per auxiliary combination.
                var datas = this.GetFinanceInitDataAxiliary(row.Aid, row.Cid);//取期初余额
                var vouchers = this.GetVoucherDataAxiliary(row.Aid, row.Cid, 2);//取本年借贷总额
                // Concatenating before grouping keeps combinations that have only an opening
                // balance or only voucher amounts; each row carries zero in the fields its source
                // does not fill.
                var keys= datas.Concat(vouchers).GroupBy(p => (p.Bid, p.Did, p.Eid,p.Pid)).ToList();
                foreach (var key in keys)
                {
                    var currentItem = new TransferDetailData()
                    {
                        Bid = key.Key.Bid,
                        Did = key.Key.Did,
                        Eid = key.Key.Eid,
                        Pid = key.Key.Pid,
                        TotalY = key.Sum(p => p.IniTotalY + (atype.Direction ? 1 : -1) * (p.LoanTotalY - p.BorrowTotalY))
                    };
                    // Zero-balance combinations get no line.
                    if(currentItem.TotalY!=0)  this.AddVoucherItemRow(row, currentItem.TotalY, currentItem);
                }
            }
            else
            {
                // Same balance formula as the auxiliary branch, computed for the account as a
                // whole.
                var iniData = this.GetFinanceInitData(row.Aid, row.Cid);//取期初余额
                var vouhcherData = this.GetVoucherData(row.Aid, row.Cid, 2);//取本年借贷总额
                total = iniData.IniTotalY + (atype.Direction ? 1 : -1) * (vouhcherData.LoanTotal - vouhcherData.BorrowTotal);
            }
        }
        // A zero total adds no line; this also covers the branches that added their own lines
        // above.
        if (total != 0) this.AddVoucherItemRow(row, total);
    }

    /// <summary>
    /// 新增一行
    /// </summary>
    /// <param name="row"></param>
    /// <param name="toatl"></param>
    void AddVoucherItemRow(Ac_Bas_End_Transfer_Item_Dto row, decimal toatl, TransferDetailData axiliaryRow = null)
    {
        // The row's own ratio applies here, on top of any formula ratio already applied in the WPX
        // branch, so 50% and 50% give 25% of the source.
        toatl = row.TransferRatio != 100 ? (toatl * row.TransferRatio / 100).ToTotal() : toatl;
        // Total keeps the amount in the row's currency; BorrowTotal and LoanTotal are set below
        // from it.
        var voucher_items = new Ac_Bill_Voucher_Item_Db()
        {
            Id = IdTools.NextId(),
            Mid = this.voucherIndex.Id,
            Cid = row.Cid,
            Aid = row.Aid,
            Comment = row.Comment ?? string.Empty,
            Total = toatl,
            TransferType = (decimal)row.TransferType,// 设置是模板里配置的转账类型
          
        };

        // Only auxiliary branches pass a detail row; its four ids tag the line.
        if (axiliaryRow != null)//辅助结转
        {
            voucher_items.Bid = axiliaryRow.Bid;
            voucher_items.Did = axiliaryRow.Did;
            voucher_items.Eid = axiliaryRow.Eid;
            voucher_items.Pid = axiliaryRow.Pid;
        }

        // Currency 1 uses rate 1 and posts the amount unchanged.
        if (voucher_items.Cid == 1)
        {
            voucher_items.Rate = 1;
            // Direction 0 posts to the debit side and any other value to the credit side; the
            // other side is 0.
            voucher_items.BorrowTotal = row.Direction == 0 ? toatl : 0;
            voucher_items.LoanTotal = row.Direction == 0 ? 0 : toatl;
        }
        else
        {
            // Single throws unless exactly one cached currency has this cid.
            var currency = CacheCurrency.Data.Single(p => p.cid == row.Cid);
            voucher_items.Rate = currency.rate;
            // The posted sides come from ToTotalB with the row's currency id, not from the raw
            // amount.
            voucher_items.BorrowTotal = row.Direction == 0 ? toatl.ToTotalB(row.Cid) : 0;
            voucher_items.LoanTotal = row.Direction == 0 ? 0 : toatl.ToTotalB(row.Cid);
        }

        // Later JZ rows and DbSaveVoucher read this list.
        voucherDetails.Add(voucher_items);
    }

    /// <summary>
    /// 保存数据到数据库
    /// </summary>
    string DbSaveVoucher()
    {
        // A voucher needs at least two lines; when it has fewer, the template gets a message
        // instead of a save.
        if (voucherDetails.Count < 2) return GetMessageByTemplate("凭证明细行少于两行");
        // Total debit must equal total credit before anything is written.
        if (voucherDetails.Sum(p => p.BorrowTotal) != voucherDetails.Sum(p => p.LoanTotal)) return GetMessageByTemplate("凭证明细借贷不平衡");
        // The header is filled only after both checks pass, using the current period and the
        // current template.
        voucherIndex.Sid = (int)BasType.Sob_Ac;
        voucherIndex.BillDate = currentPeriod.FEndData;
        voucherIndex.CreateId = LoginUserInfo.UserID;
        voucherIndex.SourceType = (byte)Ac.Model.Enum.Bill.BillSourceType.VoucherTransferMend;
        // Linking the voucher to the template is what GetTemplateList's left join uses to find an
        // existing voucher for the period.
        voucherIndex.DataId = currentTemplate.Id;
        voucherIndex.FYear = currentPeriod.FYear;
        voucherIndex.FMonth = currentPeriod.FMonth;
        // The template's Type becomes the voucher type.
        voucherIndex.Type = (Ac.Model.Enum.Bill.BillVoucherType)currentTemplate.Type;// 设置是模板里配置的字类型

        //备注
        voucherIndex.Comment = $"期末智能结转生成";
        //凭证编号
        try
        {
            // The number is requested with the voucher's date and Sid.
            voucherIndex.VoucherNo = BillCodeService.GetNewVocherNo(new VocherNoCodeDto()
            {
                BillDate = voucherIndex.BillDate,
                Sid = voucherIndex.Sid
            });
            // Resolved per save; VoucherTypeNoSet adjusts the header's type and number before
            // insert.
            var voucher_Bill_Service = IocManager.Resolve<IVoucherBillService>();

            //类型和编号处理
            voucher_Bill_Service.VoucherTypeNoSet(voucherIndex);

            //事物
            DbManger.BizDb.Ado.BeginTran();
            // The header and its lines are inserted inside one transaction, so they are committed
            // together.
            DbManger.Insertable(voucherIndex);
            DbManger.InsertableList(voucherDetails);
            DbManger.BizDb.Ado.CommitTran();
        }
        catch (Exception ex)
        {
            // Any exception in the block lands here, including ones raised before the transaction
            // begins.
            DbManger.BizDb.Ado.RollbackTran();
            // Logs the exception with the template-prefixed message; the caller receives the same
            // text.
            ex.Error(GetMessageByTemplate("凭证保存失败"));
            return GetMessageByTemplate($"凭证保存失败");
        }
        // Null signals success to GenerateVoucher.
        return null;
    }

    /// <summary>
    /// 模板添加前缀
    /// </summary>
    /// <returns></returns>
    string GetMessageByTemplate(string message)
    {
        // Preview handles one template, so its messages need no prefix; generation prefixes
        // UserCode so each message in the list names its template.
        return isPreview ? message : $"模板编号：{currentTemplate.UserCode}, {message}";
    }

    /// <summary>
    /// 生成凭证前先检查模板是否全部有效
    /// </summary>
    string VerifyTemplate()
    {
        // Each stored template comes back with TypeNo set when a transfer voucher already exists
        // for the current period, or '' when none does.
        var templates = this.isPreview? this.GetTemplateList(previewTemplateId):this.GetTemplateList(this.templateIds); //查询模板信息
        if (isPreview)//预览
        {
            // Each check pairs a failure condition with the message shown for it: template
            // missing, stopped, or already having a voucher this period.
            CustomError.Check(templates.Count == 0, "未找到模板！");
            CustomError.Check(templates[0].IsStop, $"该模板已停用，不支持预览！");
            CustomError.Check(!templates[0].TypeNo.IsNullOrEmpty(), "该模板当前期间已经有会计凭证，请检查！");
            // The stored row replaces the null passed in, so GenerateVoucher iterates exactly this
            // one template.
            this.template = new Ac_Bas_End_Transfer_Index_Dto[] { templates[0]};
            return string.Empty;
        }
        else//生成
        {
            var error = string.Empty;
            // Fewer stored rows than requested means some ids were not found; their UserCodes are
            // listed once each.
            if (this.template.Length > templates.Count)  error += $"模板编号【{string.Join("，", this.template.Where(p => !templates.Select(s => s.Id).Contains(p.Id)).Select(p => p.UserCode).Distinct())}】不存在，请检查！\n"; ;
            // Requested templates whose stored row is stopped.
            var errorTemplate = template.Where(p => templates.Where(s => s.IsStop).Select(s => s.Id).Contains(p.Id)).Select(p => p.UserCode).ToArray();
            if (errorTemplate.Count() > 0)
                error += $"模板编号【{string.Join("，", errorTemplate.ToArray())}】已停用，请检查！";
            // Active templates that already have a transfer voucher in this period; stopped ones
            // are already reported above.
            var errorTemplate2= template.Where(p => templates.Where(s => !s.IsStop && s.TypeNo != "").Select(s => s.Id).Contains(p.Id)).Select(p => p.UserCode).ToArray();
            if (errorTemplate2.Count() > 0)
                error += $"模板编号【{string.Join("，", errorTemplate2.ToArray())}】前期间已经有会计凭证，请检查！";
            // Messages accumulate, so every problem is reported in one pass; the template list is
            // rebuilt only when there are none.
            if (string.IsNullOrEmpty(error))
            {
                template = (from a in template
                            join b in templates on a.Id equals b.Id
                            select new Ac_Bas_End_Transfer_Index_Dto
                            {
                                // Id and UserCode come from the caller, while Type and
                                // IsAxiliaryTransfer come from the database; other fields keep
                                // their defaults.
                                Id = a.Id,
                                UserCode = a.UserCode,
                                Type = b.Type,
                                IsAxiliaryTransfer = b.IsAxiliaryTransfer
                            }).ToArray();
            }
            // An empty string tells CreateVouchers to proceed.
            return error;
        }
    }

    /// <summary>
    /// 生成凭证预览
    /// </summary>
    /// <returns></returns>
    public List<Ac_Bill_Voucher_Item_Dto> PreviewVoucher(long templateId)
    {
        // Must be set before CreateVouchers, which derives templateIds from it in preview mode.
        this.previewTemplateId = templateId;
        // The preview reads voucherDetails after CreateVouchers returns. If no current period
        // exists, CreateVouchers returns early and the preview stops with that message.
        this.CreateVouchers(null, true);//生成凭证
        // Reached only if CreateVouchers returned; when no period exists, this check pairs that
        // condition with its message.
        CustomError.Check(currentPeriod == null, "没有总账期间信息，请设置期间信息！");
        // Reset so a later generation run is not affected by this preview id.
        this.previewTemplateId = 0;
        // Only the account and the two posted sides are returned to the caller.
        var items = voucherDetails.Select(p => new Ac_Bill_Voucher_Item_Dto
        {
            Aid = p.Aid,
            BorrowTotal = p.BorrowTotal,
            LoanTotal = p.LoanTotal
        }).ToList();

        // Passes Aid as the key and afullname as the target field for each item.
        BaseInfoDisplayService.SetFullName(items, p => p.Aid, p => p.afullname, BasType.Atype);
        return items;
    }

    /// <summary>
    /// A params array, so preview passes one id and generation passes the whole list.
    /// </summary>
    List<Ac_Bas_End_Transfer_Index_Dto> GetTemplateList(params long[] templateId)
    {
        // The left join keeps templates without a voucher; ISNULL turns their TypeNo into '',
        // which the checks compare against.
        return DbManger.Ado.SqlQuery<Ac_Bas_End_Transfer_Index_Dto>($@"SELECT 
                a.Id, a.Comment,a.[Type],a.IsStop, a.IsAxiliaryTransfer,ISNULL(b.TypeNo,'') TypeNo 
                from Ac_Bas_End_Transfer_Index a  left join Ac_Bill_Voucher_Index b 
                on a.Id = b.DataId AND b.Sid = {(int)BasType.Sob_Ac} AND b.FYear = {currentPeriod.FYear} AND b.FMonth= {currentPeriod.FMonth} and b.SourceType = {(int)Ac.Model.Enum.Bill.BillSourceType.VoucherTransferMend} 
                where a.Sid = {(int)BasType.Sob_Ac} AND a.Id in ({string.Join(",", templateId)})");
     }

    /// <summary>
    /// 获取模板中所有科目列表
    /// </summary>
    void GetAccountInfo()
    {
        // First collects the accounts used by the templates' items and formulas into a temp table,
        // then adds every leaf account (SonNum 0) whose TypeId starts with a referenced summary
        // account's TypeId. The union and sort by TypeId form the final list.
        var list = DbManger.Ado.SqlQuery<AccountInfo>($@" SELECT a.Id,a.Direction, a.TypeId,a.SonNum ,a.CheckBtype,a.CheckDepartment,a.CheckEmployee,a.CheckPtype INTO #tempAid FROM 
                     Ac_Bas_Account a JOIN (
	                    SELECT Aid FROM dbo.Ac_Bas_End_Transfer_Item WHERE Mid IN ({string.Join(",", this.templateIds)})
                        UNION
	                    SELECT Aid FROM dbo.Ac_Bas_End_Transfer_Item_Formula WHERE Mid IN ({string.Join(",", this.templateIds)})
                    ) b  ON a.Id = b.Aid 
                    SELECT * FROM (
	                    SELECT c.Id,c.TypeId,c.Direction,0 AS SonNum ,c.CheckBtype,c.CheckDepartment,c.CheckEmployee,c.CheckPtype 
	                    FROM dbo.Ac_Bas_Account c JOIN #tempAid d 
	                    ON c.Sid = @parSid AND c.TypeId LIKE d.TypeId+'%' AND c.SonNum = 0 AND d.SonNum > 0
	                    UNION 
	                    SELECT Id ,TypeId,Direction,SonNum ,CheckBtype,CheckDepartment,CheckEmployee,CheckPtype FROM #tempAid
                    ) t ORDER BY t.TypeId
                    DROP TABLE #tempAid ", new { parSid = (int)BasType.Sob_Ac });

        // Summary accounts get the ids of their leaf accounts by TypeId prefix, for example leaves
        // 660101 and 660102 under 6601; the helpers query these ids in IN lists.
        foreach (var item in list.Where(p => p.SonNum > 0))//科目汇总账户
        {
            item.ChildNodeIds = list.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(item.TypeId)).Select(p => p.Id).ToArray();
        }

        // Later lookups use account Id as the key.
        dicAllAtype = list.ToDictionary(p => p.Id, p => p);
    }

    /// <summary>
    /// 获取模板以及模板详情的相关数据
    /// </summary>
    void GetTemplateIdDetials()
    {
        // Loads item rows for every template id at once; GenerateVoucher later splits them by Mid.
        this.listTemplateItems = DbManger.Queryable<Ac_Bas_End_Transfer_Item_Db>().Where(p => this.templateIds.Contains(p.Mid)).Select(p => new Ac_Bas_End_Transfer_Item_Dto()
        {
            Id = p.Id,
            Mid = p.Mid,
            Aid = p.Aid,
            Cid = p.Cid,
            Direction = p.Direction,
            TransferType = p.TransferType,
            TransferRatio = p.TransferRatio,
            Comment = p.Comment
        }).ToList();
        // Formula lines are loaded for the same templates and later matched to item rows only by
        // ItemId.
        this.listTemplateFormulas = DbManger.Queryable<Ac_Bas_End_Transfer_Item_Formula_Db>().Where(p => this.templateIds.Contains(p.Mid)).Select(p => new Ac_Bas_End_Transfer_Item_Formula_Dto()
        {
            ItemId = p.ItemId,
            Operator = p.Operator,
            Aid = p.Aid,
            ValueRule = p.ValueRule,
            TransferRatio = p.TransferRatio
        }).ToList();
    }

    /// <summary>
    /// 获取期初余额
    /// </summary>
    /// <param name="aid"></param>
    /// <returns></returns>
    Ac_Bas_Finance_Init_Dto GetFinanceInitData(int aid, int cid)
    {
        // Chooses one of four queries: a summary or a leaf account, crossed with an auxiliary or
        // plain template. It returns one opening balance in IniTotalY.
        var atype = dicAllAtype[aid];
        string sql = null;
        // Summary accounts sum their leaves, negating a leaf's balance when its direction differs
        // from the summary account's direction.
        if (atype.SonNum > 0)//科目汇总账户
        {
            // Auxiliary templates read the auxiliary detail balances and keep only rows with a
            // positive id for each auxiliary item the account checks.
            if (currentTemplate.IsAxiliaryTransfer)//辅助明细账户
            {
                sql = $@"select SUM(case when c.Direction = {(atype.Direction ? 1 : 0)} then b.IniTotalY else - b.IniTotalY end) IniTotalY
                            from Ac_Bas_Finance_Init a join Ac_Bas_Finance_Init_Item b on a.Id = b.Mid 
                            join Ac_Bas_Account c on a.Aid = c.Id
                            where a.Sid = @Sid and a.Aid IN({string.Join(",", atype.ChildNodeIds)}) and a.Cid = @Cid {(atype.CheckBtype ? " and b.Bid > 0 " : string.Empty)} {(atype.CheckDepartment ? " and b.Did > 0 " : string.Empty)} {(atype.CheckEmployee ? " and b.Eid > 0 " : string.Empty)} {(atype.CheckPtype ? " and b.Pid > 0 " : string.Empty)}";
            }
            else
            {
                sql = $@"select SUM(case when c.Direction = {(atype.Direction ? 1 : 0)} then a.IniTotalY else - a.IniTotalY end) IniTotalY  
                        from  Ac_Bas_Finance_Init a join Ac_Bas_Account c on a.Aid = c.Id  
                        where a.Sid = @Sid and a.Aid IN({string.Join(",", atype.ChildNodeIds)}) and a.Cid = @Cid and a.IniTotal != 0 ";
            }
        }
        else
        {   //非科目汇总账户                
            if (currentTemplate.IsAxiliaryTransfer)//辅助明细账户
            {
                // Leaf accounts need no direction flip; the sum is taken directly.
                sql = $@"select SUM(b.IniTotalY) IniTotalY
                        from Ac_Bas_Finance_Init a join Ac_Bas_Finance_Init_Item b on a.Id = b.Mid 
                        where a.Sid = @Sid and a.Aid = {atype.Id} and a.Cid = @Cid {(atype.CheckBtype ? " and b.Bid > 0 " : string.Empty)} {(atype.CheckDepartment ? " and b.Did > 0 " : string.Empty)} {(atype.CheckEmployee ? " and b.Eid > 0 " : string.Empty)} {(atype.CheckPtype ? " and b.Pid > 0 " : string.Empty)}";

            }
            else
            {
                sql = $"select SUM(a.IniTotalY) IniTotalY from Ac_Bas_Finance_Init a where a.Sid = @Sid and a.Aid = {atype.Id} and a.Cid = @Cid and a.IniTotalY !=0 ";
            }

        }

        var para = new { Sid = (int)BasType.Sob_Ac, Cid = cid };
       // A missing result becomes an empty dto, so callers can read IniTotalY without a null
       // check.
       return DbManger.Ado.SqlQuerySingle<Ac_Bas_Finance_Init_Dto>(sql, para) ?? new();
    }

    /// <summary>
    /// Returns opening balances per auxiliary combination for WZPX auxiliary rows; the grouping
    /// columns follow the account's check flags.
    /// </summary>
    List<TransferDetailData> GetFinanceInitDataAxiliary(int aid, int cid)
    {
        var atype = dicAllAtype[aid];
        // Summary accounts match their leaf ids, and leaf accounts match their own id.
        var aidFilter = atype.SonNum > 0 ? " IN (" + string.Join(",", atype.ChildNodeIds) + ")" : $" = {atype.Id}";
        string sql = null;
        if (atype.CheckBtype || atype.CheckDepartment || atype.CheckEmployee || atype.CheckPtype)//辅助明细账户
        {
            // Selects and groups by only the ids the account checks, with direction-adjusted
            // balances as in the summary query above.
            sql = $@"select {(atype.CheckBtype ? " b.Bid ," : string.Empty)} {(atype.CheckDepartment ? " b.Did ," : string.Empty)} {(atype.CheckEmployee ? " b.Eid ," : string.Empty)} {(atype.CheckPtype ? " b.Pid ," : string.Empty)} SUM(case when c.Direction = {(atype.Direction ? 1 : 0)} then b.IniTotalY else - b.IniTotalY end) IniTotalY
                        from Ac_Bas_Finance_Init a join Ac_Bas_Finance_Init_Item b on a.Id = b.Mid 
                        join Ac_Bas_Account c on a.Aid = c.Id
                        where a.Sid = @Sid and a.Aid {aidFilter} and a.Cid = @Cid {(atype.CheckBtype ? " and b.Bid > 0 " : string.Empty)} {(atype.CheckDepartment ? " and b.Did > 0 " : string.Empty)} {(atype.CheckEmployee ? " and b.Eid > 0 " : string.Empty)} {(atype.CheckPtype ? " and b.Pid > 0 " : string.Empty)}
                        GROUP BY {(atype.CheckBtype ? " b.Bid ," : string.Empty)} {(atype.CheckDepartment ? " b.Did ," : string.Empty)} {(atype.CheckEmployee ? " b.Eid ," : string.Empty)} {(atype.CheckPtype ? " b.Pid ," : string.Empty)} ";
            // Removes the trailing comma of the GROUP BY list; with Bid and Pid checked, the query
            // then ends in b.Pid.
            sql = sql.TrimEnd(',', ' ');
        }
        else//非辅助明细账户
        {
            // Accounts with no checked auxiliary item yield a single row with no auxiliary ids,
            // which then groups as one combination.
            sql = $@"select SUM(case when c.Direction = {(atype.Direction ? 1 : 0)} then a.IniTotalY else - a.IniTotalY end) IniTotalY from Ac_Bas_Finance_Init a join Ac_Bas_Account c on a.Aid = c.Id where a.Sid = @Sid and a.Aid {aidFilter} and a.Cid = @Cid and a.IniTotalY !=0 ";
        }

        var para = new { Sid = (int)BasType.Sob_Ac, Cid = cid };
        return DbManger.Ado.SqlQuery<TransferDetailData>(sql, para);
    }

    /// <summary>
    /// Returns period debit and credit sums for one account, or for the leaves of a summary
    /// account, over the date window chosen by queryType.
    /// </summary>
    VoucherData GetVoucherData(int aid, int cid, int queryType)
    {
        var atype = dicAllAtype[aid];
        var billDate = string.Empty;
        // 1 is before the period start, 2 is through the period end, 3 is within the period, and 4
        // is from the year start to the period end; any other value adds no date filter.
        if (queryType == 1) //查询小于开始的数据
            billDate = "AND a.BillDate < '" + currentPeriod.FbeginData.Format("yyyy-MM-dd") + "'";
        else if (queryType == 2)    //查询小于结束的数据
            billDate = "AND a.BillDate <= '" + currentPeriod.FEndData.Format("yyyy-MM-dd") + "'";
        else if (queryType == 3)    //查询期间内会计月的数据
            billDate = $"AND a.BillDate BETWEEN '{ currentPeriod.FbeginData.Format("yyyy-MM-dd")}' AND  '{ currentPeriod.FEndData.Format("yyyy-MM-dd")}'";//查询期间内会计月的数据
        else if (queryType == 4)    //查询当前年内会计月的数据
            billDate = $"AND a.BillDate BETWEEN '{this.yearStartDate.Format("yyyy-MM-dd")}' AND  '{ currentPeriod.FEndData.Format("yyyy-MM-dd")}'";//查询当前年内会计月的数据

        // Sums Total (the line's own-currency amount) onto the side whose posted amount is
        // nonzero, restricted to fixed Sid, SourceType, BillState and RedState values. The
        // auxiliary filters apply only for auxiliary templates.
        var sql = $@"SELECT 
		                        SUM(CASE WHEN b.BorrowTotal != 0 THEN b.Total ELSE 0 END)  AS BorrowTotal,
		                        SUM(CASE WHEN b.LoanTotal != 0 THEN b.Total ELSE 0 END)  AS LoanTotal
	                        FROM dbo.Ac_Bill_Voucher_Index a 
	                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid
	                        WHERE a.Sid = 2 {billDate} AND a.SourceType !=2 AND a.BillState = 3 AND a.RedState = 0 AND b.Cid = {cid} AND b.Aid {(atype.SonNum > 0 ? " IN (" + string.Join(",", atype.ChildNodeIds) + ")" : $" = {aid}")} {(currentTemplate.IsAxiliaryTransfer && atype.CheckBtype ? " and b.Bid > 0 " : string.Empty)} {(currentTemplate.IsAxiliaryTransfer && atype.CheckDepartment ? " and b.Did > 0 " : string.Empty)} {(currentTemplate.IsAxiliaryTransfer && atype.CheckEmployee ? " and b.Eid > 0 " : string.Empty)} {(currentTemplate.IsAxiliaryTransfer && atype.CheckPtype? " and b.Pid > 0 " : string.Empty)} ";
        // An empty result becomes an empty dto so the callers' arithmetic works.
        return DbManger.Ado.SqlQuerySingle<VoucherData>(sql, null) ?? new();
    }

    /// <summary>
    /// Auxiliary counterpart of GetVoucherData, used only for auxiliary templates, so its auxiliary
    /// filters are always on.
    /// </summary>
    List<TransferDetailData> GetVoucherDataAxiliary(int aid, int cid, int queryType)
    {
        var atype = dicAllAtype[aid];
        var billDate = string.Empty;
        if (queryType == 1) //查询小于开始的数据
            billDate = "AND a.BillDate < '" + currentPeriod.FbeginData.Format("yyyy-MM-dd") + "'";
        else if (queryType == 2)    //查询小于结束的数据
            billDate = "AND a.BillDate <= '" + currentPeriod.FEndData.Format("yyyy-MM-dd") + "'";
        else if (queryType == 3)    //查询期间内会计月的数据
            billDate = $"AND a.BillDate BETWEEN '{ currentPeriod.FbeginData.Format("yyyy-MM-dd")}' AND  '{ currentPeriod.FEndData.Format("yyyy-MM-dd")}'";//查询期间内会计月的数据
        else if (queryType == 4)    //查询当前年内会计月的数据
            billDate = $"AND a.BillDate BETWEEN '{this.yearStartDate.Format("yyyy-MM-dd")}' AND  '{ currentPeriod.FEndData.Format("yyyy-MM-dd")}'";//查询当前年内会计月的数据

        // Groups only when the account checks at least one auxiliary item; otherwise it returns a
        // single ungrouped sum.
        var sql = $@"SELECT {(atype.CheckBtype ? " b.Bid ," : string.Empty)} {(atype.CheckDepartment ? " b.Did ," : string.Empty)} {(atype.CheckEmployee ? " b.Eid ," : string.Empty)} {(atype.CheckPtype ? " b.Pid ," : string.Empty)}
		                        SUM(CASE WHEN b.BorrowTotal != 0 THEN b.Total ELSE 0 END)  AS BorrowTotalY,
		                        SUM(CASE WHEN b.LoanTotal != 0 THEN b.Total ELSE 0 END)  AS LoanTotalY
	                        FROM dbo.Ac_Bill_Voucher_Index a 
	                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid
	                        WHERE a.Sid = 2 {billDate} AND a.SourceType !=2 AND a.BillState = 3 AND a.RedState = 0 AND b.Cid = {cid} AND b.Aid {(atype.SonNum > 0 ? " IN (" + string.Join(",", atype.ChildNodeIds) + ")" : $" = {aid}")} {(atype.CheckBtype ? " and b.Bid > 0 " : string.Empty)} {(atype.CheckDepartment ? " and b.Did > 0 " : string.Empty)} {(atype.CheckEmployee ? " and b.Eid > 0 " : string.Empty)} {(atype.CheckPtype ? " and b.Pid > 0 " : string.Empty)} 
                            {(atype.CheckBtype || atype.CheckDepartment || atype.CheckEmployee || atype.CheckPtype ? " GROUP BY " : string.Empty)} {(atype.CheckBtype ? " b.Bid ," : string.Empty)} {(atype.CheckDepartment ? " b.Did ," : string.Empty)} {(atype.CheckEmployee ? " b.Eid ," : string.Empty)} {(atype.CheckPtype ? " b.Pid ," : string.Empty)} ";
        // Removes the trailing comma left by the generated GROUP BY list.
        sql = sql.TrimEnd(',', ' ');
        return DbManger.Ado.SqlQuery<TransferDetailData>(sql, null);
    }

    /// <summary>
    /// 返回前台数据
    /// </summary>
    ObjResult<List<string>> Message(string message)
    {
        // Every early failure of CreateVouchers goes through here, so the caller always receives
        // the same result type.
        return ObjResult<List<string>>.Error(message);
    }

}

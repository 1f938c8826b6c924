/*
 * Saves, posts and reads asset entry bills, and from posted bills makes accounting vouchers and
 * outside payable and payment bills. Get reads a bill with its asset rows and account rows. Save,
 * BatchBook, BatchCreateVoucher and BatchCreateBusinessBill are the entry points. They fill the
 * shared fields (par, sid, period, listPeriod, verifyEntryBillDate) before calling the private
 * helpers, which read those fields instead of taking parameters. Posting goes in this order:
 * check, write the bill, set the assets' state, build the voucher and, for BusinessType 1, make
 * the payable bill and then a payment bill linked to it.
 */
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Business.TypeS.S3Service;
using Ac.Core.Cache;
using Ac.IBusiness.Asset.Business;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.IBusiness.Bill;
using Ac.Model.Asset;
using Ac.Model.Asset.Bill;
using Ac.Model.Bill;
using Ac.Model.Enum.Bill;
using Ac.Model.S3;
using Ac.Model.System;
using Tallenex.Model.Asset;
using Models;
using S3.Sdk.ForAc.Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ac.Business.TypeS.Asset.Business
{
    /// <summary>
    /// <see cref="IAssetEntryBillService"/>
    /// </summary>
    public class AssetEntryBillService : IAssetEntryBillService
    {
        /// <summary>
        /// Loads one bill by Id for editing, with display names resolved for its ids, its asset
        /// rows joined to the asset cards and classes, and its account rows.
        /// </summary>
        public Ac_Bill_Asset_Entry_Edit_Dto Get(long Id)
        {
            Ac_Bill_Asset_Entry_Edit_Dto model = DbManger
                .Queryable<Ac_Bill_Asset_Entry_Index_Db>()
                .First(p => p.Id == Id)
                .Mapping<Ac_Bill_Asset_Entry_Edit_Dto>();

            // No header row matched the Id, so the null model is returned before any name lookup
            // or child query.
            if (model == null) { return model; }

            // Each SetFullName call reads the id from the first selector and writes the resolved
            // name into the second, using the base-data type given.
            model.SetFullName(p => p.EId, p => p.EFullName, BasType.Etype);
            model.SetFullName(p => p.DId, p => p.DFullName, BasType.Archives);
            model.SetFullName(p => p.PayAid, p => p.PayFullName, BasType.Atype);
            model.SetFullName(p => p.SettlementId, p => p.SettlementFullName, BasType.Btype);
            model.SetFullName(p => p.CreateId, p => p.CreateName, BasType.Etype);
            model.SetFullName(p => p.ModifyId, p => p.ModifyName, BasType.Etype);
            model.SetFullName(p => p.BookId, p => p.BookName, BasType.Etype);

            // This join needs a matching asset card and asset class for each row, so a row whose
            // asset or class is missing does not appear in ListAsset.
            model.ListAsset = DbManger.BizDb
                .Queryable<Ac_Bill_Asset_Entry_Item_Db, Ac_Bas_Asset_Index_Db, Ac_Bas_Asset_Class_Db>((m, a, c) => m.Mid == model.Id && m.AsId == a.Id && a.ClassId == c.Id)
                .Select((m, a, c) => new Ac_Bill_Asset_Entry_Item_Dto
                {
                    Id = m.Id,
                    AsId = m.AsId,
                    OriginalTotal = m.OriginalTotal,
                    TaxTotal = m.TaxTotal,
                    PriceTaxTotal = m.PriceTaxTotal,
                    Comment = m.Comment,

                    UserCode = a.UserCode,
                    FullName = a.FullName,
                    PostingDate = a.PostingDate,
                    ClassFullName = c.FullName,
                    IniDepreciationTotal = a.IniDepreciationTotal
                })
                .ToList();
            // Account rows are read without joins and get their item name and user code from the
            // Project_Items lookup that follows.
            model.ListAccount = DbManger.GetList<Ac_Bill_Asset_Entry_Account_Db>(p => p.Mid == model.Id)
                .MappingList<Ac_Bill_Asset_Entry_Account_Dto>();
            model.ListAccount.SetFullName(p => p.Iid, p => p.FullName, BasType.Project_Items, p => p.UserCode);

            return model;
        }

        /// <summary>
        /// Holds the bill being worked on. Validation, UpdateAssetState, CreateVoucher,
        /// CreatePayAddBill, CreatePaymentBill and InsertAcBillAssetEntryRelation all read this
        /// field, so each caller must set it to the current bill first.
        /// </summary>
        private Ac_Bill_Asset_Entry_Edit_Dto par;
        /// <summary>
        /// Read once, when the service is constructed; its SID and UserID stamp the bills, vouchers
        /// and relations written later.
        /// </summary>
        private LoginUserModel user = LoginUserInfo.GetUserInfo();
        private int sid;
        bool isOpen;
        /// <summary>
        /// Current ledger period; Validation requires the bill's posting date to fall within its
        /// FbeginData..FEndData range.
        /// </summary>
        Ac_Bas_Period_Dto period;
        /// <summary>
        /// All periods of the current sid; CreateVoucher picks the one containing the bill's
        /// posting date to set the voucher's year and month.
        /// </summary>
        List<Ac_Bas_Period_Db> listPeriod;
        /// <summary>
        /// Setting that makes Validation also require every asset card's own posting date to lie in
        /// the current period when a bill is posted.
        /// </summary>
        private bool verifyEntryBillDate;

        /// <summary>
        /// Saves a new or existing bill. When BillState is 2 it also posts the bill, after the
        /// commit. The result's data is true for any save that commits; a later voucher or
        /// business-bill failure is reported only in message.
        /// </summary>
        public ObjResult<bool> Save(Ac_Bill_Asset_Entry_Edit_Dto par)
        {
            this.par = par;
            sid = user.SID;
            // Shared state is filled before the try block because Validation and, after a post,
            // CreateVoucher and the bill builders depend on it.
            isOpen = PeriodService.IsAccountOpening(sid);
            listPeriod = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == sid);
            period = PeriodService.CurrentPeriod(sid);
            string billCreateError = string.Empty;
            verifyEntryBillDate = CacheFinancialParameterSetting.Data.VerifyEntryBillDate;

            try
            {
                // Header totals are recomputed from the rows, so totals sent by the caller are
                // ignored. CreateVoucher relies on these sums matching the rows for the voucher to
                // balance.
                par.OriginalTotal = par.ListAsset.Sum(p => p.OriginalTotal);
                par.TaxTotal = par.ListAsset.Sum(p => p.TaxTotal);
                par.SettlementTotal = par.ListAccount.Sum(p => p.SettlementTotal);

                // Finds assets of this bill that already appear on another entry bill. When
                // editing (Id > 0), the bill's own rows are excluded so that saving it again does
                // not report itself. The user codes found are returned in the error.
                string[] hasBillAssetIds = DbManger.BizDb.Queryable<Ac_Bill_Asset_Entry_Item_Db, Ac_Bas_Asset_Index_Db>((bill, asset) => new JoinQueryInfos(JoinType.Inner, bill.AsId == asset.Id)).WhereIF(par.Id > 0, bill => bill.Mid != par.Id).Where(bill => par.ListAsset.Select(s => s.AsId).Contains(bill.AsId)).Select((bill, asset) => asset.UserCode).ToArray();
                if (hasBillAssetIds.Length > 0) { return ObjResult<bool>.Error($"资产明细编号为【{string.Join("、", hasBillAssetIds)}】的资产已经存在有批量入账单，请确认！"); }

                // An empty string means the bill passed; any other text is returned to the caller
                // as the error.
                string msg = Validation();
                if (!msg.IsNullOrEmpty()) { return ObjResult<bool>.Error(msg); }
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "资产入账单保存失败：");
                return ObjResult<bool>.Error($"保存失败:{ex.Message}");
            }

            // Rows are written in one transaction. The item and account rows of an existing bill
            // are deleted and inserted again rather than updated.
            try
            {
                DbManger.BizDb.Ado.BeginTran();

                // Mapped copies are written, so the stamps below change only the database entities
                // and not par.
                var indexModel = par.Mapping<Ac_Bill_Asset_Entry_Index_Db>();
                var listItem = par.ListAsset.MappingList<Ac_Bill_Asset_Entry_Item_Db>();
                var listAllount = par.ListAccount.MappingList<Ac_Bill_Asset_Entry_Account_Db>();
                par.ListAccount.SetFullName(p => p.Iid, p => p.FullName, BasType.Project_Items, p => p.UserCode);


                indexModel.Sid = sid;
                // A save in state 2 records the current user and time as the booker.
                if (indexModel.BillState == 2)
                {
                    indexModel.BookId = user.UserID;
                    indexModel.BookDate = DateTime.Now;
                }


                // Id 0 marks a new bill. AddFill is expected to assign the Id that the child rows
                // below take as Mid.
                if (indexModel.Id == 0)
                {
                    indexModel.AddFill<Ac_Bill_Asset_Entry_Index_Db>();
                    indexModel.CreateId = user.UserID;
                    DbManger.Insertable(indexModel);
                }
                else
                {
                    indexModel.EditFill<Ac_Bill_Asset_Entry_Index_Db>();
                    indexModel.ModifyId = user.UserID;
                    // Removes the old child rows so that the inserts below fully replace them;
                    // without this, rows removed by the user would stay.
                    DbManger.Deleteable<Ac_Bill_Asset_Entry_Item_Db>(p => p.Mid == indexModel.Id);
                    DbManger.Deleteable<Ac_Bill_Asset_Entry_Account_Db>(p => p.Mid == indexModel.Id);
                    DbManger.Updateable(indexModel);
                }

                // Every child row gets a fresh Id and a null comment becomes an empty string
                // before insert.
                listItem.ForEach(x => { x.Mid = indexModel.Id; x.Id = IdTools.NextId(); x.Comment = x.Comment ?? string.Empty; });
                listAllount.ForEach(x => { x.Mid = indexModel.Id; x.Id = IdTools.NextId(); x.Comment = x.Comment ?? string.Empty; });

                DbManger.InsertableList(listItem);
                DbManger.InsertableList(listAllount);

                DbManger.BizDb.Ado.CommitTran();

                // Posting runs after the commit, so failures here are caught separately and still
                // return data true: the bill stays saved with state 2.
                try
                {
                    if (indexModel.BillState == 2)
                    {
                        long Id = indexModel.Id;
                        long[] ids = { Id };
                        // Reloads the saved bill with the check flags of its pay account, asset
                        // account and depreciation account, which CreateVoucher needs and the
                        // caller's input lacks.
                        par = GetBillIndexList(ids, 2, true).First();
                        par.ListAsset = GetBillItemDic(ids, true).ToDictionary(kv => kv.Key, kv => kv.Value)[Id];
                        var billAccountDic = GetBillAccountDic(ids, true).ToDictionary(kv => kv.Key, kv => kv.Value);
                        par.ListAccount = billAccountDic.ContainsKey(Id) ? billAccountDic[Id] : new List<Ac_Bill_Asset_Entry_Account_Dto>();


                        // Marks every asset on the bill as booked; this uses par, so it must come
                        // after the reload above.
                        UpdateAssetState();
                        // A voucher failure returns at once, so no payable or payment bill is made
                        // for this bill.
                        if (!CreateVoucher(par).data)
                        {
                            return new ObjResult<bool>(true)
                            {
                                message = "资产入账单过账成功，凭证生成失败，请检查！"
                            };
                        }

                        // Only BusinessType 1 makes business bills.
                        if (par.BusinessType == 1)
                        {
                            long newBillId = 0L;
                            billCreateError = CreatePayAddBill(out newBillId);
                            // Called even when the payable bill failed: newBillId then stays 0 and
                            // CreatePaymentBill returns empty at once.
                            string paymentBillError = CreatePaymentBill(newBillId);
                            // The payable bill's error is kept in preference to the payment bill's
                            // error; either one switches the final message.
                            if (billCreateError.IsNullOrEmpty()) { billCreateError = paymentBillError; }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, "资产入账单过账成功，凭证生成失败：");
                    return new ObjResult<bool>(true)
                    {
                        message = "资产入账单过账成功，凭证生成失败，请检查！"
                    };
                }

            }
            catch (Exception ex)
            {
                // Reached when a step before the commit throws; the bill is not saved.
                LogTools.Error(ex, "资产入账单保存失败：");
                DbManger.BizDb.Ado.RollbackTran();
                return ObjResult<bool>.Error($"资产入账单保存失败:{ex.Message}");
            }

            // A failure of the payable bill or of the payment bill changes this message.
            return new ObjResult<bool>(true)
            {
                message = billCreateError.IsNullOrEmpty() ? string.Empty : "资产入账单过账成功，生成业务单据失败，请检查！"
            };
        }
        /// <summary>
        /// Posts each selected bill in state 1 on its own, without a transaction. The list returned
        /// holds one message for each bill that failed a step; later bills are still tried.
        /// </summary>
        public ObjResult<List<string>> BatchBook(long[] Ids)
        {
            ObjResult<List<string>> result = new ObjResult<List<string>>() { code = 200 };
            List<string> errorInfos = new List<string>();
            result.data = errorInfos;

            sid = user.SID;
            isOpen = PeriodService.IsAccountOpening(sid);

            // When the books are not open, an empty success list is returned and nothing is
            // posted.
            if (!isOpen) { return result; }

            period = PeriodService.CurrentPeriod(sid);
            verifyEntryBillDate = CacheFinancialParameterSetting.Data.VerifyEntryBillDate;

            // Keeps only bills still in state 1 whose pay account joins within this sid; other Ids
            // are dropped quietly.
            List<Ac_Bill_Asset_Entry_Edit_Dto> indexList = GetBillIndexList(Ids, 1, true);
            if (indexList.Count == 0) { return ObjResult<List<string>>.Error("所选单据不满足当前操作条件，请重新选择！"); }

            // Narrows Ids to the bills found, so that the row and account queries load only these
            // bills.
            Ids = indexList.Select(p => p.Id).ToArray();
            var itemDic = GetBillItemDic(Ids, true);
            var accountDic = GetBillAccountDic(Ids, true);
            listPeriod = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == sid);

            foreach (var index in indexList)
            {
                try
                {
                    // Set before Validation so that its state-2 checks run: no booked assets, and
                    // the card dates check when enabled.
                    index.BillState = 2;
                    if (itemDic.ContainsKey(index.Id))
                    {
                        index.ListAsset = itemDic[index.Id];
                    }

                    index.ListAccount = accountDic.ContainsKey(index.Id) ? accountDic[index.Id] : new List<Ac_Bill_Asset_Entry_Account_Dto>();

                    // The helpers below read par, so it is pointed at the current bill first.
                    par = index;
                    string msg = Validation();
                    if (!msg.IsNullOrEmpty()) { errorInfos.Add($"单据【{par.Id}】{msg}"); continue; }

                    // The bill and its assets are marked posted before the voucher is tried, so a
                    // later voucher failure leaves the bill posted.
                    UpdateAssetEntryState(index.Id);
                    UpdateAssetState();
                    var voucherResult = CreateVoucher(par);
                    if (!voucherResult.data) { errorInfos.Add($"单据【{par.Id}】过账成功，凭证生成失败:{voucherResult.message ?? string.Empty}"); continue; }

                    // Bills of other business types are done once the voucher succeeds.
                    if (par.BusinessType != 1) { continue; }

                    long newBillId = 0L;
                    msg = CreatePayAddBill(out newBillId);
                    if (msg.IsNullOrEmpty() == false) { errorInfos.Add($"单据【{par.Id}】生成应付增加单失败：{msg}"); continue; }

                    // Not reached when the payable bill failed, so there is never a payment bill
                    // without its payable bill.
                    msg = CreatePaymentBill(newBillId);
                    if (msg.IsNullOrEmpty() == false) { errorInfos.Add($"单据【{par.Id}】生成付款单失败：{msg}"); }
                }
                catch (Exception ex)
                {
                    errorInfos.Add($"单据【{par.Id}】过账异常：{ex.Message}");
                }
            }

            return new ObjResult<List<string>>(errorInfos);
        }

        /// <summary>
        /// Makes the vouchers of posted bills (the list page's batch voucher); one message per bill
        /// whose voucher fails.
        /// </summary>
        public ObjResult<List<string>> BatchCreateVoucher(long[] Ids)
        {
            List<string> errorInfos = new List<string>();
            sid = user.SID;
            // With the books not open, an empty success list is returned and no voucher is made.
            if (!PeriodService.IsAccountOpening(sid)) { return new ObjResult<List<string>>(errorInfos); }

            // Only bills in state 2 whose pay account joins within this sid are kept; the other
            // Ids are dropped.
            List<Ac_Bill_Asset_Entry_Edit_Dto> indexList = GetBillIndexList(Ids, 2, true);
            if (indexList.Count == 0) { return ObjResult<List<string>>.Error("所选单据不满足当前操作条件，请重新选择！"); }

            Ids = indexList.Select(p => p.Id).ToArray();
            var itemDic = GetBillItemDic(Ids, true);
            var accountDic = GetBillAccountDic(Ids, true);
            listPeriod = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == sid);

            foreach (var index in indexList)
            {
                try
                {
                    // A bill with no matching row gets an empty list, so CreateVoucher gets no
                    // null lists.
                    index.ListAsset = itemDic.ContainsKey(index.Id) ? itemDic[index.Id] : new List<Ac_Bill_Asset_Entry_Item_Dto>();
                    index.ListAccount = accountDic.ContainsKey(index.Id) ? accountDic[index.Id] : new List<Ac_Bill_Asset_Entry_Account_Dto>();
                    var voucherResult = CreateVoucher(index);
                    if (!voucherResult.data) { errorInfos.Add($"单据【{index.Id}】凭证生成失败:{voucherResult.message ?? string.Empty}"); }
                }
                catch (Exception ex)
                {
                    errorInfos.Add($"单据【{index.Id}】凭证生成异常：{ex.Message}");
                }
            }

            return new ObjResult<List<string>>(errorInfos);
        }

        /// <summary>
        /// Makes the payable bills of posted bills that have none yet, on the date, handler and
        /// department given (the page's 生成应付增加单): one for each bill with its payment bill, or,
        /// with CreateType 2, one payable bill for all, a row for each bill.
        /// </summary>
        public ObjResult<List<string>> BatchCreateBusinessBill(BusinessBillDto billInfo)
        {
            List<string> errorInfos = new List<string>();
            sid = user.SID;
            // Any relation row, of whatever bill type, marks a bill as already handled; such bills
            // are removed before loading.
            long[] joinedIds = DbManger.GetList<Ac_Bill_Asset_Entry_Relation_Db>(p => billInfo.Ids.Contains(p.BillId)).Select(p => p.BillId).ToArray();
            // No account-join data is needed here because no voucher is built; the plain header
            // rows are enough.
            List<Ac_Bill_Asset_Entry_Edit_Dto> indexList = GetBillIndexList(billInfo.Ids.Except(joinedIds).ToArray(), 2, false);
            if (indexList.Count == 0) { return ObjResult<List<string>>.Error("所选单据不满足当前操作条件，请重新选择！"); }

            var accountDic = GetBillAccountDic(indexList.Select(p => p.Id).ToArray(), false);
            // The caller's date, handler and department replace the bill's own values.
            // CreatePayAddBill and CreatePaymentBill read them through par.
            indexList.ForEach(x =>
            {
                x.PostingDate = billInfo.BillDate;
                x.EId = billInfo.EId;
                x.DId = billInfo.DId;
                x.ListAccount = accountDic.ContainsKey(x.Id) ? accountDic[x.Id] : new List<Ac_Bill_Asset_Entry_Account_Dto>();
            });

            // In CreateType 2 all bills share one payable bill with one detail per bill, totalling
            // OriginalTotal + TaxTotal. No payment bill is made in this mode.
            if (billInfo.CreateType == 2)
            {
                // Set only so that par is not left empty; the loop below resets par for each bill
                // before it writes its relation.
                par = indexList[0];
                PayAddBillIndexParams request = new PayAddBillIndexParams()
                {
                    BillDate = billInfo.BillDate.Format("yyyy-MM-dd"),
                    EID = billInfo.EId,
                    DID = billInfo.DId,
                    CID = 1,
                    Rate = 1,
                    Details = indexList.Select(x => new PayAddBillDetailsParams() { BID = x.SettlementId, Total = x.OriginalTotal + x.TaxTotal, NTotal = x.OriginalTotal + x.TaxTotal }).ToList()
                };
                SdkResult<long> response = new S3BillService().CreatePayAddBill(request);
                if (response.Code != 200) { return ObjResult<List<string>>.Error($"生成应付增加单失败：{response.Message}"); }
                // Each bill gets its own bill-type 128 relation to the same shared payable bill
                // id, which excludes it from later runs.
                indexList.ForEach(x => { par = x; InsertAcBillAssetEntryRelation(128, response.MetaData); });
                return new ObjResult<List<string>>(errorInfos);
            }

            // Any other CreateType makes a payable bill and then a payment bill for each bill on
            // its own, going on after a failure.
            foreach (var index in indexList)
            {
                par = index;
                try
                {
                    long newBillId = 0L;
                    string msg = CreatePayAddBill(out newBillId);
                    if (msg.IsNullOrEmpty() == false) { errorInfos.Add($"单据【{par.Id}】生成应付增加单失败：{msg}"); continue; }

                    msg = CreatePaymentBill(newBillId);
                    if (msg.IsNullOrEmpty() == false) { errorInfos.Add($"单据【{par.Id}】生成付款单失败：{msg}"); }
                }
                catch (Exception ex)
                {
                    errorInfos.Add($"单据【{par.Id}】生成业务单据异常：{ex.Message}");
                }
            }

            return new ObjResult<List<string>>(errorInfos);
        }

        /// <summary>
        /// Checks par against the current period, its rows and the database. It returns the first
        /// error message, or an empty string. The order of the checks decides which message the
        /// user sees.
        /// </summary>
        private string Validation()
        {
            // Checks the bill's date against the current period loaded into the period field; a
            // date outside that range fails for any state.
            if (par.PostingDate < period.FbeginData || par.PostingDate > period.FEndData) { return "入账日期必须是当前总账期间内，请确认！"; }
            if (par.ListAsset.Count == 0) { return "未录入资产明细！"; }
            // Two rows with the same AsId are rejected; for example, asset rows 5, 7 and 5 give a
            // group for 5 with count 2.
            if (par.ListAsset.GroupBy(p => p.AsId).Where(g => g.Count() > 1).Count() > 0) { return "资产明细存在重复，请确认！"; }

            // The database state decides this check, not par, so a bill already stored in state 2
            // cannot be changed or posted again.
            if (par.Id > 0)
            {
                if (DbManger.Queryable<Ac_Bill_Asset_Entry_Index_Db>().Any(p => p.Id == par.Id && p.BillState == 2)) { return "已过账单据，操作失败！"; }
            }

            // These checks apply only when posting, and give a more exact message than the general
            // state check below.
            if (par.BillState == 2)
            {
                string[] check = DbManger.Queryable<Ac_Bas_Asset_Index_Db>().Where(p => par.ListAsset.Select(s => s.AsId).Contains(p.Id) && p.AssetState == Model.Enum.Asset.AssetStateType.HasBook).Select(p => p.UserCode).ToArray();
                if (check.Length > 0) { return $"资产明细编号为【{string.Join("、", check)}】的资产状态为：已入账；不能过账，请确认！"; }

                // With the setting on, a card whose own posting date lies outside the current
                // period blocks posting, even when the bill's date is inside it.
                if (verifyEntryBillDate == true && par.ListAsset.Any(p => p.PostingDate < period.FbeginData || p.PostingDate > period.FEndData)) { return $"明细行卡片的入账日期，与入账单的入账日期不在相同会计期间的情况，不能过账，请确认！"; }
            }

            // Every asset must still be in state NoBook, whether the bill is being saved or
            // posted.
            var noOrginState = DbManger.Queryable<Ac_Bas_Asset_Index_Db>().Where(p => par.ListAsset.Select(s => s.AsId).Contains(p.Id) && p.AssetState != Model.Enum.Asset.AssetStateType.NoBook).Select(p => p.UserCode).ToArray();
            if (noOrginState.Length > 0) { return $"资产明细编号为【{string.Join("、", noOrginState)}】的资产状态不是未入账状态，请确认！"; }

            // Items with sonnum > 0 have children, so the account rows must point at leaf items
            // only.
            var errorInfo = DbManger.Queryable<S3_Ac_Items_Db>().Where(p => par.ListAccount.Select(s => s.Iid).Contains(p.aid) && p.sonnum > 0).Select(p => p.usercode).ToArray();
            if (errorInfo.Length > 0) { return $"多账户明细编号为【{string.Join("、", errorInfo)}】的账户是分类，请确认！"; }

            return string.Empty;
        }

        /// <summary>
        /// Loads bill headers with the given Ids and state. With isQueryAccountInfo the pay
        /// account's check flags are also loaded, and headers whose PayAid has no account in this
        /// sid are left out.
        /// </summary>
        private List<Ac_Bill_Asset_Entry_Edit_Dto> GetBillIndexList(long[] Ids, byte billState, bool isQueryAccountInfo)
        {
            if (isQueryAccountInfo)
            {
                return DbManger.BizDb
                    .Queryable<Ac_Bill_Asset_Entry_Index_Db, Ac_Bas_Account_Db>((p, p1) => p.PayAid == p1.Id && p1.Sid == sid)
                    .Where(p => Ids.Contains(p.Id) && p.BillState == billState)
                    .Select((p, p1) => new Ac_Bill_Asset_Entry_Edit_Dto()
                    {
                        Id = p.Id,
                        Sid = p.Sid,
                        EId = p.EId,
                        DId = p.DId,
                        PostingDate = p.PostingDate,
                        PayAid = p.PayAid,
                        OriginalTotal = p.OriginalTotal,
                        SettlementId = p.SettlementId,
                        TaxTotal = p.TaxTotal,
                        SettlementTotal = p.SettlementTotal,
                        BusinessType = p.BusinessType,
                        CheckBtype = p1.CheckBtype,
                        CheckDepartment = p1.CheckDepartment,
                        CheckEmployee = p1.CheckEmployee
                    })
                    .ToList();
            }

            // Without account info the plain rows are mapped, so the check flags keep their
            // default values.
            return DbManger.GetList<Ac_Bill_Asset_Entry_Index_Db>(p => Ids.Contains(p.Id) && p.BillState == billState)
                .MappingList<Ac_Bill_Asset_Entry_Edit_Dto>();
        }
        /// <summary>
        /// Groups the asset rows of the given bills by Mid. A bill without rows has no key, so
        /// callers test ContainsKey or index directly.
        /// </summary>
        public Dictionary<long, List<Ac_Bill_Asset_Entry_Item_Dto>> GetBillItemDic(long[] Ids, bool isQueryAccountInfo)
        {
            if (isQueryAccountInfo)
            {
                // Joins each row to its asset card and to the card's asset and depreciation
                // accounts. A row that lacks any of these joins is dropped, which removes its
                // amounts from the voucher.
                return DbManger.BizDb
                    .Queryable<Ac_Bill_Asset_Entry_Item_Db, Ac_Bas_Asset_Index_Db, Ac_Bas_Account_Db, Ac_Bas_Account_Db>((p, p1, p2, p3) => Ids.Contains(p.Mid) && p.AsId == p1.Id && p1.AssetAid == p2.Id && p2.Sid == sid && p1.DepreciationAid == p3.Id)
                    .Select((p, p1, p2, p3) => new Ac_Bill_Asset_Entry_Item_Dto()
                    {
                        Id = p.Id,
                        Mid = p.Mid,
                        AsId = p.AsId,
                        PostingDate = p1.PostingDate,
                        OriginalTotal = p.OriginalTotal,
                        TaxTotal = p.TaxTotal,
                        PriceTaxTotal = p.PriceTaxTotal,
                        IniDepreciationTotal = p1.IniDepreciationTotal,

                        //账户信息
                        AssetAid = p2.Id,
                        AssetCheckBtype = p2.CheckBtype,
                        AssetCheckDepartment = p2.CheckDepartment,
                        AssetCheckEmployee = p2.CheckEmployee,

                        DepreciationAid = p3.Id,
                        DepreciationCheckBtype = p3.CheckBtype,
                        DepreciationCheckDepartment = p3.CheckDepartment,
                        DepreciationCheckEmployee = p3.CheckEmployee
                    })
                    .ToList()
                    .GroupBy(p => p.Mid, p => p)
                    .ToDictionary(g => g.Key, g => g.ToList());
            }

            // The plain path gives only the stored row fields, with no card date, initial
            // depreciation or account ids.
            return DbManger.GetList<Ac_Bill_Asset_Entry_Item_Db>(p => Ids.Contains(p.Mid))
                .MappingList<Ac_Bill_Asset_Entry_Item_Dto>()
                .GroupBy(p => p.Mid, p => p)
                .ToDictionary(g => g.Key, g => g.ToList());
        }
        /// <summary>
        /// Groups the account rows of the given bills by Mid, with item names and user codes filled
        /// in for both paths.
        /// </summary>
        public Dictionary<long, List<Ac_Bill_Asset_Entry_Account_Dto>> GetBillAccountDic(long[] Ids, bool isQueryAccountInfo)
        {
            List<Ac_Bill_Asset_Entry_Account_Dto> list = new List<Ac_Bill_Asset_Entry_Account_Dto>();

            if (isQueryAccountInfo)
            {
                // Goes from the item Iid through its item object to an account, whose Id and check
                // flags the voucher credit lines use.
                list = DbManger.BizDb
                    .Queryable<Ac_Bill_Asset_Entry_Account_Db, S3_Bas_ItemObject_Db, Ac_Bas_Account_Db>((p, p1, p2) => Ids.Contains(p.Mid) && p.Iid == p1.aid && p1.objectid == p2.Id)
                    .Select((p, p1, p2) => new Ac_Bill_Asset_Entry_Account_Dto
                    {
                        Id = p.Id,
                        Mid = p.Mid,
                        Iid = p.Iid,
                        SettlementTotal = p.SettlementTotal,

                        AId = p2.Id,
                        CheckBtype = p2.CheckBtype,
                        CheckDepartment = p2.CheckDepartment,
                        CheckEmployee = p2.CheckEmployee,
                        Comment = p.Comment
                    })
                    .ToList();
            }
            else
            {
                list = DbManger.GetList<Ac_Bill_Asset_Entry_Account_Db>(p => Ids.Contains(p.Mid))
                  .MappingList<Ac_Bill_Asset_Entry_Account_Dto>();
            }

            // Name and UserCode are needed by CreatePaymentBill, whose detail lines carry them.
            list.SetFullName(p => p.Iid, p => p.FullName, BasType.Project_Items, p => p.UserCode);

            return list.GroupBy(p => p.Mid, p => p)
                    .ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Sets the stored bill to state 2 with the current user and time as modifier and booker,
        /// without changing par.
        /// </summary>
        private void UpdateAssetEntryState(long id)
        {
            DbManger.Updateable<Ac_Bill_Asset_Entry_Index_Db>(p => new Ac_Bill_Asset_Entry_Index_Db
            {
                BillState = 2,
                ModifyDate = DateTime.Now,
                ModifyId = user.UserID,
                BookDate = DateTime.Now,
                BookId = user.UserID,
            }, p => p.Id == id);
        }
        /// <summary>
        /// Marks every asset in par.ListAsset as HasBook, which later makes Validation reject these
        /// assets.
        /// </summary>
        private void UpdateAssetState()
        {
            DbManger.Updateable<Ac_Bas_Asset_Index_Db>(p => new Ac_Bas_Asset_Index_Db()
            {
                AssetState = Model.Enum.Asset.AssetStateType.HasBook
            }, p => par.ListAsset.Select(s => s.AsId).Contains(p.Id));
        }

        /// <summary>
        /// Builds a balanced voucher for the bill and hands it to the voucher service, whose result
        /// is returned. It returns false with no message when no loaded period contains the bill's
        /// posting date.
        /// </summary>
        private ObjResult<bool> CreateVoucher(Ac_Bill_Asset_Entry_Edit_Dto _par)
        {
            par = _par;

            // This local period comes from listPeriod by posting date and hides the current-period
            // field, so a bill can book into whichever loaded period holds its date.
            Ac_Bas_Period_Db period = listPeriod.FirstOrDefault(p => par.PostingDate >= p.FbeginData && par.PostingDate <= p.FEndData);
            if (period == null) { return new ObjResult<bool>(false); }

            Ac_Bill_Voucher_Index_Db voucherIndex = new Ac_Bill_Voucher_Index_Db()
            {
                Type = BillVoucherType.Dispose,
                Comment = "资产批量入账生成",
                SourceType = (byte)Model.Enum.Bill.BillIndexItemType.Asset,
                BillDate = par.PostingDate.ToBillDate(),
                CreateDate = DateTime.Now,
                CreateId = user.UserID,
                Sid = user.SID,
                FYear = period.FYear,
                FMonth = period.FMonth
            };

            List<Ac_Bill_Voucher_Item_Db> voucherItems = new List<Ac_Bill_Voucher_Item_Db>();

            // One debit line for each distinct asset account and flag set, with the OriginalTotal
            // of the group. A flag set to false puts 0 in place of the settlement unit, employee
            // or department id.
            foreach (var group in par.ListAsset.GroupBy(p => new
            {
                p.AssetAid,
                p.AssetCheckBtype,
                p.AssetCheckEmployee,
                p.AssetCheckDepartment
            }))
            { 
                Ac_Bill_Voucher_Item_Db voucherItemAsset = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = group.Key.AssetAid,
                    Bid = group.Key.AssetCheckBtype ? par.SettlementId : 0,
                    Eid = group.Key.AssetCheckEmployee ? par.EId : 0,
                    Did = group.Key.AssetCheckDepartment ? par.DId : 0,
                    BorrowTotal = group.Sum(p => p.OriginalTotal),
                    Comment = "购置固定资产"
                };
                voucherItemAsset.Total = voucherItemAsset.BorrowTotal;
                voucherItems.Add(voucherItemAsset);
            }


            {
                // Tax goes to the account looked up by the fixed code "22210101", as a single
                // debit of the rows' TaxTotal.
                Ac_Bas_Account_Dto obj = IocManager.Resolve<IAccountService>().Get("22210101", false, true);

                Ac_Bill_Voucher_Item_Db voucherItemAsset = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = obj.Id,
                    Bid = obj.CheckBtype ? par.SettlementId : 0,
                    Eid = obj.CheckEmployee ? par.EId : 0,
                    Did = obj.CheckDepartment ? par.DId : 0,
                    BorrowTotal = par.ListAsset.Sum(p => p.TaxTotal),
                    Comment = "购置固定资产"
                };
                voucherItemAsset.Total = voucherItemAsset.BorrowTotal;
                voucherItems.Add(voucherItemAsset);


                // One credit line for each depreciation account group, with the rows' initial
                // depreciation.
                foreach (var group in par.ListAsset.GroupBy(p => new
                {
                    p.DepreciationAid,
                    p.DepreciationCheckBtype,
                    p.DepreciationCheckEmployee,
                    p.DepreciationCheckDepartment
                }))
                {
                    Ac_Bill_Voucher_Item_Db voucherItemDepreciation = new Ac_Bill_Voucher_Item_Db()
                    {
                        Aid = group.Key.DepreciationAid,
                        Bid = group.Key.DepreciationCheckBtype ? par.SettlementId : 0,
                        Eid = group.Key.DepreciationCheckEmployee ? par.EId : 0,
                        Did = group.Key.DepreciationCheckDepartment ? par.DId : 0,
                        LoanTotal = group.Sum(p => p.IniDepreciationTotal),
                        Comment = "购置固定资产"
                    };
                    voucherItemDepreciation.Total = voucherItemDepreciation.LoanTotal;
                    voucherItems.Add(voucherItemDepreciation);
                }


                // One credit line for each settlement account group, with its SettlementTotal.
                foreach (var group in par.ListAccount.GroupBy(p => new
                {
                    p.AId,
                    p.CheckBtype,
                    p.CheckEmployee,
                    p.CheckDepartment
                }))
                {
                    Ac_Bill_Voucher_Item_Db voucherItemDepreciation = new Ac_Bill_Voucher_Item_Db()
                    {
                        Aid = group.Key.AId,
                        Bid = group.Key.CheckBtype ? par.SettlementId : 0,
                        Eid = group.Key.CheckEmployee ? par.EId : 0,
                        Did = group.Key.CheckDepartment ? par.DId : 0,
                        LoanTotal = group.Sum(p => p.SettlementTotal),
                        Comment = "购置固定资产"
                    };
                    voucherItemDepreciation.Total = voucherItemDepreciation.LoanTotal;
                    voucherItems.Add(voucherItemDepreciation);
                }

                // The rest goes to the pay account, so credits equal debits. Example: Original
                // 1000, tax 130, depreciation 200, settlement 500 give 1000 + 130 − 500 − 200 =
                // 430, and credits 200 + 500 + 430 = 1130 match debits 1000 + 130.
                Ac_Bill_Voucher_Item_Db voucherItemCost = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = par.PayAid,
                    Bid = par.CheckBtype ? par.SettlementId : 0,
                    Eid = par.CheckEmployee ? par.EId : 0,
                    Did = par.CheckDepartment ? par.DId : 0,
                    LoanTotal = par.OriginalTotal + par.TaxTotal - par.SettlementTotal - par.ListAsset.Sum(p => p.IniDepreciationTotal),
                    Comment = "购置固定资产"
                };
                voucherItemCost.Total = voucherItemCost.LoanTotal;
                voucherItems.Add(voucherItemCost);

                // Links the voucher back to this entry bill by its Id.
                List<Ac_Bill_Voucher_Relation_Db> relationList = new List<Ac_Bill_Voucher_Relation_Db>
                {
                    new Ac_Bill_Voucher_Relation_Db()
                    {
                        BillType=(int) BillIndexItemType.AssetEntryBill,
                        SourceType =(byte) Model.Enum.Bill.BillIndexItemType.Asset,
                        BillNumberId = par.Id
                    }
                };

                return IocManager.Resolve<IVoucherBillService>().AddVoucher(new VoucherAddDto()
                {
                    Index = voucherIndex,
                    ListDetails = voucherItems,
                    ListRelation = relationList
                });
            }

        }
        /// <summary>
        /// Asks the outside bill service for one payable bill on par's date, handler and
        /// department, for OriginalTotal + TaxTotal to the settlement unit. It returns the service
        /// message on failure and an empty string on success.
        /// </summary>
        private string CreatePayAddBill(out long billNumberId)
        {
            billNumberId = 0;

            S3BillService s3BillService = new S3BillService();

            PayAddBillIndexParams payAddBillRequst = new PayAddBillIndexParams()
            {
                BillDate = par.PostingDate.Format("yyyy-MM-dd"),//单据日期
                EID = par.EId,//业务员
                DID = par.DId,//部门
                CID = 1,//币别
                Rate = 1,//固定为1
                Comment = "固定资产批量入账单自动生成",//备注
                Details = new List<PayAddBillDetailsParams>()
                {
                    new PayAddBillDetailsParams()
                    {
                        BID = par.SettlementId,//结算单位
                        Total = par.OriginalTotal + par.TaxTotal,//付款金额
                        NTotal  = par.OriginalTotal + par.TaxTotal,//付款金额
                        AlertDay = 9999,//预警天数
                        Remarks = "固定资产批量入账单自动生成",//备注
                    }
                }

            };

            // Any code other than 200 counts as failure; billNumberId then stays 0 and no relation
            // is written.
            SdkResult<long> response = s3BillService.CreatePayAddBill(payAddBillRequst);

            if (response.Code != 200) { return response.Message ?? string.Empty; }

            billNumberId = response.MetaData;
            // Records the new bill against par.Id as bill type 128; BatchCreateBusinessBill uses
            // this row to skip the bill later.
            InsertAcBillAssetEntryRelation(128, billNumberId);

            return string.Empty;

        }
        /// <summary>
        /// Makes a payment bill that settles part of the payable bill. It returns an empty string
        /// when skipped or successful, and the service message otherwise.
        /// </summary>
        private string CreatePaymentBill(long billNumberId)
        {
            // Skipped when there is no payable bill id, for example after a failed
            // CreatePayAddBill, or when the bill has no account rows.
            if (billNumberId <= 0 || par.ListAccount?.Count == 0) { return string.Empty; }

            S3BillService s3BillService = new S3BillService();

            PaymentBillIndexParams billRequest = new PaymentBillIndexParams
            {
                BillDate = par.PostingDate.Format("yyyy-MM-dd"),
                DealBID = par.SettlementId,
                BID = par.SettlementId,
                EID = par.EId,
                DID = par.DId,
                CID = 1,
                Rate = 1,
                Comment = "固定资产批量入账单自动生成",
                SettleStyle = 1,
                Details = new List<PaymentBillDetailsParams>(),
                BillDetails = new List<CompleteTotalByBillParams>{
                    new CompleteTotalByBillParams {
                        // The amount settled is the smaller of SettlementTotal and OriginalTotal +
                        // TaxTotal; for example, settlement 1500 against 1000 + 130 settles 1130.
                        GoodsBillNumberID = billNumberId,
                        CompleteTotal = par.SettlementTotal > par.OriginalTotal + par.TaxTotal ? par.OriginalTotal + par.TaxTotal : par.SettlementTotal,
                        NCompleteTotal = par.SettlementTotal > par.OriginalTotal + par.TaxTotal ? par.OriginalTotal + par.TaxTotal : par.SettlementTotal,
                        BillType = 128
                    }
                }
            };

            // One payment detail per account row, carrying its item id, code, name, amount and
            // comment.
            par.ListAccount.ForEach(x =>
            {
                billRequest.Details.Add(new PaymentBillDetailsParams()
                {
                    AID = x.Iid,
                    UserCode = x.UserCode,
                    FullName = x.FullName,
                    NTotal = x.SettlementTotal,
                    Total = x.SettlementTotal,
                    Remarks = x.Comment
                });
            });

            // No relation row is written for the payment bill; only the payable bill is linked
            // back.
            SdkResult<long> response = s3BillService.CreatePaymentBill(billRequest);
            if (response.Code != 200) { return response.Message ?? string.Empty; }

            return string.Empty;

        }

        /// <summary>
        /// Writes one link from par.Id to an outside bill number with the given type and a fresh
        /// Id.
        /// </summary>
        private void InsertAcBillAssetEntryRelation(int billType, long billNumberId)
        {
            DbManger.Insertable(new Ac_Bill_Asset_Entry_Relation_Db()
            {
                Id = IdTools.NextId(),
                BillId = par.Id,
                BillType = billType,
                BillNumberId = billNumberId
            });

        }
    }
}

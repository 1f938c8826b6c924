/*
 * Handles fixed-asset decrease bills: saving them, posting them, turning them into accounting
 * vouchers and creating receivable and receipt bills through the S3 bill service. The public entry
 * points (Save, BatchBook, BatchCreateVoucher, BatchCreateBusinessBill) first load the account
 * set, its opening state and period into instance fields. They then load each bill with its asset
 * and account rows into the shared `par` field. The private helpers Validation, UpdateAssetState,
 * CreateVoucher, CreateGatherAddBill, CreateGatheringBill and InsertAcBillAssetDecreaseRelation
 * all read that field, so `par` must be set to the current bill before each of them runs. Save
 * wraps the bill rows in a database transaction and commits it before posting. The later posting
 * steps report failures through the result message instead of rolling back.
 */
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness.Asset.Business;
using Ac.Model.Asset;
using Ac.Model.Asset.Bill;
using Ac.Model.Bill;
using Ac.Model.Cache;
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using Ac.Model.S3;
using Tallenex.Model.Asset;
using S3.Sdk.ForAc.Models;
using System.Transactions;
using Ac.Business.Core.Bill;
using Models;
using Ac.IBusiness.Bill;
using Ac.Model.Enum.Bill;
using Ac.Business.Core.Extension;
using Ac.Model.Enum.Asset;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Business.TypeS.S3Service;
using Ac.Model.System;

namespace Ac.Business.TypeS.Asset.Business
{
    /// <summary>
    /// Keeps per-call state in instance fields rather than passing it along, so one instance
    /// handles one operation at a time. The current user is read once, when the instance is
    /// constructed.
    /// </summary>
    public class AssetDecreaseBillService : IAssetDecreaseBillService
    {
        /// <summary>
        /// 固定资产减少 输入参数
        /// </summary>
        Ac_Bill_Asset_Decrease_Book_Dto par;
        /// <summary>
        /// 账套Id
        /// </summary>
        int sid;
        /// <summary>
        /// 是否开账
        /// </summary>
        bool isOpen;
        /// <summary>
        /// 账套期间
        /// </summary>
        Ac_Bas_Period_Cache period;
        /// <summary>
        /// 所有账期
        /// </summary>
        List<Ac_Bas_Period_Db> listPeriod;
        /// <summary>
        /// 当前登录用户
        /// </summary>
        private LoginUserModel user = LoginUserInfo.GetUserInfo();

        /// <summary>
        /// 批量生成凭证
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public ObjResult<List<string>> BatchCreateVoucher(long[] Ids)
        {
            // The error list is attached to the result here, so the early return for an unopened
            // account set hands back an empty list.
            var result = new ObjResult<List<string>>();
            List<string> listError = new List<string>();
            result.data = listError;

            // The account set and its opening state are re-read on every call because the instance
            // fields are shared by all entry points.
            sid = user.SID;
            isOpen = PeriodService.IsAccountOpening(sid);
            // When the accounts are not yet opened, no vouchers are made and the caller gets an
            // empty error list.
            if (!isOpen)
            {
                return result;
            }
            // The cached current period is loaded here for the helpers that read the `period`
            // field.
            period = CachePeriod.GetData(sid);

            //检测单据是否满足凭证生成条件
            var list = GetBillIndexList(Ids, (byte)BillState.Posting, true);
            // Only bills in the posted state are kept, so unposted or unknown ids drop out; if
            // none remain the whole request fails.
            if (list.Count == 0)
            {
                return ObjResult<List<string>>.Error("所选单据不满足当前操作条件，请重新选择！");
            }
            // Ids are narrowed to the bills that passed the state filter, so the detail queries
            // below load rows only for those bills.
            Ids = list.Select(p => p.Id).ToArray();

            //资产
            var dicAsset = GetBillItemDic(Ids, true);
            //账户
            var dicAccount = GetBillAccountDic(Ids, true);

            // All periods of the account set are kept so CreateVoucher can find the period that
            // contains each bill's decrease date.
            listPeriod = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == this.sid);

            //循环批量生成
            foreach (var item in list)
            {
                // Each bill has its own try block, so one failure is recorded in the list and the
                // loop moves on to the next bill.
                try
                {
                    // A bill whose assets did not survive the inner joins in GetBillItemDic keeps
                    // whatever ListAsset the index query gave it.
                    if (dicAsset.ContainsKey(item.Id))
                    {
                        item.ListAsset = dicAsset[item.Id];
                    }
                    item.ListAccount = dicAccount.ContainsKey(item.Id) ? dicAccount[item.Id] : new List<Ac_Bill_Asset_Decrease_Account_Dto>();
                    // `par` is set before the voucher call so the error messages below name the
                    // bill being processed.
                    par = item;

                    //生成凭证
                    var resultVoucher = CreateVoucher(par, (byte)BillVoucherType.Manual);
                    // A false result covers an existing voucher relation for the bill (manual
                    // mode), no period containing the date, and failures reported by the voucher
                    // service.
                    if (!resultVoucher.data)
                    {
                        listError.Add($"单据【{par.Id}】凭证生成失败:{resultVoucher.message ?? string.Empty}");
                    }
                }
                catch (Exception ex)
                {
                    // The exception text goes into the list instead of stopping the batch.
                    listError.Add($"单据【{par.Id}】凭证生成异常：{ex.Message}");
                }
            }

            // A fresh result carries the same error list; an empty list means every bill got its
            // voucher.
            return new ObjResult<List<string>>(listError);
        }

        /// <summary>
        /// Makes the receivable bills of posted bills that have none yet, on the date, handler and
        /// department given (the page's 批量生成业务单据): one for each bill with its receipt bill,
        /// or, with CreateType 2, one receivable bill for all, a row for each bill.
        /// </summary>
        public ObjResult<List<string>> BatchCreateBusinessBill(BusinessBillDto billInfo)
        {
            // The bill id serves as the error label below, and the account set comes from the
            // logged-in user.
            List<string> listError = new List<string>();
            sid = user.SID;
            // Bills that already have a relation row (that is, already produced a business bill)
            // are found here so they can be excluded.
            var joinedIds = DbManger.GetList<Ac_Bill_Asset_Decrease_Relation_Db>(p => billInfo.Ids.Contains(p.BillId)).Select(p => p.BillId).ToArray();
            // Only posted bills without a relation row go on; account flags are not needed here,
            // so the plain index query is used.
            var list = GetBillIndexList(billInfo.Ids.Except(joinedIds).ToArray(), (byte)BillState.Posting, false);
            if (list.Count == 0)
            {
                return ObjResult<List<string>>.Error("所选单据不满足当前操作条件，请重新选择！");
            }
            // Account rows are loaded without account flags, but their item names and codes are
            // still filled for the receipt details.
            var dicAccount = GetBillAccountDic(list.Select(p => p.Id).ToArray(), false);
            // The date, handler and department chosen by the user replace each bill's own values
            // before any bill is built.
            list.ForEach(x =>
            {
                x.DecreaseDate = billInfo.BillDate;
                x.EId = billInfo.EId;
                x.DId = billInfo.DId;
                x.ListAccount = dicAccount.ContainsKey(x.Id) ? dicAccount[x.Id] : new List<Ac_Bill_Asset_Decrease_Account_Dto>();
            });

            // CreateType 2 builds one combined receivable bill; any other value makes a receivable
            // bill and a receipt bill per bill.
            if (billInfo.CreateType == 2)
            {
                // Each row uses ClearTotal + TaxTotal, and bills whose sum is zero or less are
                // left out; for example, totals of 500+65 and 0+0 give one row of 565.
                var request = new GatheringAddBillIndexParams
                {
                    BillDate = billInfo.BillDate.Format("yyyy-MM-dd"),
                    EID = billInfo.EId,
                    DID = billInfo.DId,
                    CID = 1,
                    Rate = 1,
                    Details = list.Where(x => x.ClearTotal + x.TaxTotal > 0).Select(x => new GatheringAddBillDetailsParams() { BID = x.SettlementId, Total = x.ClearTotal + x.TaxTotal, NTotal = x.ClearTotal + x.TaxTotal }).ToList()
                };
                // A single remote call makes the combined bill, so any failure fails the whole
                // request and no relation rows are written.
                var resultAdd = new S3BillService().CreateGatherAddBill(request);
                if (resultAdd.Code != 200)
                {
                    return ObjResult<List<string>>.Error($"生成应收增加单失败：{resultAdd.Message}");
                }
                // Every bill gets a relation row pointing at the same new bill id, including bills
                // that had no row in it. `par` is set first because the insert helper reads
                // `par.Id`.
                list.ForEach(x => { par = x; InsertAcBillAssetDecreaseRelation(116, resultAdd.MetaData); });
                return new ObjResult<List<string>>(listError);
            }

            foreach (var item in list)
            {
                // `par` is assigned before the try so both the helpers and the catch message refer
                // to this bill.
                par = item;
                try
                {
                    long billNumberId = 0;
                    // When the receivable bill fails, the receipt bill is skipped because it needs
                    // the receivable bill's id.
                    var msg = CreateGatherAddBill(out billNumberId);
                    if (msg.IsNotNullOrEmpty())
                    {
                        listError.Add($"单据【{par.Id}】生成应收增加单失败：{msg}");
                        continue;
                    }
                    // A zero billNumberId (a bill with nothing to collect) makes
                    // CreateGatheringBill return without calling the service.
                    msg = CreateGatheringBill(billNumberId);
                    if (msg.IsNotNullOrEmpty())
                    {
                        listError.Add($"单据【{par.Id}】生成收款单失败：{msg}");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are caught per bill, so later bills are still processed.
                    listError.Add($"单据【{par.Id}】生成业务单据异常：{ex.Message}");
                }
            }

            // The error list is empty when every bill succeeded.
            return new ObjResult<List<string>>(listError);
        }

        /// <summary>
        /// 根据Id查询单据
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public Ac_Bill_Asset_Decrease_Edit_Dto Get(long Id)
        {
            // Loads the bill header and maps it to the edit model; when that yields null, null is
            // returned without loading any rows.
            var model = DbManger.Queryable<Ac_Bill_Asset_Decrease_Index_Db>().First(p => p.Id == Id).Mapping<Ac_Bill_Asset_Decrease_Edit_Dto>();
            if (model == null)
            {
                return model;
            }

            //名称
            model.SetFullName(p => p.EId, p => p.EFullName, BasType.Etype);
            // Display names for ids (employees, department, change type, settlement unit,
            // accounts) are filled from the basic-info lookups by type.
            model.SetFullName(p => p.DId, p => p.DFullName, BasType.Dtype);
            model.SetFullName(p => p.ChangeTypeId, p => p.ChangeTypeFullName, BasType.BillDevalChange);
            model.SetFullName(p => p.SettlementId, p => p.SettlementFullName, BasType.Entor);
            model.SetFullName(p => p.CreateId, p => p.CreateName, BasType.Etype);
            model.SetFullName(p => p.ModifyId, p => p.ModifyName, BasType.Etype);
            model.SetFullName(p => p.BookId, p => p.BookName, BasType.Etype);
            model.SetFullName(p => p.DealingsAid, p => p.DealingsFullName, BasType.Atype);
            model.SetFullName(p => p.ClearAid, p => p.ClearFullName, BasType.Atype);
            model.SetFullName(p => p.ResidualAid, p => p.ResidualFullName, BasType.Atype);
            model.SetFullName(p => p.ClearOtherAid, p => p.ClearOtherFullName, BasType.Atype);

            //资产明细
            model.ListAsset = DbManger.BizDb.Queryable<Ac_Bill_Asset_Decrease_Item_Db, Ac_Bas_Asset_Index_Db, Ac_Bas_Asset_Class_Db>((m, a, c) => m.Mid == model.Id && m.AsId == a.Id && a.ClassId == c.Id)
                .Select<Ac_Bill_Asset_Decrease_Item_Dto>((m, a, c) => new Ac_Bill_Asset_Decrease_Item_Dto()
                {
                    Id = m.Id,
                    Mid = m.Mid,
                    AsId = m.AsId,
                    OriginalTotal = m.OriginalTotal,
                    CountDepreciationTotal = m.CountDepreciationTotal,
                    ImpairmentProvisionTotal = m.ImpairmentProvisionTotal,
                    NetValue = m.NetValue,
                    TaxTotal = m.TaxTotal,
                    ClearTotal = m.ClearTotal,
                    ResidualTotal = m.ResidualTotal,
                    Comment = m.Comment,

                    UserCode = a.UserCode,
                    FullName = a.FullName,
                    ClassFullName = c.FullName
                }).ToList();

            //账户
            model.ListAccount = DbManger.GetList<Ac_Bill_Asset_Decrease_Account_Db>(p => p.Mid == model.Id).MappingList<Ac_Bill_Asset_Decrease_Account_Dto>();
            // Item names and user codes on the account rows come from the same lookup, keyed by
            // Iid.
            model.ListAccount.SetFullName(p => p.Iid, p => p.FullName, BasType.Item, p => p.UserCode);

            return model;
        }

        /// <summary>
        /// 根据账户编码获取账户信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ObjResult<Ac_Bas_Asset_Change_Type_Dto> GetAccountInfo(long id)
        {
            // The change type is read by id and its three account names are filled; no null check
            // is made before the names are set.
            var model = DbManger.Queryable<Ac_Bas_Asset_Change_Type_Db>().First(p => p.Id == id).Mapping<Ac_Bas_Asset_Change_Type_Dto>();
            model.SetFullName(p => p.ChangeAid, p => p.ChangeAFullName, BasType.Atype);
            model.SetFullName(p => p.ClearAid, p => p.ClearAFullName, BasType.Atype);
            model.SetFullName(p => p.ResidualAid, p => p.ResidualAFullName, BasType.Atype);
            return new ObjResult<Ac_Bas_Asset_Change_Type_Dto>(model);
        }

        /// <summary>
        /// 保存减少单
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public ObjResult<bool> Save(Ac_Bill_Asset_Decrease_Book_Dto par)
        {
            // The argument is stored in the shared field because Validation and the posting
            // helpers read `par`, not a parameter.
            this.par = par;

            sid = user.SID;
            isOpen = PeriodService.IsAccountOpening(sid);
            // With opened accounts the cached current period bounds the decrease date; before
            // opening, the start-using period is mapped into the same shape.
            if (isOpen)
            {
                period = CachePeriod.GetData(sid);
            }
            else
            {
                period = PeriodService.GetStartUsingPeroidInfo(sid).Mapping<Ac_Bas_Period_Cache>();
            }
            // All periods are loaded so the voucher step can find the period for the decrease
            // date.
            listPeriod = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == this.sid);
            var docNumber = string.Empty;

            #region 验证
            // Header totals are recomputed from the rows before validation, so values sent by the
            // client are replaced; for example, asset rows with ClearTotal 300 and 200 give a
            // header ClearTotal of 500.
            try
            {
                //计算合计值
                par.ClearTotal = par.ListAsset.Sum(p => p.ClearTotal);
                par.TaxTotal = par.ListAsset.Sum(p => p.TaxTotal);
                par.ResidualTotal = par.ListAsset.Sum(p => p.ResidualTotal);
                par.SettlementTotal = par.ListAccount.Sum(p => p.SettlementTotal);
                //数据校验
                var validationRes = Validation();
                // A non-empty message from Validation stops the save before any database write.
                if (validationRes.IsNotNullOrEmpty()) { return ObjResult<bool>.Error(validationRes); }
            }
            catch (Exception ex)
            {
                // Errors thrown while computing totals or validating are logged and returned as a
                // failed result.
                LogTools.Error(ex, "固定资产减少保存失败：");
                return ObjResult<bool>.Error($"固定资产减少保存失败:{ex.Message}");
            }
            #endregion

            try
            {
                // The header, asset rows and account rows are written in one transaction so that a
                // failure leaves none of them changed.
                DbManger.BizDb.Ado.BeginTran();
                //主表
                Ac_Bill_Asset_Decrease_Index_Db indexModel = par.Mapping<Ac_Bill_Asset_Decrease_Index_Db>();
                //明细
                List<Ac_Bill_Asset_Decrease_Item_Db> items = par.ListAsset.MappingList<Ac_Bill_Asset_Decrease_Item_Db>();
                //账户
                List<Ac_Bill_Asset_Decrease_Account_Db> accounts = par.ListAccount.MappingList<Ac_Bill_Asset_Decrease_Account_Db>();
                //账户名称
                par.ListAccount.SetFullName(p => p.Iid, p => p.FullName, BasType.Item, p => p.UserCode);


                //主表
                indexModel.Sid = sid;
                // Saving straight into the posted state stamps the poster and the posting time.
                if (indexModel.BillState == (byte)BillState.Posting)
                {
                    indexModel.BookId = user.UserID;
                    indexModel.BookDate = DateTime.Now;
                }
                // An Id of 0 marks a new bill; AddFill is expected to assign its id before the
                // rows below copy it into Mid.
                if (indexModel.Id == 0)
                {
                    indexModel.AddFill();
                    indexModel.CreateId = user.UserID;
                    DbManger.Insertable(indexModel);
                }
                else
                {
                    // On edit, the old asset and account rows are deleted and written again from
                    // the request, so rows left out of the request are removed.
                    indexModel.EditFill();
                    indexModel.ModifyId = user.UserID;
                    DbManger.Deleteable<Ac_Bill_Asset_Decrease_Item_Db>(p => p.Mid == indexModel.Id);
                    DbManger.Deleteable<Ac_Bill_Asset_Decrease_Account_Db>(p => p.Mid == indexModel.Id);
                    DbManger.Updateable(indexModel);
                }
                //明细赋值
                items.ForEach(x =>
                {
                    // Every row gets a fresh id on each save, and null comments become empty
                    // strings before insert.
                    x.Mid = indexModel.Id;
                    x.Id = IdTools.NextId();
                    x.Comment = x.Comment ?? string.Empty;
                });
                accounts.ForEach(x =>
                {
                    x.Mid = indexModel.Id;
                    x.Id = IdTools.NextId();
                    x.Comment = x.Comment ?? string.Empty;
                });
                //明细
                DbManger.InsertableList(items);
                //账户
                if (accounts.Count > 0)
                {
                    // Account rows are optional, so the insert is skipped when the list is empty.
                    DbManger.InsertableList(accounts);
                }
                // The commit happens before posting work, so later failures in asset updates,
                // vouchers or S3 bills do not undo the saved bill.
                DbManger.BizDb.Ado.CommitTran();

                //过账 修改资产状态 生成凭证 生成业务单据
                try
                {
                    // Asset clearing, the voucher and business bills happen only when the bill was
                    // saved as posted.
                    if (indexModel.BillState == (byte)BillState.Posting)
                    {
                        var id = indexModel.Id;
                        long[] ids = { id };

                        // The bill is reloaded with account flags because CreateVoucher needs the
                        // check flags, which the request does not carry; the saved row is expected
                        // to match the posted state.
                        par = GetBillIndexList(ids, (byte)BillState.Posting, true)[0];
                        // Indexing the dictionary requires at least one asset row to survive the
                        // inner joins in GetBillItemDic.
                        par.ListAsset = GetBillItemDic(ids, true)[id];
                        var dicAccount = GetBillAccountDic(ids, true);
                        par.ListAccount = dicAccount.ContainsKey(id) ? dicAccount[id] : new List<Ac_Bill_Asset_Decrease_Account_Dto>();

                        //修改资产
                        UpdateAssetState();

                        //生成凭证
                        var resultVoucher = CreateVoucher(par, (byte)BillVoucherType.Auto);
                        // A voucher failure still reports success, since the bill is saved and
                        // posted, and the message tells the user to check.
                        if (!resultVoucher.data)
                        {
                            return new ObjResult<bool>(true) { message = "减少单过账成功，凭证生成失败，请检查！" };
                        }

                        //生成业务单据
                        long billNumberId = 0;
                        // `docNumber` holds an error message, not a number; the receipt bill is
                        // only tried when the receivable bill succeeded.
                        docNumber = CreateGatherAddBill(out billNumberId);
                        if (docNumber.IsNullOrEmpty())
                        {
                            docNumber = CreateGatheringBill(billNumberId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception after the commit is logged and reported as success with a
                    // warning, since the bill itself is already saved.
                    LogTools.Error(ex, "减少单过账成功，凭证生成失败！");
                    return new ObjResult<bool>(true) { message = "减少单过账成功，凭证生成失败，请检查！" };
                }
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "资产入账保存失败：");
                // Rollback is reached for exceptions from the transactional block and from the
                // result-building code around it.
                DbManger.BizDb.Ado.RollbackTran();
                return ObjResult<bool>.Error($"资产入账保存失败:{ex.Message}");
            }

            // A non-empty `docNumber` means a business bill step failed after posting, so the
            // success result carries a warning.
            return new ObjResult<bool>(true) { message = docNumber.IsNullOrEmpty() ? string.Empty : "减少单过账成功，生成业务单据失败，请检查！" };
        }

        /// <summary>
        /// 批量过账
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public ObjResult<List<string>> BatchBook(long[] Ids)
        {
            var result = new ObjResult<List<string>>();
            // The code is set here so the early return for unopened accounts reads as success with
            // an empty list.
            result.code = 200;
            List<string> listError = new List<string>();
            result.data = listError;

            sid = user.SID;
            isOpen = PeriodService.IsAccountOpening(sid);
            if (!isOpen)
            {
                // Posting needs opened accounts; otherwise nothing is done and no error is
                // reported.
                return result;
            }
            period = CachePeriod.GetData(sid);

            //检测单据是否满足过账条件
            var list = GetBillIndexList(Ids, (byte)BillState.Audit, true);
            // Only bills in the audited state can be posted; if none of the ids qualify the
            // request fails.
            if (list.Count == 0)
            {
                return ObjResult<List<string>>.Error("所选单据不满足当前操作条件，请重新选择！");
            }
            // Ids are narrowed to the qualifying bills before loading their rows.
            Ids = list.Select(p => p.Id).ToArray();

            //资产
            var dicAsset = GetBillItemDic(Ids, true);
            //账户
            var dicAccount = GetBillAccountDic(Ids, true);

            // Periods are loaded once for all bills so CreateVoucher can match each decrease date.
            listPeriod = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == this.sid);

            
            //循环批量过账
            foreach (var item in list)
            {
                // Each bill is handled in its own try block; a failure at any step adds a message
                // and the loop continues.
                try
                {
                    //状态改为过账
                    item.BillState = (byte)BillState.Posting;
                    // The state is set to posted in memory first so that Validation runs its
                    // posted-state asset checks for this bill.
                    if (dicAsset.ContainsKey(item.Id))
                    {
                        item.ListAsset = dicAsset[item.Id];
                    }
                    item.ListAccount = dicAccount.ContainsKey(item.Id) ? dicAccount[item.Id] : new List<Ac_Bill_Asset_Decrease_Account_Dto>();
                    // `par` must point at this bill before Validation and the later helpers run,
                    // since they all read it.
                    par = item;
                    //数据校验
                    var validationRes = Validation();
                    // A failed check skips the bill without changing its state in the database.
                    if (validationRes.IsNotNullOrEmpty())
                    {
                        listError.Add($"单据【{par.Id}】{validationRes}");
                        continue;
                    }

                    //过账
                    BillBook(item.Id);

                    //修改资产
                    UpdateAssetState();

                    //生成凭证
                    var resultVoucher = CreateVoucher(par, (byte)BillVoucherType.Auto);
                    // Posting and asset clearing have already happened when the voucher fails, so
                    // the message says posting succeeded.
                    if (!resultVoucher.data)
                    {
                        listError.Add($"单据【{par.Id}】过账成功，凭证生成失败:{resultVoucher.message ?? string.Empty}");
                        continue;
                    }
                    //生成应收单
                    long billNumberId = 0;
                    // The validation variable is reused to hold the receivable bill's error
                    // message.
                    validationRes = CreateGatherAddBill(out billNumberId);
                    if (validationRes.IsNotNullOrEmpty())
                    {
                        listError.Add($"单据【{par.Id}】生成应收增加单失败：{validationRes}");
                        continue;
                    }
                    //生成收款单
                    validationRes = CreateGatheringBill(billNumberId);
                    // The receipt bill is made only after the receivable bill exists, using its
                    // id.
                    if (validationRes.IsNotNullOrEmpty())
                    {
                        listError.Add($"单据【{par.Id}】生成收款单失败：{validationRes}");
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions may leave a bill posted with only some of its follow-up steps
                    // done; the message reports the exception text.
                    listError.Add($"单据【{par.Id}】过账异常：{ex.Message}");
                }
            }

            // Messages in the list name each bill that hit a problem, including bills that posted
            // but failed later.
            return new ObjResult<List<string>>(listError);
        }

        /// <summary>
        /// 过账
        /// </summary>
        private void BillBook(long id)
        {
            // The header is updated directly to posted, with the current user and time as both
            // modifier and poster.
            DbManger.Updateable<Ac_Bill_Asset_Decrease_Index_Db>(p => new Ac_Bill_Asset_Decrease_Index_Db()
            {
                BillState = (byte)BillState.Posting,
                ModifyDate = DateTime.Now,
                ModifyId = user.UserID,
                BookDate = DateTime.Now,
                BookId = user.UserID,

            }, p => p.Id == id);
        }

        /// <summary>
        /// 修改资产状态
        /// </summary>
        private void UpdateAssetState()
        {
            // Every asset listed in the current `par` bill is set to cleared in one update.
            DbManger.Updateable<Ac_Bas_Asset_Index_Db>(p => new Ac_Bas_Asset_Index_Db()
            {
                AssetState = AssetStateType.Cleared
            }, p => par.ListAsset.Select(s => s.AsId).Contains(p.Id));
        }

        /// <summary>
        /// 数据校验
        /// </summary>
        /// <returns></returns>
        private string Validation()
        {
            //验证减少日期是否在总账期间内
            if (par.DecreaseDate < period.FbeginData || par.DecreaseDate > period.FEndData)
            {
                // The decrease date must fall inside the period in the `period` field, bounds
                // included; with a period of 1 to 31 March, a date of 1 April is rejected.
                return "减少日期必须是当前总账期间内，请确认！";
            }
            // A bill needs at least one asset row.
            if (par.ListAsset.Count == 0)
            {
                return "未录入资产明细！";
            }
            //验证资产明细是否重复
            if (par.ListAsset.GroupBy(p => p.AsId).Where(g => g.Count() > 1).Count() > 0)
            {
                // The same asset may appear only once; two rows with AsId 7 fail this check.
                return "资产明细存在重复，请确认！";
            }
            //修改单据验证
            if (par.Id > 0)
            {
                //验证是否存在过账后的情况
                if (DbManger.Queryable<Ac_Bill_Asset_Decrease_Index_Db>().Any(p => p.Id == par.Id && p.BillState == (byte)BillState.Posting))
                {
                    // A bill that is already posted in the database cannot be saved or posted
                    // again.
                    return "已过账单据，操作失败！";
                }
            }
            //验证状态  过账时资产不能为已清理
            if (par.BillState == (byte)BillState.Posting)
            {
                // When posting, the user codes of any assets that are already cleared are
                // collected for the message.
                var err = DbManger.Queryable<Ac_Bas_Asset_Index_Db>().Where(p => par.ListAsset.Select(s => s.AsId).Contains(p.Id) && p.AssetState == AssetStateType.Cleared).Select(p => p.UserCode).ToArray();
                if (err.Length > 0)
                {
                    return $"资产明细编号为【{string.Join("、", err)}】的资产状态为已清理；不能过账，请确认！";
                }
            }
            // For any state, assets that are cleared or unrecognized are rejected, and their user
            // codes are listed.
            var errNames = DbManger.Queryable<Ac_Bas_Asset_Index_Db>().Where(p => par.ListAsset.Select(s => s.AsId).Contains(p.Id) && new [] { AssetStateType.Cleared,AssetStateType.Unrecognized }.Contains(p.AssetState)).Select(p => p.UserCode).ToArray();
            if (errNames.Length > 0)
            {
                return $"资产明细编号为【{string.Join("、", errNames)}】的资产状态为：已清理或未入账，请确认！";
            }

            // An account row whose item has child items (sonnum > 0) is a category and cannot take
            // amounts.
            var errItems = DbManger.Queryable<S3_Ac_Items_Db>().Where(p => par.ListAccount.Select(s => s.Iid).Contains(p.aid) && p.sonnum > 0).Select(p => p.usercode).ToArray();
            if (errItems.Length > 0)
            {
                return $"多账户明细编号为【{string.Join("、", errItems)}】的账户是分类，请确认！";
            }

            // An empty string means all checks passed.
            return string.Empty;
        }

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="isQueryAccountInfo">是否查询科目核算类型</param>
        /// <returns></returns>
        private List<Ac_Bill_Asset_Decrease_Book_Dto> GetBillIndexList(long[] Ids, byte billState, bool isQueryAccountInfo)
        {
            // With account info, the bill's four account ids are left-joined to the account table
            // to read each account's check flags.
            if (isQueryAccountInfo)
            {
                // Left joins keep the bill even when one of its account ids has no matching
                // account row.
                return DbManger.BizDb.Queryable<Ac_Bill_Asset_Decrease_Index_Db, Ac_Bas_Account_Db, Ac_Bas_Account_Db, Ac_Bas_Account_Db, Ac_Bas_Account_Db>((bill, atypeDealings, atypeClear,atypeResidual, atypeClearOther) =>
                new object[] {
                    JoinType.Left, bill.DealingsAid==atypeDealings.Id,
                    JoinType.Left, bill.ClearAid==atypeClear.Id,
                    JoinType.Left, bill.ResidualAid==atypeResidual.Id,
                    JoinType.Left, bill.ClearOtherAid==atypeClearOther.Id })
                    .Where((bill, atypeDealings, atypeClear, atypeResidual, atypeClearOther) => Ids.Contains(bill.Id) && bill.BillState == billState)
                    .Select((bill, atypeDealings, atypeClear, atypeResidual, atypeClearOther) => new Ac_Bill_Asset_Decrease_Book_Dto()
                    {
                        Id = bill.Id,
                        Sid = bill.Sid,
                        EId = bill.EId,
                        DId = bill.DId,
                        DecreaseDate = bill.DecreaseDate,
                        SettlementId = bill.SettlementId,
                        DealingsAid = bill.DealingsAid,
                        ClearAid = bill.ClearAid,
                        ResidualAid = bill.ResidualAid,
                        ClearOtherAid = bill.ClearOtherAid,
                        ClearTotal = bill.ClearTotal,
                        ResidualTotal = bill.ResidualTotal,
                        TaxTotal = bill.TaxTotal,
                        SettlementTotal = bill.SettlementTotal,

                        CheckBtypeDealings = atypeDealings.CheckBtype,
                        CheckDepartmentDealings = atypeDealings.CheckDepartment,
                        CheckEmployeeDealings = atypeDealings.CheckEmployee,
                        CheckBtypeClear = atypeClear.CheckBtype,
                        CheckDepartmentClear = atypeClear.CheckDepartment,
                        CheckEmployeeClear = atypeClear.CheckEmployee,
                        CheckBtypeResidual = atypeResidual.CheckBtype,
                        CheckDepartmentResidual = atypeResidual.CheckDepartment,
                        CheckEmployeeResidual = atypeResidual.CheckEmployee,
                        CheckBtypeClearOther = atypeClearOther.CheckBtype,
                        CheckDepartmentClearOther = atypeClearOther.CheckDepartment,
                        CheckEmployeeClearOther = atypeClearOther.CheckEmployee
                    }).ToList();
            }
            // Without account info, only the bill fields are mapped and the state filter still
            // applies.
            return DbManger.GetList<Ac_Bill_Asset_Decrease_Index_Db>().Where(p => Ids.Contains(p.Id) && p.BillState == billState).MappingList<Ac_Bill_Asset_Decrease_Book_Dto>();
        }

        /// <summary>
        /// 获取所有资产
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="isQueryAccountInfo"></param>
        /// <returns></returns>
        public Dictionary<long, List<Ac_Bill_Asset_Decrease_Item_Dto>> GetBillItemDic(long[] Ids, bool isQueryAccountInfo)
        {
            // With account info, each asset row is joined to its asset and that asset's accounts
            // so the voucher can group by account and flags.
            if (isQueryAccountInfo)
            {
                // Asset, asset account and depreciation account use inner joins, so rows missing
                // any of them are dropped; the impairment account is optional.
                return DbManger.BizDb.Queryable<Ac_Bill_Asset_Decrease_Item_Db, Ac_Bas_Asset_Index_Db, Ac_Bas_Account_Db, Ac_Bas_Account_Db, Ac_Bas_Account_Db>((bill, asset, atypeAsset, atypeImpairment, atypeDepreciation) =>
                new object[] {
                    JoinType.Inner,bill.AsId==asset.Id,
                    JoinType.Inner,asset.AssetAid==atypeAsset.Id,
                    JoinType.Left, asset.ImpairmentAid==atypeImpairment.Id,
                    JoinType.Inner, asset.DepreciationAid==atypeDepreciation.Id})
                .Where((bill, asset, atypeAsset, atypeImpairment, atypeDepreciation) => Ids.Contains(bill.Mid))
                .Select((bill, asset, atypeAsset, atypeImpairment, atypeDepreciation) => new Ac_Bill_Asset_Decrease_Item_Dto
                {
                    Id = bill.Id,
                    Mid = bill.Mid,
                    AsId = bill.AsId,
                    OriginalTotal = bill.OriginalTotal,
                    CountDepreciationTotal = bill.CountDepreciationTotal,
                    ImpairmentProvisionTotal = bill.ImpairmentProvisionTotal,
                    NetValue = bill.NetValue,
                    TaxTotal = bill.TaxTotal,
                    ClearTotal = bill.ClearTotal,
                    ResidualTotal = bill.ResidualTotal,

                    DepreciationAid = atypeDepreciation.Id,
                    CheckBtypeDepreciation = atypeDepreciation.CheckBtype,
                    CheckDepartmentDepreciation = atypeDepreciation.CheckDepartment,
                    CheckEmployeeDepreciation = atypeDepreciation.CheckEmployee,
                    AssetAid = atypeAsset.Id,
                    CheckBtypeAsset = atypeAsset.CheckBtype,
                    CheckDepartmentAsset = atypeAsset.CheckDepartment,
                    CheckEmployeeAsset = atypeAsset.CheckEmployee,
                    ImpairmentAid = atypeImpairment.Id,
                    CheckBtypeImpairment = atypeImpairment.CheckBtype,
                    CheckDepartmentImpairment = atypeImpairment.CheckDepartment,
                    CheckEmployeeImpairment = atypeImpairment.CheckEmployee
                }).ToList()
                .GroupBy(p => p.Mid, p => p).ToDictionary(g => g.Key, g => g.ToList());
            }
            // Results are grouped by Mid into a dictionary keyed by bill id; bills with no rows
            // have no key.
            return DbManger.GetList<Ac_Bill_Asset_Decrease_Item_Db>().Where(p => Ids.Contains(p.Mid))
                .MappingList<Ac_Bill_Asset_Decrease_Item_Dto>()
                .GroupBy(p => p.Mid, p => p).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// 获取所有账户记录
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="isQueryAccountInfo"></param>
        /// <returns></returns>
        public Dictionary<long, List<Ac_Bill_Asset_Decrease_Account_Dto>> GetBillAccountDic(long[] Ids, bool isQueryAccountInfo)
        {
            // With account info, each account row is joined through the item-to-account mapping to
            // read its account id and check flags.
            var list = new List<Ac_Bill_Asset_Decrease_Account_Dto>();
            if (isQueryAccountInfo)
            {
                // Inner joins drop account rows whose item has no mapped account.
                list = DbManger.BizDb.Queryable<Ac_Bill_Asset_Decrease_Account_Db, S3_Bas_ItemObject_Db, Ac_Bas_Account_Db>((p, p1, p2) => Ids.Contains(p.Mid) && p.Iid == p1.aid && p1.objectid == p2.Id)
                .Select<Ac_Bill_Asset_Decrease_Account_Dto>((p, p1, p2) => new Ac_Bill_Asset_Decrease_Account_Dto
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
                }).ToList();
            }
            else
            {
                // Without account info, only the stored account rows are mapped.
                list = DbManger.GetList<Ac_Bill_Asset_Decrease_Account_Db>(p => Ids.Contains(p.Mid)).MappingList<Ac_Bill_Asset_Decrease_Account_Dto>();
            }
            // Item names and codes are filled in both cases before grouping by bill id.
            list.SetFullName(p => p.Iid, p => p.FullName, BasType.Item, p => p.UserCode);
            return list.GroupBy(p => p.Mid, p => p).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// 生成凭证
        /// </summary>
        /// <returns></returns>
        private ObjResult<bool> CreateVoucher(Ac_Bill_Asset_Decrease_Book_Dto _par, int generationType)
        {
            // The shared field is overwritten with the argument so the instance's other helpers
            // see the same bill.
            par = _par;
            if (generationType == (byte)BillVoucherType.Manual)
            {
                // Manual creation is skipped when the bill already has a voucher relation, and the
                // result is false.
                if (DbManger.Queryable<Ac_Bill_Voucher_Relation_Db>().Any(p => p.BillNumberId == par.Id))
                {
                    return new ObjResult<bool>(false);
                }
            }
            // The voucher period is the stored period containing the decrease date; no match fails
            // the voucher.
            var period = listPeriod.FirstOrDefault(p => par.DecreaseDate >= p.FbeginData && par.DecreaseDate <= p.FEndData);
            if (period == null)
            {
                return new ObjResult<bool>(false);
            }
            // The header takes the period's year and month and marks this bill type as its source.
            var index = new Ac_Bill_Voucher_Index_Db()
            {
                Type = BillVoucherType.Auto,
                Comment = "固定资产减少生成",
                SourceType = (byte)BillSourceType.BillAssetDecrease,
                BillDate = par.DecreaseDate.ToBillDate(),
                CreateDate = DateTime.Now,
                CreateId = user.UserID,
                Sid = user.SID,
                FYear = period.FYear,
                FMonth = period.FMonth
            };
            List<Ac_Bill_Voucher_Item_Db> details = new List<Ac_Bill_Voucher_Item_Db>();
            // The other-clearing account is debited with the assets' net book value; for example,
            // original 1000, depreciation 300 and impairment 50 give 650.
            if (par.ClearOtherAid > 0)
            {
                var item = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = par.ClearOtherAid,
                    Bid = par.CheckBtypeClearOther ? par.SettlementId : 0,
                    Eid = par.CheckEmployeeClearOther ? par.EId : 0,
                    Did = par.CheckDepartmentClearOther ? par.DId : 0,
                    BorrowTotal = par.ListAsset.Sum(p => p.OriginalTotal - p.CountDepreciationTotal - p.ImpairmentProvisionTotal)
                };
                details.Add(item);
            }
            // The dealings account is debited with what is still owed: ClearTotal + TaxTotal −
            // SettlementTotal, for example 500 + 65 − 400 = 165.
            if (par.DealingsAid > 0)
            {
                var item = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = par.DealingsAid,
                    Bid = par.CheckBtypeDealings ? par.SettlementId : 0,
                    Eid = par.CheckEmployeeDealings ? par.EId : 0,
                    Did = par.CheckDepartmentDealings ? par.DId : 0,
                    BorrowTotal = par.ClearTotal + par.TaxTotal - par.SettlementTotal
                };
                details.Add(item);
            }
            // Settlement rows sharing an account and check flags become one debit line; for
            // example, two rows of 100 and 300 on one account make a debit of 400.
            var settlementGroup = par.ListAccount.GroupBy(p => new { p.AId, p.CheckBtype, p.CheckEmployee, p.CheckDepartment }).ToList();
            foreach (var item in settlementGroup)
            {
                var detail = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = item.Key.AId,
                    Bid = item.Key.CheckBtype ? par.SettlementId : 0,
                    Eid = item.Key.CheckEmployee ? par.EId : 0,
                    Did = item.Key.CheckDepartment ? par.DId : 0,
                    BorrowTotal = item.Sum(p => p.SettlementTotal)
                };
                details.Add(detail);
            }
            // Accumulated depreciation is debited per depreciation account and flag set.
            var loanOriginalGroup = par.ListAsset.GroupBy(p => new { p.DepreciationAid, p.CheckBtypeDepreciation, p.CheckEmployeeDepreciation, p.CheckDepartmentDepreciation }).ToList();
            foreach (var item in loanOriginalGroup)
            {
                var detail = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = item.Key.DepreciationAid,
                    Bid = item.Key.CheckBtypeDepreciation ? par.SettlementId : 0,
                    Eid = item.Key.CheckEmployeeDepreciation ? par.EId : 0,
                    Did = item.Key.CheckDepartmentDepreciation ? par.DId : 0,
                    BorrowTotal = item.Sum(p => p.CountDepreciationTotal)
                };
                details.Add(detail);
            }

            // Impairment provisions are debited per impairment account for assets that have one.
            var impairmentGroup = par.ListAsset.Where(p => p.ImpairmentAid > 0).GroupBy(p => new { p.ImpairmentAid, p.CheckBtypeImpairment, p.CheckEmployeeImpairment, p.CheckDepartmentImpairment }).ToList();
            foreach (var item in impairmentGroup)
            {
                var detail = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = item.Key.ImpairmentAid,
                    Bid = item.Key.CheckBtypeImpairment ? par.SettlementId : 0,
                    Eid = item.Key.CheckEmployeeImpairment ? par.EId : 0,
                    Did = item.Key.CheckDepartmentImpairment ? par.DId : 0,
                    BorrowTotal = item.Sum(p => p.ImpairmentProvisionTotal)
                };
                details.Add(detail);
            }
            // Assets without an impairment account are debited together to an account looked up by
            // a fixed code, even when their provision sum is zero.
            if (par.ListAsset.Any(p => p.ImpairmentAid == 0))
            {
                var refDepreciationReserve = IocManager.Resolve<IAccountService>().Get("1603", false, true);
                var detail = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = refDepreciationReserve.Id,
                    Bid = refDepreciationReserve.CheckBtype ? par.SettlementId : 0,
                    Eid = refDepreciationReserve.CheckEmployee ? par.EId : 0,
                    Did = refDepreciationReserve.CheckDepartment ? par.DId : 0,
                    BorrowTotal = par.ListAsset.Where(p => p.ImpairmentAid == 0).Sum(p => p.ImpairmentProvisionTotal)
                };
                details.Add(detail);
            }
            // The original cost of each asset is credited to its asset account, grouped by account
            // and flags.
            var loanGroup = par.ListAsset.GroupBy(p => new { p.AssetAid, p.CheckBtypeAsset, p.CheckEmployeeAsset, p.CheckDepartmentAsset }).ToList();
            foreach (var item in loanGroup)
            {
                var detail = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = item.Key.AssetAid,
                    Bid = item.Key.CheckBtypeAsset ? par.SettlementId : 0,
                    Eid = item.Key.CheckEmployeeAsset ? par.EId : 0,
                    Did = item.Key.CheckDepartmentAsset ? par.DId : 0,
                    LoanTotal = item.Sum(p => p.OriginalTotal)
                };
                details.Add(detail);
            }
            // The residual total from the asset rows is credited back to the other-clearing
            // account.
            if (par.ClearOtherAid > 0)
            {
                var item = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = par.ClearOtherAid,
                    Bid = par.CheckBtypeClearOther ? par.SettlementId : 0,
                    Eid = par.CheckEmployeeClearOther ? par.EId : 0,
                    Did = par.CheckDepartmentClearOther ? par.DId : 0,
                    LoanTotal = par.ListAsset.Sum(p => p.ResidualTotal)
                };
                details.Add(item);
            }
            // The clearing account is debited with the header residual total.
            if (par.ClearAid > 0)
            {
                var item = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = par.ClearAid,
                    Bid = par.CheckBtypeClear ? par.SettlementId : 0,
                    Eid = par.CheckEmployeeClear ? par.EId : 0,
                    Did = par.CheckDepartmentClear ? par.DId : 0,
                    BorrowTotal = par.ResidualTotal
                };
                details.Add(item);
            }
            // The residual account is credited with the clearing total.
            if (par.ResidualAid > 0)
            {
                var item = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = par.ResidualAid,
                    Bid = par.CheckBtypeResidual ? par.SettlementId : 0,
                    Eid = par.CheckEmployeeResidual ? par.EId : 0,
                    Did = par.CheckDepartmentResidual ? par.DId : 0,
                    LoanTotal = par.ClearTotal
                };
                details.Add(item);
            }
            // A tax account found by a fixed code is always credited with the summed tax of the
            // asset rows.
            var vat = IocManager.Resolve<IAccountService>().Get("22210105", false, true);
            var itemVat = new Ac_Bill_Voucher_Item_Db()
            {
                Aid = vat.Id,
                Bid = vat.CheckBtype ? par.SettlementId : 0,
                Eid = vat.CheckEmployee ? par.EId : 0,
                Did = vat.CheckDepartment ? par.DId : 0,
                LoanTotal = par.ListAsset.Sum(p => p.TaxTotal),
            };
            details.Add(itemVat);
            details.ForEach(x =>
            {
                // Each line keeps its debit or its credit in Total; a line with debit 0 and credit
                // 120 gets Total 120.
                x.Total = x.BorrowTotal != 0 ? x.BorrowTotal : x.LoanTotal;
                x.Comment = "资产清理";
            });
            var vouchers = new List<Ac_Bill_Voucher_Relation_Db>();
            // The relation row ties the voucher to this bill, which is what the manual check above
            // looks for.
            vouchers.Add(new Ac_Bill_Voucher_Relation_Db() { BillType = (int)BillType.AssetDecreaseBill, SourceType = (byte)BillSourceType.BillAssetDecrease, BillNumberId = par.Id });
            // The voucher service saves the header, lines and relation, and its result is returned
            // unchanged.
            return IocManager.Resolve<IVoucherBillService>().AddVoucher(new VoucherAddDto() { Index = index, ListDetails = details, ListRelation = vouchers });
        }

        /// <summary>
        /// 创建应收增加单
        /// </summary>
        private string CreateGatherAddBill(out long billNumberId)
        {
            // The out value stays 0 when no receivable bill is made, which tells
            // CreateGatheringBill to skip.
            billNumberId = 0;
            #region 过账完成后生成业务单据
            // Nothing is created when ClearTotal + TaxTotal is zero or negative, and success is
            // reported.
            if (par.ClearTotal + par.TaxTotal <= 0)
            {
                return string.Empty;
            }
            var billService = new S3BillService();
            var gatheringAddRequest = new GatheringAddBillIndexParams
            {
                BillDate = par.DecreaseDate.Format("yyyy-MM-dd"),
                EID = par.EId,
                DID = par.DId,
                CID = 1,
                Rate = 1,
                Comment = "固定资产减少自动生成",
                Details = new List<GatheringAddBillDetailsParams>
                {
                    new GatheringAddBillDetailsParams()
                    {
                        // The settlement unit owes the whole clearing plus tax; for example, 500 +
                        // 65 gives a detail of 565.
                        BID = par.SettlementId,
                        Total=par.ClearTotal+par.TaxTotal,
                        NTotal=par.ClearTotal+par.TaxTotal,
                        AlertDay = 9999,
                        Remarks = "固定资产减少自动生成",
                    }
                }
            };
            // A code other than 200 returns the service message (or an empty string when it is
            // null) as the error.
            var resultAdd = billService.CreateGatherAddBill(gatheringAddRequest);
            if (resultAdd.Code != 200)
            {
                return resultAdd.Message ?? string.Empty;
            }
            billNumberId = resultAdd.MetaData;
            // The new bill id is recorded in a relation row so BatchCreateBusinessBill will not
            // create it again.
            InsertAcBillAssetDecreaseRelation(116, billNumberId);
            #endregion

            return string.Empty;
        }

        /// <summary>
        /// 创建收款单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        private string CreateGatheringBill(long billNumberId)
        {
            // The receipt is skipped when there is no receivable bill or when the account list is
            // empty.
            if (billNumberId <= 0 || par.ListAccount?.Count == 0)
            {
                return string.Empty;
            }
            var billService = new S3BillService();
            var billRequest = new GatheringBillIndexParams
            {
                BillDate = par.DecreaseDate.Format("yyyy-MM-dd"),
                DealBID = par.SettlementId,
                BID = par.SettlementId,
                EID = par.EId,
                DID = par.DId,
                CID = 1,
                Rate = 1,
                Comment = "固定资产减少单自动生成",
                SettleStyle = 1,
                Details = new List<GatheringBillDetailsParams>(),
                BillDetails = new List<CompleteTotalByBillParams>()
                {
                    new CompleteTotalByBillParams()
                    {
                        // The amount settled against the receivable bill is capped at its total; a
                        // settlement of 600 against 500 + 65 settles 565.
                        GoodsBillNumberID=billNumberId,
                        CompleteTotal = par.SettlementTotal> par.ClearTotal+par.TaxTotal?par.ClearTotal+par.TaxTotal: par.SettlementTotal,
                        NCompleteTotal= par.SettlementTotal> par.ClearTotal+par.TaxTotal?par.ClearTotal+par.TaxTotal: par.SettlementTotal,
                        BillType =116
                    }
                }
            };
            // Each account row becomes a receipt detail with its item, name and amount.
            par.ListAccount.ForEach(x =>
            {
                billRequest.Details.Add(new GatheringBillDetailsParams()
                {
                    AID = x.Iid,
                    UserCode = x.UserCode,
                    FullName = x.FullName,
                    NTotal = x.SettlementTotal,
                    Total = x.SettlementTotal,
                    Remarks = x.Comment
                });
            });
            // Like the receivable call, a code other than 200 turns the service message into the
            // error string.
            var resultAdd = billService.CreateGatheringBill(billRequest);
            if (resultAdd.Code != 200)
            {
                return resultAdd.Message ?? string.Empty;
            }
            return string.Empty;
        }



        /// <summary>
        /// 插入单据资产枚举关系
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        private void InsertAcBillAssetDecreaseRelation(int billType, long billNumberId)
        {
            // The relation row links the current `par` bill to the created S3 bill under the given
            // bill type.
            var model = new Ac_Bill_Asset_Decrease_Relation_Db()
            {
                Id = IdTools.NextId(),
                BillId = par.Id,
                BillType = billType,
                BillNumberId = billNumberId
            };
            DbManger.Insertable(model);
        }

        /// <summary>
        /// 获取职员部门
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public ObjResult<object> GetDepartmentInfo(long eid)
        {
            // A local variable here shadows the `par` field; this lookup does not touch the shared
            // bill.
            var par = DbManger.Queryable<S3_Bas_Employee_Db>().First(p => p.eid == eid);
            if (par != null)
            {
                // The department name is written into the employee's fullname before it is
                // returned alongside the department id.
                par.SetFullName(p => p.did, p => p.fullname, BasType.Dtype);
                return new ObjResult<object>(new { fullName = par.fullname, did = par.did });
            }
            // An unknown employee gives an empty name and department id 0, not an error.
            return new ObjResult<object>(new { fullName = string.Empty, did = 0 });
        }
    }
}

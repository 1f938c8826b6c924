/*
 * Saves a fixed-asset card and its device rows for the current login's Sid. For Excel imports it
 * first resolves the typed-in codes into ids, then rejects a user code already used by another
 * card. It compares the posting date with the start period to decide whether the card is an
 * opening card, and sets the state and opening figures accordingly. The card, its devices and any
 * draft entry bills to remove are written in one transaction. Save stores the input and Sid in
 * fields that ImportValidation and DeleteAssetBill read, so both helpers depend on Save having set
 * them first.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Asset.Basic;
using Ac.IBusiness.Tools.Asset;
using Ac.Model.Asset;
using Ac.Model.Enum.Asset;
using Ac.Model.Enum.Bill;
using AccountModel = Models.Ac_Bas_Account_Db;

using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Business.TypeS.Extension;
using Tallenex.Model.Asset;
using Ac.Business.Core.Bill;

namespace Ac.Business.TypeS.Asset.Basic
{
    public class AssetService:IAssetService
    {
        /// <summary>
        /// 资产基础信息
        /// </summary>
        private Ac_Bas_Asset_Edit_Dto par;
        /// <summary>
        /// Tenant id copied from LoginUserInfo.Sid at the start of Save; it scopes the
        /// duplicate-code check, the new card's Sid and the account lookup in ImportValidation.
        /// </summary>
        private int sid;

        /// <summary>
        /// 启用年月期初
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// 是否需要删除资产单据中的分录单
        /// </summary>
        private bool isDeleteBillAssetEntry;

        /// <summary>
        /// 保存资产卡片
        /// </summary>
        public ObjResult<long> Save(Ac_Bas_Asset_Edit_Dto par)
        {
            // Kept in a field because ImportValidation writes resolved ids back into it and
            // DeleteAssetBill reads its Id; neither helper takes parameters.
            this.par = par;
            sid = LoginUserInfo.Sid;
            // Returns an empty string when the save is not an Excel import, so only imports can
            // fail at this step.
            string error = ImportValidation();
            if (!error.IsNullOrEmpty())
            {
                return ObjResult<long>.Error(error);
            }
            // The card's own Id is excluded, so re-saving an edited card with its unchanged code
            // does not count as a duplicate.
            if (DbManger.Queryable<Ac_Bas_Asset_Index_Db>().Any(p => p.Sid == sid && p.UserCode == par.UserCode && p.Id != par.Id))
            {
                return ObjResult<long>.Error("资产编号已存在");
            }
            // A card posted before the account set's start month is an opening card, in use from
            // the start; a later card waits for its entry bill (AssetEntryBillService records it).
            var startPeriod = PeriodService.GetStartUsingPeroidInfo(sid);
            // The comparison is strict and isOpen stays false when no start period exists: a
            // posting date one day before the start period's begin date makes the card opening,
            // and the begin date itself does not.
            isOpen = startPeriod != null && par.PostingDate < startPeriod.FbeginData;
            // Only a positive Id is looked up; a missing row (null or Id 0) sends the save down
            // the new-card path as well.
            var oldModel = par.Id > 0 ? DbManger.GetModelById<Ac_Bas_Asset_Index_Db>(par.Id) : null;
            bool isNew = oldModel == null || oldModel.Id == 0;
            var model = par.Mapping<Ac_Bas_Asset_Index_Db>();
            model.Sid = sid;
            if (isNew)
            {
                model.AddFill();
                // A state supplied by the caller is kept; only None is replaced by the default
                // chosen from isOpen.
                if (model.AssetState == AssetStateType.None)
                {
                    model.AssetState = isOpen ? AssetStateType.Initialization : AssetStateType.NotRecorded;
                }
            }
            else
            {
                model.EditFill();
                // Keeps the stored creation date instead of whatever the mapping from par
                // produced.
                model.CreateDate = oldModel.CreateDate;
                // An unrecorded card that now belongs to the opening leaves its draft entry bills.
                isDeleteBillAssetEntry = isOpen && oldModel.AssetState == AssetStateType.NotRecorded;
                // On edit the caller's state is ignored: the stored state is kept, except that
                // NotRecorded becomes Initialization when the card now falls before the start
                // period.
                model.AssetState = isDeleteBillAssetEntry ? AssetStateType.Initialization : oldModel.AssetState;
                // The figures the depreciation runs add up after opening stay as stored.
                model.OpenComputeMonth = oldModel.OpenComputeMonth;
                model.OpenDepreciationTotal = oldModel.OpenDepreciationTotal;
                model.OpenImpairmentProvision = oldModel.OpenImpairmentProvision;
                model.OpenExpectWorkload = oldModel.OpenExpectWorkload;
            }
            // Copied back so DeleteAssetBill and the caller see the id the card is saved under.
            par.Id = model.Id;
            // A null device list is treated as empty; each device gets a fresh Id and points at
            // the card through Mid.
            var devices = (par.ListDevice ?? new List<Ac_Bas_Asset_Device_Dto>()).MappingList<Ac_Bas_Asset_Device_Db>();
            devices.ForEach(p =>
            {
                p.Id = IdTools.NextId();
                p.Mid = model.Id;
            });
            try
            {
                // The card write, the device replacement and the bill deletion commit together;
                // any exception rolls all of them back and its message is returned as the error.
                DbManger.BizDb.Ado.BeginTran();
                if (isNew)
                {
                    DbManger.Insertable(model);
                }
                else
                {
                    DbManger.Updateable(model);
                    // Old device rows are removed before the new list is inserted, so the list
                    // replaces rather than appends; an empty list leaves the card with no devices.
                    DbManger.Deleteable<Ac_Bas_Asset_Device_Db>(p => p.Mid == model.Id);
                }
                if (devices.Count > 0)
                {
                    DbManger.InsertableList(devices);
                }
                // Runs inside the transaction, so a failed bill deletion also undoes the card
                // save; it does nothing unless the flag was set on the edit path.
                DeleteAssetBill();
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                return ObjResult<long>.Error(ex.Message);
            }
            return new ObjResult<long>(model.Id);
        }

        /// <summary>
        /// 导入验证
        /// </summary>
        /// <returns></returns>
        private string ImportValidation()
        {
            // Resolves each code into an id on par and stops at the first failure, checking class,
            // department, change type, state, then the accounts in a fixed order.
            if (!par.IsExcelImport)
            {
                return String.Empty;
            }

            ////资产类别验证
            var assetClass = DbManger.Queryable<Ac_Bas_Asset_Class_Db>().Where(p => p.UserCode == par.ClassFullName).First();
            if (assetClass == null)
            {
                return "资产类别编号不存在";
            }
            par.ClassId = assetClass.Id;

            ////使用部门编号验证
            var deptId = DbManger.Queryable<S3_Bas_Department_Db>().Where(p => p.usercode == par.DFullName&&p.sonnum==0).Select(p => p.did).First();
            if (deptId == 0)
            {
                return "使用部门编号不存在";
            }
            par.Did = deptId;

            ////变动方式验证
            var tempIdentify = DbManger.Queryable<Ac_Bas_Asset_Change_Type_Db>().Where(p => p.UserCode == par.ChangeTypeFullName).Select(p => p.Id).First();
            if (tempIdentify==0)
            {
                return "变动方式编号不存在";
            }
            par.ChangeTypeId = tempIdentify;

            ////使用状况验证
            tempIdentify = DbManger.Queryable<Ac_Bas_Asset_State_Db>().Where(p => p.UserCode == par.StateFullName).Select(p => p.Id).First();
            if (tempIdentify == 0)
            {
                return "使用状况编号不存在";
            }
            par.StateId = tempIdentify;

            // The set drops repeated codes when one account serves several roles, so a single
            // query fetches them all; impairment and tax codes join only when given.
            HashSet<string> accountUserCode = new HashSet<string> { par.AssetAFullName, par.DepreciationAFullName, par.AllocationAFullName };
            if (!par.ImpairmentAFullName.IsNullOrEmpty())
            {
                accountUserCode.Add(par.ImpairmentAFullName);
            }
            if (!par.TaxAFullName.IsNullOrEmpty())
            {
                accountUserCode.Add(par.TaxAFullName);
            }

            // Only leaf accounts (SonNum 0) of this Sid match; a parent-level code fails with the
            // message of the role that used it.
            var dr = DbManger.Queryable<AccountModel>().Where(p => p.Sid == sid && accountUserCode.Contains(p.UserCode) && p.SonNum == 0);


            // Maps code to id so each role below becomes a lookup; the ids are cast back to int
            // when assigned.
            var dic = dr.Select(p => new { p.UserCode, p.Id }).ToDictionary(p => p.UserCode, p => (object)p.Id);

            ////资产科目编号验证
            if (dic.ContainsKey(par.AssetAFullName))
            {
                par.AssetAid = (int)dic[par.AssetAFullName];
            }
            else
            {
                return "固定资产科目编号不存在";
            }

            ////累计折旧科目编号验证
            if (dic.ContainsKey(par.DepreciationAFullName))
            {
                par.DepreciationAid = (int)dic[par.DepreciationAFullName];
            }
            else
            {
                return "累计折旧科目编号不存在";
            }

            ////折旧分配科目编号验证
            if (dic.ContainsKey(par.AllocationAFullName))
            {
                par.AllocationAid = (int)dic[par.AllocationAFullName];
            }
            else
            {
                return "折旧分配科目编号不存在";
            }

            ////减值准备科目编号验证
            if (!par.ImpairmentAFullName.IsNullOrEmpty())
            {
                if (!dic.ContainsKey(par.ImpairmentAFullName))
                {
                    return "减值准备科目编号不存在";
                }
                par.ImpairmentAid = (int)dic[par.ImpairmentAFullName];
            }

            ////税金科目编号验证
            if (!par.TaxAFullName.IsNullOrEmpty())
            {
                if (!dic.ContainsKey(par.TaxAFullName))
                {
                    return "税金科目编号不存在";
                }
                par.TaxAid = (int)dic[par.TaxAFullName];
            }
            //若EXCEL中没有维护税金科目，则取资产类别预设的税金科目
            if (par.TaxAid == 0)
            {
                // A tax account id already on par, from Excel or from the caller, is kept; only 0
                // falls back to the class default.
                par.TaxAid = assetClass.TaxAid;
            }
            return string.Empty;
        }

        /// <summary>
        /// 删除资产单据中的分录单
        /// </summary>
        private void DeleteAssetBill()
        {
            // Set by Save only when an unrecorded card has just become an opening card.
            if (!isDeleteBillAssetEntry)
            {
                return;
            }
            // Collects the ids of entry bills in BillState 1 that have an item for this asset,
            // then deletes their index, item and account rows; a whole bill goes, including items
            // for other assets on it.
            string sql = @"select DISTINCT a.id into #tempTable  from Ac_Bill_Asset_Entry_Index a
                            join Ac_Bill_Asset_Entry_Item b on a.id = b.mid and a.BillState = 1 and b.asid = @varId
                            if exists(select top 1 1 from #tempTable)
                            begin
	                            delete Ac_Bill_Asset_Entry_Index where id in (select id from #tempTable)
	                            delete Ac_Bill_Asset_Entry_Item where mid in (select id from #tempTable)
	                            delete Ac_Bill_Asset_Entry_Account where mid in(select id from #tempTable)
                            end 
                            drop table #tempTable
                            ";
            // par.Id holds the saved card's id because Save copies model.Id back before opening
            // the transaction.
            DbManger.Ado.ExecuteCommand(sql, new { @varId = par.Id });
        }
    }
}

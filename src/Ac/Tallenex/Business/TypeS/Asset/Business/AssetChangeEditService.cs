/*
 * Records asset change bills and applies them to the asset they name. Change type 1 is a transfer
 * between departments; other types change how the asset depreciates. Get loads a stored bill and
 * fills in display names. Save checks the change date, maps one DTO into both a change row and an
 * asset index row, and clears the fields that do not belong to the change type. It then inserts
 * the bill, updates chosen asset columns and, for transfers, posts a voucher, all in one
 * transaction. VoucherCreate posts a voucher for a saved bill later, refusing if one is already
 * linked.
 */
using Tallenex.Model.Asset;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.IBusiness.Asset.Business;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Core.Cache;
using Ac.IBusiness.Bill;
using Ac.Model.Bill;
using Ac.Model.Cache;
using Ac.Model.Enum.Asset;
using Ac.Model.Enum.Bill;

namespace Tallenex.Business.TypeS.Asset.Business
{
    public class AssetChangeEditService : IAssetChangeEditService
    {
       
        /// <summary>
        /// 资产单变更单获取
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public Ac_Bill_Asset_Change_Dto Get(long Id)
        {
            // A mapped bill with Id 0 is returned as is, with no name lookups.
            var model = DbManger.GetModelById<Ac_Bill_Asset_Change_Db>(Id).Mapping<Ac_Bill_Asset_Change_Dto>();
            if (model.Id == 0)
            {
                return model;
            }
            //资产编码和资产名称
            model.SetFullName(p => p.AsId, p => p.FullName, BasType.AssetCode, p => p.UserCode);
            model.SetFullName(p => p.ChangeEid, p => p.ChangeFullName, BasType.Etype);
            // Department and allocation names are filled only for transfers, since Save zeroes
            // those ids on every other type.
            if (model.ChangeType == 1)
            {
                model.SetFullName(p => p.DidOld, p => p.DFullNameOld, BasType.Dtype);
                model.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);
                model.SetFullName(p => p.AllocationAidOld, p => p.AllocationOldAFullName, BasType.Allocation);
                model.SetFullName(p => p.AllocationAid, p => p.AllocationAFullName, BasType.Allocation);
            }
            return model;
        }

        public ObjResult<bool> Save(Ac_Bill_Asset_Change_Dto par)
        {
            // Validation returns an empty string when the date is accepted, otherwise the message
            // to show.
            string isOK = Validation(par);
            if (!isOK.IsNullOrEmpty())
            {
                return ObjResult<bool>.Error(isOK);
            }
            var model = par.Mapping<Ac_Bill_Asset_Change_Db>();
            var assetIndex = par.Mapping<Ac_Bas_Asset_Index_Db>();
            //当前的资产
            var assetModel = DbManger.GetModelById<Ac_Bas_Asset_Index_Db>(par.AsId);
            model.AddFill();
            model.Comment = model.Comment ?? string.Empty;
            model.WorkUnit = model.WorkUnit ?? string.Empty;
            // A transfer keeps no depreciation data: every old and new depreciation field on the
            // bill is reset.
            if (model.ChangeType == 1)
            {
                model.DepreciationTypeOld = default(DepreciationType);
                model.DepreciationType = default(DepreciationType);
                model.ResidualsRateOld = 0M;
                model.ResidualsRate = 0M;
                model.ResidualsRateValueOld = 0M;
                model.ResidualsRateValue = 0M;
                model.UsageMonth = 0;
                model.ExpectWorkloadOld = 0;
                model.ExpectWorkload = 0;
                model.AlreadyExpectWorkloadOld = 0;
                model.AlreadyExpectWorkload = 0;
                model.WorkUnitOld = string.Empty;
                model.WorkUnit = string.Empty;
                model.MonthlyDepRateOld = 0;
                model.MonthlyDepRate = 0;
                model.MonthlyDepTotalOld = 0;
                model.MonthlyDepTotal = 0;
            }
            else
            {
                // Non-transfer bills clear the transfer fields: department, location and
                // allocation.
                model.DidOld = 0;
                model.Did = 0;

                model.LocationOld = string.Empty;
                model.Location = string.Empty;

                model.AllocationAidOld = 0;
                model.AllocationAid = 0;

                model.IniComputeMonthOld = assetModel.IniComputeMonth;
                model.IniExpectWorkloadOld = assetModel.IniExpectWorkload;


                //如果工作量发生变化
                if (model.DepreciationType == DepreciationType.WorkforceLife)
                {
                    // With the workload method, the bill's already used workload becomes the
                    // asset's initial workload and the opening workload restarts at 0.
                    assetIndex.IniExpectWorkload = model.AlreadyExpectWorkload;
                    assetIndex.OpenExpectWorkload = 0;
                   
                }
                else
                {
                    // For any other method, workload and unit are cleared on the asset.
                    assetIndex.ExpectWorkload = 0;
                    assetIndex.OpenExpectWorkload = 0;
                    assetIndex.WorkUnit = string.Empty;
                }

                //非计入
                if (!new[] { DepreciationType.StraightLine, DepreciationType.Providing }.Contains(model.DepreciationType))
                {
                    // For methods other than StraightLine and Providing, the asset's monthly rate
                    // and total are zeroed; the bill's own values stay as entered.
                    assetIndex.MonthlyDepRate = 0;
                    assetIndex.MonthlyDepTotal = 0;
                }
            }
            // Insert, asset update and the optional voucher run in one transaction, so a failed
            // voucher rolls back the change row and asset update.
            DbManger.BizDb.Ado.BeginTran();
            try
            {
            // par.Id is read from model after this insert, and CreateVoucher uses it to link the
            // voucher to this bill.
            DbManger.Insertable(model);
            // Points the mapped asset row at the asset being changed so the update hits that row.
            assetIndex.Id = par.AsId;
            par.Id = model.Id;

            // Restricts the update to these columns, so the asset's other columns keep their
            // stored values.
            Expression<Func<Ac_Bas_Asset_Index_Db, dynamic>> specifyColumns = null;
            if (model.ChangeType == 1)
            {
                //如果是转移，则只能处理该几个字段
                specifyColumns = p => new { p.Did, p.Location, p.AllocationAid };
                
            }
            else
            {
                //非转移的情况，根据变更单的类型进行分析
                specifyColumns = p => new
                {
                    p.DepreciationType,
                    p.ResidualsRate,
                    p.ResidualsRateValue,
                    p.UsageMonth,
                    p.ExpectWorkload,
                    p.OpenExpectWorkload,
                    p.WorkUnit,
                    p.MonthlyDepRate,
                    p.MonthlyDepTotal,
                    p.IniExpectWorkload
                };

            }
            DbManger.UpdateableAppointColumns(assetIndex, specifyColumns);
            if (model.ChangeType == 1)
            {
                // Only transfers post a voucher here; if it throws, the bill insert and asset
                // update roll back too.
                CreateVoucher(par);//调价方式不用生产过账方式
            }
            DbManger.BizDb.Ado.CommitTran();
            }
            catch
            {
                DbManger.BizDb.Ado.RollbackTran();
                // The exception is rethrown after rollback, so Save returns no result and the
                // caller sees the failure.
                throw;
            }
            return new ObjResult<bool>(true);
        }

        private string Validation(Ac_Bill_Asset_Change_Dto par)
        {
            // Uses the cached current period once account opening is done for 2, else the
            // start-using period for 2.
            Ac_Bas_Period_Cache periodModel = new Ac_Bas_Period_Cache();
            //如果已期初，获取期初日期
            if (PeriodService.IsAccountOpening(2))
            {
                periodModel = CachePeriod.GetData(2);
            }
            else
            {
                periodModel = PeriodService.GetStartUsingPeroidInfo(2).Mapping<Ac_Bas_Period_Cache>();
            }
            //满足条件：处于当前会计期间
            if (par.ChangeDate < periodModel.FbeginData || par.ChangeDate > periodModel.FEndData)
            {
                return "变更日期必须是在当前会计期间内，请确认";
            }
            return string.Empty;
        }


        /// <summary>
        /// 生成凭证部门转移的时候才有凭证，才有关联凭证
        /// </summary>
        /// <param name="par"></param>
        private void CreateVoucher(Ac_Bill_Asset_Change_Dto par)
        {
            //添加固定资产单时的账期信息。
            //当前账簿会计期间
            var user = LoginUserInfo.GetUserInfo();
            // Finds the period of the user's SID that contains ChangeDate; if none does, no
            // voucher is posted and Save still commits.
            var periodData = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == user.SID).FirstOrDefault(p => par.ChangeDate >= p.FbeginData && par.ChangeDate <= p.FEndData);
            if (periodData == null)
            {
                return;
            }
            #region 【Index】数据
            Ac_Bill_Voucher_Index_Db voucherIndex = new Ac_Bill_Voucher_Index_Db()
            {
                Type = BillVoucherType.Normal,
                Comment = "资产批量入账生成",
                SourceType = (byte)BillSourceType.AssetImpairment,
                CreateDate = DateTime.Now,
                BillDate = par.ChangeDate.ToBillDate(),
                CreateId = user.UserID,
                Sid = user.SID,
                FYear = periodData.FYear,
                FMonth = periodData.FMonth
            };
            #endregion

            #region 【Details】数据
            // Debit lines go to the new department; the credit lines built below mirror them for
            // the old department.
            List<Ac_Bill_Voucher_Item_Db> voucherDetails = new List<Ac_Bill_Voucher_Item_Db>();

            //创建固定资产往来项目更新对象
            var assetIndex = DbManger.GetFirst<Ac_Bas_Asset_Index_Db>(p => p.Id == par.AsId);
            // Keyed by account id, so if the three ids are not all distinct and found, Count is
            // below 3.
            var listAccount = DbManger.GetList<Ac_Bas_Account_Db>(p => new[] { assetIndex.AssetAid, assetIndex.DepreciationAid, assetIndex.ImpairmentAid }.Contains(p.Id)).ToDictionary(p => p.Id, p => p);
            //累计折旧
            voucherDetails.Add(new Ac_Bill_Voucher_Item_Db()
            {
                Aid = assetIndex.DepreciationAid,
                Did = listAccount[assetIndex.DepreciationAid].CheckDepartment ? par.Did : 0,
                BorrowTotal = assetIndex.IniDepreciationTotal + assetIndex.OpenDepreciationTotal,
                Comment = "固定资产部门转移",
                Total = assetIndex.IniDepreciationTotal + assetIndex.OpenDepreciationTotal
            });
            // The impairment line is added only when all three accounts resolve; with ids 10, 11,
            // 12 found, Count is 3 and three debit lines are built.
            if (listAccount.Count > 2)
            {
                //固定资产减值准备
                voucherDetails.Add(new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = assetIndex.ImpairmentAid,
                    Did = listAccount[assetIndex.ImpairmentAid].CheckDepartment ? par.Did : 0,
                    BorrowTotal = assetIndex.IniImpairmentProvision + assetIndex.OpenImpairmentProvision,
                    Comment = "固定资产部门转移",
                    Total = assetIndex.IniImpairmentProvision + assetIndex.OpenImpairmentProvision
                });
            }
            // The asset's original cost moves to the new department.
            voucherDetails.Add(new Ac_Bill_Voucher_Item_Db()
            {
                Aid = assetIndex.AssetAid,
                Did = listAccount[assetIndex.AssetAid].CheckDepartment ? par.Did : 0,
                BorrowTotal = assetIndex.OriginalTotal,
                Comment = "固定资产部门转移",
                Total = assetIndex.OriginalTotal
            });
            // Each copy becomes a credit of the same amount under DidOld. For example, an original
            // cost of 5000 debits the new department and credits the old, so each account nets to
            // zero.
            var lisLender = voucherDetails.MappingList<Ac_Bill_Voucher_Item_Db>();
            lisLender.ForEach(x =>
            {
                x.LoanTotal = x.BorrowTotal; 
                x.BorrowTotal = 0;
                // A department is set only when the account checks departments; otherwise it is 0.
                x.Did = listAccount[x.Aid].CheckDepartment ? par.DidOld : 0;
            });
            voucherDetails.AddRange(lisLender);
            #endregion 

            #region 【Relation】数据
            // VoucherCreate looks up this relation, by BillNumberId and BillType, to detect an
            // existing voucher.
            List<Ac_Bill_Voucher_Relation_Db> voucherRelation = new List<Ac_Bill_Voucher_Relation_Db>() { new Ac_Bill_Voucher_Relation_Db() { BillType = (int)BillType.AssetChange, SourceType = (byte)BillSourceType.AssetImpairment, BillNumberId = par.Id } };

            #endregion

            IocManager.Resolve<IVoucherBillService>().AddVoucher(new VoucherAddDto() { Index = voucherIndex, ListDetails = voucherDetails, ListRelation = voucherRelation });

        }

        public ObjResult<bool> VoucherCreate(Ac_Bill_Asset_Change_Dto par)
        {
            // With CreateVoucherType 2, the bill must have no linked voucher and is reloaded from
            // storage; any other value posts straight from the passed DTO.
            if (par.CreateVoucherType == 2)
            {
                //判断是否生产过凭证
                if (DbManger.Queryable<Ac_Bill_Voucher_Relation_Db>().Any(p => p.BillNumberId == par.Id && p.BillType == (int)BillType.AssetChange))
                {
                    return ObjResult<bool>.Error("当前资产变更单已经有关联凭证，不能再次生成！");
                }
                par = DbManger.GetModelById<Ac_Bill_Asset_Change_Db>(par.Id).Mapping<Ac_Bill_Asset_Change_Dto>();
                // Type 2 bills are refused here, as Save posts vouchers only for transfers.
                if (par.ChangeType == 2)
                {
                    return ObjResult<bool>.Error("当前资产变更单不用生成凭证，请确认！");
                }
            }
           var errorMessage = CustomTry.Execute(() =>
            {
                CreateVoucher(par);
            });
            // A null result from CustomTry.Execute counts as success; otherwise its Message
            // becomes the error.
            if (errorMessage == null)
            {
                return new ObjResult<bool>(true);

            }
            else
            {
                return ObjResult<bool>.Error(errorMessage.Message);
            }
        }
    }
}

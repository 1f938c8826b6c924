/*
 * Handles impairment provision bills for assets. Save checks that the impairment date lies in the
 * current asset period, then in one transaction inserts the bill, adds its amount to the asset's
 * opening impairment provision, and recomputes the monthly depreciation figures for two
 * depreciation types. It also posts a two-line voucher linked back to the bill. Get loads a bill
 * with its display names and linked voucher id. VoucherCreate builds the voucher again outside
 * Save, either from the passed bill or from the stored one.
 */
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.IBusiness.Asset.Business;
using Ac.IBusiness.Bill;
using Ac.IBusiness.Tools.Asset;
using Ac.Model.Asset;
using Ac.Model.Bill;
using Ac.Model.Cache;
using Ac.Model.System;
using Ac.Core.Cache;
using Ac.Model.Enum.Bill;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Model.Asset;

namespace Ac.Business.TypeS.Asset.Business
{
    public class ImpairmentProvisionEditService : IImpairmentProvisionEditService
    {
        public Ac_Bill_Asset_Impairment_Provision_Dto Get(long Id)
        {
            var model = DbManger.GetModelById<Ac_Bill_Asset_Impairment_Provision_Db>(Id).Mapping<Ac_Bill_Asset_Impairment_Provision_Dto>();
            // An Id of 0 means no stored bill; it is returned as is, without name or voucher
            // lookups.
            if (model.Id == 0)
            {
                return model;
            }
            model.SetFullName(p => p.AsId, p => p.FullName, BasType.AssetCode,p => p.UserCode);
            model.SetFullName(p => p.ImpairmentEid, p => p.ImpairmentEFullName, BasType.Etype);
            model.SetFullName(p => p.ImpairmentAid, p => p.ImpairmentAFullName, BasType.Atype);
            model.SetFullName(p => p.ImpairmentOtherAid, p => p.ImpairmentOtherAFullName, BasType.Atype);

            // The voucher is found through the relation row written by CreateVoucher; with no
            // relation, VoucherId keeps its mapped value.
            Ac_Bill_Voucher_Relation_Db reModel = DbManger.GetFirst<Ac_Bill_Voucher_Relation_Db>(p => p.BillNumberId == model.Id);
            if (reModel != null)
            {
                model.VoucherId = reModel.VoucherId;
            }

            return model;
        }

        public ObjResult<bool> Save(Ac_Bill_Asset_Impairment_Provision_Dto par)
        {
            // The only check is that the impairment date falls inside the current period.
            var validate = Validation(par);
            if (!validate.IsNullOrEmpty())
            {
                return ObjResult<bool>.Error(validate);
            }
            var model = par.Mapping<Ac_Bill_Asset_Impairment_Provision_Db>();
            model.AddFill();

            try
            {
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Insertable(model);
                // The amount is added to the stored value rather than replacing it, so provisions
                // accumulate: 200 stored plus a 50 provision gives 250. AssetService keeps this
                // field unchanged when a card is edited.
                DbManger.Updateable<Ac_Bas_Asset_Index_Db>(it => new Ac_Bas_Asset_Index_Db()
                {
                    OpenImpairmentProvision = it.OpenImpairmentProvision + par.ImpairmentTotal
                }, it => it.Id == par.AsId);

                // For the two listed methods, the card is re-read after the update so the mapped
                // object carries the new provision before the monthly rate and total are
                // recomputed and written back.
                if (par.AssetDepreciationType== Ac.Model.Enum.Asset.DepreciationType.线性法 || par.AssetDepreciationType == Ac.Model.Enum.Asset.DepreciationType.工作量法)
                {
                    var assetModel = DbManger.GetModelById<Ac_Bas_Asset_Index_Db>(par.AsId);
                    var currentAsset = assetModel.Mapping<Ac_Bas_Asset_Index_Dto>();
                    IocManager.Resolve<IDepreciationAlgorithm>().ExecuteCompute(currentAsset);
                    DbManger.Updateable<Ac_Bas_Asset_Index_Db>(it => new Ac_Bas_Asset_Index_Db()
                    {
                        MonthlyDepRate = currentAsset.MonthlyDepRate,
                        MonthlyDepTotal = currentAsset.MonthlyDepTotal
                    }, it => it.Id == par.AsId);
                }
                // The new bill's id is passed on so the voucher relation points at it.
                par.Id = model.Id;
                // Runs inside the transaction, so a failure while posting the voucher also undoes
                // the bill and asset updates. If no period contains the date, no voucher is made
                // and the bill still commits.
                CreateVoucher(par);

                DbManger.BizDb.Ado.CommitTran();
                return new ObjResult<bool>(true);
            }
            catch(Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                return ObjResult<bool>.Error(ex.Message);
            }

        }
        private string Validation(Ac_Bill_Asset_Impairment_Provision_Dto par)
        {
            Ac_Bas_Period_Cache periodModel = new Ac_Bas_Period_Cache();
            // Uses the cached current asset period when the asset ledger is open, otherwise the
            // start-using period.
            if (PeriodService.IsAccountOpening(Ac.Model.Enum.PeriodType.Asset))
            {
                periodModel = CachePeriod.GetData(Ac.Model.Enum.PeriodType.Asset);
            }
            else
            {
                periodModel = PeriodService.GetStartUsingPeroidInfo(Ac.Model.Enum.PeriodType.Asset).Mapping<Ac_Bas_Period_Cache>();
            }

            // Both bounds are inclusive: a date equal to FbeginData or FEndData passes, and one
            // day outside fails.
            if (par.ImpairmentDate < periodModel.FbeginData || par.ImpairmentDate > periodModel.FEndData)
            {
                return "减值日期只能在当前会计期间内，请确认！";
            }

            return string.Empty;

        }
        private void CreateVoucher(Ac_Bill_Asset_Impairment_Provision_Dto par)
        {
            LoginUserModel user = LoginUserInfo.GetUserInfo();
            // Picks the period of the user's Sid that contains the impairment date; its year and
            // month stamp the voucher.
            Ac_Bas_Period_Db periodModel = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == user.SID)
                .FirstOrDefault(p => par.ImpairmentDate >= p.FbeginData && par.ImpairmentDate <= p.FEndData);
            if (periodModel == null)
            {
                return;
            }
            Ac_Bill_Voucher_Index_Db model = new Ac_Bill_Voucher_Index_Db()
            {
                Type = BillVoucherType.Credit,
                Comment = "计提资产减值准备生成",
                SourceType = (byte)Ac.Model.Enum.Bill.BillSourceType.AssetImpairment,
                BillDate = par.ImpairmentDate.ToBillDate(),
                CreateDate = DateTime.Now,
                CreateId = user.UserID,
                Sid = user.SID,
                FYear = periodModel.FYear,
                FMonth = periodModel.FMonth
            };
            List<Ac_Bill_Voucher_Item_Db> listVoucher = new List<Ac_Bill_Voucher_Item_Db>();
            // BorrowTotal goes on ImpairmentOtherAid and LoanTotal on ImpairmentAid, each for the
            // full amount, so the two sides match: a provision of 50 gives 50 on each line.
            listVoucher.Add(new Ac_Bill_Voucher_Item_Db()
            {
                Aid = par.ImpairmentOtherAid,
                BorrowTotal = par.ImpairmentTotal,
                Total = par.ImpairmentTotal,
                Comment = "计提资产减值准备"
            });
            listVoucher.Add(new Ac_Bill_Voucher_Item_Db()
            {
                Aid = par.ImpairmentAid,
                LoanTotal = par.ImpairmentTotal,
                Total = par.ImpairmentTotal,
                Comment = "计提资产减值准备"
            });


            // Links the voucher back to the bill by BillNumberId, which Get uses to fill
            // VoucherId.
            var listVoucherRelation = new List<Ac_Bill_Voucher_Relation_Db>() { new Ac_Bill_Voucher_Relation_Db()
            {
                BillType = (int)BillType.ImpairmentProvisionBill,
                SourceType = (byte)Ac.Model.Enum.Bill.BillSourceType.AssetImpairment,
                BillNumberId = par.Id
            } };
            var par1 = new VoucherAddDto()
            {
                Index = model,
                ListDetails = listVoucher,
                ListRelation = listVoucherRelation
            };
            IocManager.Resolve<IVoucherBillService>().AddVoucher(par1);
        }

        /// <summary>
        /// 根据减值提取单自动生成凭证
        /// </summary>
        public ObjResult<bool> VoucherCreate(Ac_Bill_Asset_Impairment_Provision_Dto par)
        {
            // Type 2 reloads the stored bill by Id and replaces the passed object; any other value
            // uses the passed data as is.
            if (par.CreateVoucherType == 2)
            {
                par = DbManger.GetModelById<Ac_Bill_Asset_Impairment_Provision_Db>(par.Id).Mapping<Ac_Bill_Asset_Impairment_Provision_Dto>();
            }
            // No transaction is opened here; a null result means CreateVoucher finished without an
            // exception, including when no period matched and nothing was posted.
            var result = CustomTry.Execute(() =>
            {
                CreateVoucher(par);
            });
            if (result == null)
            {
                return new ObjResult<bool>(true);
            }
            else
            {
                return ObjResult<bool>.Error(result.Message);
            }
        }
    }
}

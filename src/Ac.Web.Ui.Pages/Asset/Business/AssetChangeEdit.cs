/*
 * Backs the asset card change bill page. Initialize seeds the page context with default values for
 * a new bill or with a saved bill, and the rest of the class serves AJAX calls from the client.
 * GetAssetInfo loads an asset and returns its current attributes as the "old" side, along with
 * prefilled "new" values. The client edits the new side and posts it to Save. Save checks property
 * changes against the asset's stored depreciation progress, overwrites the "old" fields from the
 * database record and hands the bill to IAssetChangeEditService. Only bills without an Id are ever
 * saved here.
 */
using Tallenex.Model.Asset;
namespace Ac.Web.Ui.Pages.Asset.Business
{
    using Ac.Model.Asset;
    using Ac.IBusiness.Asset.Business;
    using Ac.Model.Asset.Report;
    using Ac.Business.Core.Extension;
    using Ac.Model.Enum.Report;
    using Ac.Model.BasicSet;
    using Ac.Model.Enum;
    using Ac.Model.Enum.Asset;
    using Ac.Model.QueryParams;
    using Ac.Model.QueryParams.Asset;
    using Ac.Model.System;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using Models;
    using Ac.Core;
    using Ac.Business.Core.Bill;

    /// <summary>
    /// 资产卡片变动单
    /// </summary>
    public class AssetChangeEdit : PageController<InfoEditParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            PageBinding();
        }

        private void PageBinding()
        {
            Ac_Bill_Asset_Change_Dto data = new Ac_Bill_Asset_Change_Dto();
            // New bills start from GetAddBindData's defaults, and read-only mode loads the stored
            // bill by Id. Any other operation type leaves an empty DTO in the context.
            if (pageParams.OperationType == OperationType.NewAdd)
            {
                data = GetAddBindData(pageParams).data;
            }
            else if (pageParams.OperationType == OperationType.ReadOnly)
            {
                data = IocManager.Resolve<IAssetChangeEditService>().Get(pageParams.Id);
            }

            Context["obj"] = data;

            // Saving is offered only to users who hold the add permission, and only while the bill
            // has no Id. This matches Save, which rejects any nonzero Id.
            Context["Limit_Save"] = UserPermission.Limit_AssetChange_Add && pageParams.Id == 0;
        }

        /// <summary>
        /// 获取新增单据时绑定的信息
        /// </summary>
        [WebMethod]
        public ObjResult<Ac_Bill_Asset_Change_Dto> GetAddBindData(InfoEditParams par)
        {
            // The incoming parameters are not read, so every new bill gets the same defaults apart
            // from the logged-in user.
            Ac_Bill_Asset_Change_Dto res = new Ac_Bill_Asset_Change_Dto();
            LoginUserModel user = LoginUserInfo.GetUserInfo();

            //设置单据默认时间为当前系统时间
            res.ChangeDate =DateExtension.CurrentDate;

            //设置默认变动类型为维护资料
            res.ChangeType = (byte)AssetChangeType.MaintainData;

            // For every user except UserID 2, the logged-in user is prefilled as the change
            // employee. For UserID 2 the employee fields stay blank.
            if (user.UserID != 2)
            {
                res.ChangeEid = user.UserID;
                res.ChangeFullName = user.FullName;
            }

            return new ObjResult<Ac_Bill_Asset_Change_Dto>(res);
        }

        /// <summary>
        /// Copies the asset's current attributes into the Old fields. Accrued workload is initial
        /// plus post-opening workload (300 + 200 gives 500), and it fills both the old and the new
        /// value, so the new side starts equal to the old.
        /// </summary>
        private Ac_Bill_Asset_Change_Dto GetAsset(Ac_Bas_Asset_Index_Db obj)
        {
            return new Ac_Bill_Asset_Change_Dto
            {
                FullName = obj.FullName,
                DidOld = obj.Did,
                LocationOld = obj.Location,
                AllocationAidOld = obj.AllocationAid,
                DepreciationTypeOld = obj.DepreciationType,
                ResidualsRateOld = obj.ResidualsRate,
                ResidualsRateValueOld = obj.ResidualsRateValue,
                UsageMonthOld = obj.UsageMonth,
                ExpectWorkloadOld = obj.ExpectWorkload,
                AlreadyExpectWorkloadOld = obj.IniExpectWorkload + obj.OpenExpectWorkload,
                AlreadyExpectWorkload = obj.IniExpectWorkload + obj.OpenExpectWorkload,
                WorkUnitOld = obj.WorkUnit,
                MonthlyDepRateOld = obj.MonthlyDepRate,
                MonthlyDepTotalOld = obj.MonthlyDepTotal
            };
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Save(Ac_Bill_Asset_Change_Dto par)
        {
            // A bill that already exists cannot be re-saved; a nonzero Id returns false before any
            // database read.
            if (par.Id != 0)
            {
                return new ObjResult<bool>(false);
            }
            //============后台验证 start=============
            Ac_Bas_Asset_Index_Db assetInfo = DbManger.GetModelById<Ac_Bas_Asset_Index_Db>(par.AsId);

            //1、如果是“修改资产属性”，保存时，要判断：
            //（1）新预计使用月份≥累计已计提月份，否则提示：新预计使用月份<累计已计提月份，不能保存，请确认！
            //（2）新预计工作总量≥初始已计提工作量+开账后已提工作量，否则提示：新预计工作总量<初始已计提工作量+开账后已提工作量，不能保存，请确认！
            //（3）新已计提工作量≤新预计工作总量，否则提示：新已计提工作量>新预计工作总量，不能保存，请确认！
            //（4）新预计净残值≥0，且≤资产净值(=资产原值-累计已折旧-累计减值准备)，否则不能保存
            if (par.ChangeType == (byte)AssetChangeType.ModifyProperty)
            {
                // Example for the months check: IniComputeMonth 20 plus OpenComputeMonth 16 means
                // 36 months already accrued. A new UsageMonth of 30 is rejected, while 36 or more
                // passes.
                if (par.DepreciationType == DepreciationType.Average || par.DepreciationType == DepreciationType.onceSince)
                {
                    if (par.UsageMonth < (assetInfo.IniComputeMonth + assetInfo.OpenComputeMonth))
                    {
                        return ObjResult<bool>.Error("新预计使用月份<累计已计提月份，不能保存，请确认！");
                    }
                }
                if (par.DepreciationType == DepreciationType.Production)
                {
                    if (par.ExpectWorkload < (assetInfo.IniExpectWorkload + assetInfo.OpenExpectWorkload))
                    {
                        return ObjResult<bool>.Error("新预计工作总量<初始已计提工作量+开账后已提工作量，不能保存，请确认！");
                    }
                }
                if (par.DepreciationType == DepreciationType.Production)
                {
                    // Both sides of this check are the new values posted by the client, not stored
                    // ones.
                    if (par.AlreadyExpectWorkload > par.ExpectWorkload)
                    {
                        return ObjResult<bool>.Error("新已计提工作量>新预计工作总量，不能保存，请确认！");
                    }
                }
                if (par.ResidualsRateValue < 0)
                {
                    return ObjResult<bool>.Error("新预计净残值必须>=0，请确认！");
                }
                // Net value is original cost minus initial and post-opening depreciation and
                // impairment. For example, 10000 - 2000 - 3000 - 500 - 0 = 4500, so a residual of
                // 5000 is rejected and 4500 passes.
                if (par.ResidualsRateValue > (assetInfo.OriginalTotal - assetInfo.IniDepreciationTotal - assetInfo.OpenDepreciationTotal - assetInfo.OpenImpairmentProvision-assetInfo.IniImpairmentProvision))
                {
                    return ObjResult<bool>.Error("新预计净残值必须<=资产净值，请确认！");
                }
            }

            // The old side is always taken from the stored asset, whatever the client sent. Only
            // the fields that belong to the bill's change type are refreshed.
            if (par.ChangeType == (byte)AssetChangeType.MaintainData)
            {
                //维护资料时， 变动前的属性与当前资产资料反向赋值
                par.DidOld = assetInfo.Did;
                par.LocationOld = assetInfo.Location;
                par.AllocationAidOld = assetInfo.AllocationAid;
            }
            else
            {
                //修改资产属性时， 变动前的属性与当前资产资料反向赋值
                par.DepreciationTypeOld = assetInfo.DepreciationType;
                par.ResidualsRateOld = assetInfo.ResidualsRate;
                par.ResidualsRateValueOld = assetInfo.ResidualsRateValue;
                par.UsageMonthOld = assetInfo.UsageMonth;
                par.ExpectWorkloadOld = assetInfo.ExpectWorkload;
                par.AlreadyExpectWorkloadOld = assetInfo.IniExpectWorkload + assetInfo.OpenExpectWorkload;
                par.WorkUnitOld = assetInfo.WorkUnit;
                par.MonthlyDepRateOld = assetInfo.MonthlyDepRate;
                par.MonthlyDepTotalOld = assetInfo.MonthlyDepTotal;
            }

            // A null location is stored as an empty string.
            par.Location = par.Location ?? string.Empty;

            //============后台验证 end=============
            return IocManager.Resolve<IAssetChangeEditService>().Save(par);
        }

        [WebMethod]
        public ObjResult<object> GetAssetInfo(long id)
        {
            Ac_Bas_Asset_Index_Db assetInfo = DbManger.GetModelById<Ac_Bas_Asset_Index_Db>(id);

            Ac_Bill_Asset_Change_Dto dto = GetAsset(assetInfo);
            // The proposed depreciation type defaults to the current one, except that byXXIX and
            // intactCapital are proposed as NoDepreciation.
            dto.DepreciationType = (dto.DepreciationTypeOld == DepreciationType.byXXIX ||
              dto.DepreciationTypeOld == DepreciationType.intactCapital) ?
               DepreciationType.NoDepreciation : dto.DepreciationTypeOld;
            dto.MonthlyDepRate = dto.MonthlyDepRateOld;
            dto.MonthlyDepTotal = dto.MonthlyDepTotalOld;

            // Resolves display names for the old department id and the old allocation id into
            // DFullNameOld and AllocationOldAFullName.
            dto.SetFullName<Ac_Bill_Asset_Change_Dto, int, string>(p => p.DidOld, p => p.DFullNameOld, BasType.Dtype);
            dto.SetFullName<Ac_Bill_Asset_Change_Dto, int, string>(p => p.AllocationAidOld, p => p.AllocationOldAFullName, BasType.Atype);

            // Returns both the raw asset record and the prepared DTO, so the client has the stored
            // totals that Save's checks use as well as the form values.
            return new ObjResult<object>(new { AssetInfo = assetInfo, CurrentInfo = dto });
        }
    }
}

/*
 * Builds the asset change report. One query joins each change record to its asset card and,
 * through an optional voucher link, to a voucher. It filters by change date range, asset code or
 * name, department permission and change type, and copies each changed field's old and new values
 * into a DTO. After the rows are read into memory, display names for the handler, the old and new
 * departments and the old and new allocations are filled in on the list.
 */
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using Ac.Model.S3.Enum;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.Business.Core.Extension;
using Ac.Business.TypeS.Extension;
using Tallenex.Model.Asset;
using Ac.Model.Enum.Bill;

namespace Ac.Business.TypeS.Asset.Report
{
    public class AssetChangeListService : IAssetChangeListService
    {
        public List<Ac_Bill_Asset_Change_Dto> GetList(AssetChangeListQueryParams par)
        {
            var queryable = DbManger.BizDb;
            // The inner join drops change records whose asset card is missing. The two left joins
            // keep changes that have no voucher, leaving VoucherId and VoucherNo empty. The
            // BillType test sits in the join rather than in a Where, so relation rows for other
            // bill types cannot match the same Id, and an unmatched change still returns one row.
            var list = queryable.Queryable<Ac_Bill_Asset_Change_Db, Ac_Bas_Asset_Index_Db, Ac_Bill_Voucher_Relation_Db, Ac_Bill_Voucher_Index_Db>((m, b, voucherRelation, voucherIndex) => new JoinQueryInfos(
                JoinType.Inner, m.AsId == b.Id,
                JoinType.Left, m.Id == voucherRelation.BillNumberId && voucherRelation.BillType == (int)BillType.AssetChange,
                JoinType.Left, voucherRelation.VoucherId == voucherIndex.Id))
                .Where(m => m.ChangeDate >= par.ChangeDateStart && m.ChangeDate <= par.ChangeDateEnd)
                .WhereIF(!par.UserCode.IsNullOrEmpty(), (m, b) => b.UserCode.Contains(par.UserCode))
                .WhereIF(!par.FullName.IsNullOrEmpty(), (m, b) => b.FullName.Contains(par.FullName))
                .Where(SqlFunExtension.PermissionFiltering(par.IdDepartment, "m.Did", BaseInfoType.Department), null)
                .WhereIF(par.ChangeType > 0, m => m.ChangeType == par.ChangeType)
                .Select<Ac_Bill_Asset_Change_Dto>((m, b, voucherRelation, voucherIndex) => new Ac_Bill_Asset_Change_Dto
                {
                    Id = m.Id,
                    AsId = b.Id,
                    UserCode = b.UserCode,
                    FullName = b.FullName,
                    Standards = b.Standards,
                    ChangeDate = m.ChangeDate,
                    ChangeType = m.ChangeType,
                    ChangeEid = m.ChangeEid,
                    DepreciationTypeOld = m.DepreciationTypeOld,
                    DepreciationType = m.DepreciationType,
                    DidOld = m.DidOld,
                    Did = m.Did,
                    LocationOld = m.LocationOld,
                    Location = m.Location,
                    AllocationAidOld = m.AllocationAidOld,
                    AllocationAid = m.AllocationAid,
                    ResidualsRateOld = m.ResidualsRateOld,
                    ResidualsRate = m.ResidualsRate,
                    ResidualsRateValueOld = m.ResidualsRateValueOld,
                    ResidualsRateValue = m.ResidualsRateValue,
                    UsageMonthOld = m.UsageMonthOld, UsageMonth = m.UsageMonth, ExpectWorkloadOld = m.ExpectWorkloadOld, ExpectWorkload = m.ExpectWorkload,
                    AlreadyExpectWorkloadOld = m.AlreadyExpectWorkloadOld,
                    AlreadyExpectWorkload = m.AlreadyExpectWorkload, WorkUnitOld = m.WorkUnitOld, WorkUnit = m.WorkUnit, MonthlyDepRateOld = m.MonthlyDepRateOld, MonthlyDepRate = m.MonthlyDepRate, MonthlyDepTotalOld = m.MonthlyDepTotalOld, MonthlyDepTotal = m.MonthlyDepTotal,
                    Comment = m.Comment,
                    CreateDate = m.CreateDate,
                    VoucherId = voucherIndex.Id,
                    VoucherNo = voucherIndex.VoucherNo
                }).ToList();
            
            // Names are set on the list after ToList, not in the query. Each call is given the ID
            // property to read, the name property to write and the kind of base record the ID
            // belongs to.
            list.SetFullName(p => p.ChangeEid, p => p.ChangeFullName, BasType.Etype);
            // The old and new department and allocation IDs each get their own name, so the report
            // can show both sides of a change.
            list.SetFullName(p => p.DidOld, p => p.DFullNameOld, BasType.Dtype);
            list.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);
            list.SetFullName(p => p.AllocationAidOld, p => p.AllocationOldAFullName, BasType.AssetAllocation);
            list.SetFullName(p => p.AllocationAid, p => p.AllocationAFullName, BasType.AssetAllocation);
            // The list is returned in the order the query produced. The query has no sort of its
            // own.
            return list;
        }
    }
}

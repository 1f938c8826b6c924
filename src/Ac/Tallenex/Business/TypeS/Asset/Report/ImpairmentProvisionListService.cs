/*
 * Lists fixed-asset impairment provision bills whose impairment date falls in a requested range,
 * each paired with its asset's details and its linked voucher. GetList runs one SqlSugar join
 * query over BizDb, projects the rows into DTOs, then fills two name fields on the whole list
 * before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Tallenex.Model;
using Models;
using Tallenex.Model.Asset;
using SqlSugar;
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using Ac.Business.Core.Extension;

namespace Tallenex.Business.TypeS.Asset.Report
{
    /// <summary>
    /// Holds no state; each call builds and runs a fresh query from the passed parameters.
    /// </summary>
    public class ImpairmentProvisionListService : IImpairmentProvisionListService
    {
        /// <summary>
        /// 获取数据
        /// </summary>
        public List<Ac_Bill_Asset_Impairment_Provision_Dto> GetList(ImpairmentProvisionListQueryParams par)
        {
            // All joins are inner, so a bill is dropped if it has no asset row or no voucher
            // relation of type ImpairmentProvisionBill. A bill linked to two vouchers appears
            // twice. The date range includes both ends. UserCode and FullName filters apply only
            // when non-empty and match by substring.
            var res = DbManger.BizDb.Queryable<Ac_Bill_Asset_Impairment_Provision_Db, Ac_Bas_Asset_Index_Db,
                Ac_Bill_Voucher_Relation_Db, Ac_Bill_Voucher_Index_Db>(
                    (bill, asset, voucherRelation, voucherIndex) => new JoinQueryInfos(
                        JoinType.Inner, bill.AsId == asset.Id,
                        JoinType.Inner, bill.Id == voucherRelation.BillNumberId &&
                                        voucherRelation.BillType == (int)Ac.Model.Enum.Bill.BillType.ImpairmentProvisionBill,
                        JoinType.Inner, voucherRelation.VoucherId == voucherIndex.Id
                    ))
                .Where(bill => bill.ImpairmentDate >= par.ImpairmentDateStart &&
                               bill.ImpairmentDate <= par.ImpairmentDateEnd)
                .WhereIF(!par.UserCode.IsNullOrEmpty(), (bill, asset) => asset.UserCode.Contains(par.UserCode))
                .WhereIF(!par.FullName.IsNullOrEmpty(), (bill, asset) => asset.FullName.Contains(par.FullName))
                .Select((bill, asset, voucherRelation, voucherIndex) =>
                    new Ac_Bill_Asset_Impairment_Provision_Dto
                    {
                        Id = bill.Id,
                        AsId = bill.AsId,
                        OriginalTotal = bill.OriginalTotal,
                        CountDepreciation = bill.CountDepreciation,
                        ImpairedAmount = bill.ImpairedAmount,
                        NetValue = bill.NetValue,
                        ImpairmentDate = bill.ImpairmentDate,
                        ImpairmentTotal = bill.ImpairmentTotal,
                        Comment = bill.Comment,
                        CreateDate = bill.CreateDate,
                        ImpairmentEid = bill.ImpairmentEid,
                        UserCode = asset.UserCode,
                        FullName = asset.FullName,
                        Standards = asset.Standards,
                        Did = asset.Did,
                        UserName = asset.UserName,
                        VoucherId = voucherIndex.Id,
                        VoucherNo = voucherIndex.VoucherNo
                    })
                .ToList();

            // Name fields are filled after ToList on the in-memory results, so they are not part
            // of the SQL projection.
            res.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);
            // Uses the same call as the line above, with ImpairmentEid as the key,
            // ImpairmentEFullName as the target and BasType.Etype.
            res.SetFullName(p => p.ImpairmentEid, p => p.ImpairmentEFullName, BasType.Etype);

            // If no rows match, ToList yields an empty list rather than null.
            return res;
        }
    }
}

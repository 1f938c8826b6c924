/*
 * Loads voucher lines together with the attributes of each line's account and the names of the
 * linked business type, department, employee, brand and product. GetItems reads lines of saved
 * vouchers by header ids, and GetItemsByTemplateId reads lines of one common voucher template.
 * Both methods pass the rows to the core VoucherService to adjust full names, using the given or
 * cached setting for showing account user codes.
 */
using Ac.Business.Core;
using Ac.Business.Core.Bill.Voucher;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Enum.Voucher;
using Ac.Model.QueryParams.Accounting;
using Models;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using Ac.Model.System;

namespace Ac.Business.TypeS.Accounting
{
    public class VoucherService : IVoucherService
    {
        public List<AccountingVoucherItemParsms> GetItems(long[] id, bool showAccountUserCode)
        {
            // One id produces "= id" and several produce an IN list. Example: {5} gives "= 5", and
            // {5,7} gives "in (5,7)". The inner join drops lines whose account row is missing,
            // while the left joins leave the other names null.
            var sql = $@"
                SELECT m.* ,a.UserCode, a.FullName afullname, a.Direction, a.ValidCurrency , a.ValidCid, a.ValidQty, a.UnitId,
                a.CheckBtype, a.CheckDepartment , a.CheckEmployee, a.CheckBrand, a.CheckPtype
                ,b.fullname as bfullname,d.fullname as dfullname,e.fullname as efullname ,
                br.fullname as brfullname, p.fullname as pfullname
                FROM dbo.Ac_Bill_Voucher_Item m
                INNER JOIN dbo.Ac_Bas_Account a ON m.Aid = a.Id
                LEFT JOIN dbo.Bas_BType b ON m.Bid = b.BID
                LEFT JOIN dbo.Bas_Department d ON m.Did = d.DID
                LEFT JOIN dbo.Bas_Employee e ON m.Eid = e.EID
                LEFT JOIN dbo.Bas_Brand br ON m.Brid = br.BrandID
                LEFT JOIN dbo.Bas_PType p ON m.Pid = p.PID
                WHERE m.Mid {(id.Length == 1 ? $"= {id[0]}" : $" in ({string.Join(",", id)})")} ";
            var data = DbManger.Ado.SqlQuery<AccountingVoucherItemParsms>(sql);
            // The caller decides whether account user codes appear in the names.
            new Ac.Business.Core.Bill.Voucher.VoucherService().VoucherItemFullNameProcess(data, showAccountUserCode);
            return data;

        }

        public List<AccountingVoucherItemParsms> GetItemsByTemplateId(long id)
        {
            // Same columns and joins as GetItems, but reading template lines and filtering on a
            // single bound @Mid parameter.
            var sql = @"
                SELECT m.* ,a.UserCode, a.FullName afullname, a.Direction, a.ValidCurrency , a.ValidCid, a.ValidQty, a.UnitId,
                a.CheckBtype, a.CheckDepartment , a.CheckEmployee, a.CheckBrand, a.CheckPtype
                ,b.fullname as bfullname,d.fullname as dfullname,e.fullname as efullname ,
                br.fullname as brfullname, p.fullname as pfullname
                FROM dbo.Ac_Bas_Common_Voucher_Item m
                INNER JOIN dbo.Ac_Bas_Account a ON m.Aid = a.Id
                LEFT JOIN dbo.Bas_BType b ON m.Bid = b.BID
                LEFT JOIN dbo.Bas_Department d ON m.Did = d.DID
                LEFT JOIN dbo.Bas_Employee e ON m.Eid = e.EID
                LEFT JOIN dbo.Bas_Brand br ON m.Brid = br.BrandID
                LEFT JOIN dbo.Bas_PType p ON m.Pid = p.PID
                WHERE m.Mid = @Mid";
            var data = DbManger.Ado.SqlQuery<AccountingVoucherItemParsms>(sql, new { Mid = id });
            // The user-code display flag here comes from the cached financial setting instead of
            // from the caller.
            new Ac.Business.Core.Bill.Voucher.VoucherService().VoucherItemFullNameProcess(data, CacheFinancialParameterSetting.Data.VoucherShowAccountUserCode);
            return data;
        }
    }
}

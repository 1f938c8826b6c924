/*
 * Loads the lines of one common voucher template, joined to names from the account, BType,
 * department, employee, brand and PType tables. It then overwrites each line's subject name with
 * the full name that VoucherService.GetAccountFullNames returns.
 */
using System.Collections.Generic;
using System.Linq;
using Ac.Core;
using Ac.IBusiness.BasicSet.Voucher;
using Ac.Model.QueryParams.BaseInfo;
using Ac.Business.Core.Bill.Voucher;

namespace Ac.Business.TypeS.BasicSet.Voucher
{
    public class CommoVoucherItemService : ICommoVoucherItemService
    {
        public List<BasCommonVoucherItemParsms> GetItems(long id)
        {
            // Mid is the template id, passed as a parameter. The left joins keep lines whose
            // referenced rows are missing and leave those name columns null.
            var items = DbManger.Ado.SqlQuery<BasCommonVoucherItemParsms>($@"
                SELECT m.* ,a.UserCode, a.FullName afullname, a.Direction, a.ValidCurrency , a.ValidCid, a.ValidQty, a.UnitId,
                a.CheckBtype, a.CheckDepartment , a.CheckEmployee, a.CheckBrand, a.CheckPtype
                ,b.fullname as bfullname,d.fullname as dfullname,e.fullname as efullname ,
                br.fullname as brfullname, p.fullname as pfullname
                FROM dbo.Ac_Bas_Common_Voucher_Item m
                LEFT JOIN dbo.Ac_Bas_Account a ON m.Aid = a.Id
                LEFT JOIN dbo.Bas_BType b ON m.Bid = b.BID
                LEFT JOIN dbo.Bas_Department d ON m.Did = d.DID
                LEFT JOIN dbo.Bas_Employee e ON m.Eid = e.EID
                LEFT JOIN dbo.Bas_Brand br ON m.Brid = br.BrandID
                LEFT JOIN dbo.Bas_PType p ON m.Pid = p.PID
                WHERE m.Mid = @Mid", new { Mid = id });

            // With no lines there is nothing to enrich, so the empty list is returned without the
            // second lookup.
            if (!items.Any())
            {
                return items;
            }

            var aids = items.Select(p => p.Aid).ToArray();
            //科目全名起额赋值
            Dictionary<int, Model.BaseInfo.BasInfo> dic = new VoucherService().GetAccountFullNames(aids);

            if (dic.Count == 0)
            {
                return items;
            }

            items.ForEach(x =>
            {
                // Lines whose Aid has no entry in the dictionary keep the FullName read by the
                // join.
                x.afullname = dic.ContainsKey(x.Aid) ? dic[x.Aid].FullName : x.afullname;
            });

            return items;
        }
    }
}

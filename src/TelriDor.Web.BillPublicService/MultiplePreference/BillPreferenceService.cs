/*
 * Reads the preference amounts recorded for one bill in Bill_OrderBill_PreferMoney. Each row is
 * enriched with the date, total, preference figures, code and bill name of the order or price-ask
 * bill it points to. The method opens its own database context from the IoC container and disposes
 * it before returning.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.MultiplePreference
{
    public class BillPreferenceService : ITransientDependency
    {
        public List<PreferenceDetailEntity> GetBillPreferenceMoney(long BillNumberID, int BillType)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@billnumberid", BillNumberID);
                p.Add("@billtype", BillType);
                // The two header tables are combined with union, and MinTotal fills the
                // ntotalmoney column for rows from Bill_AskResponsePriceIndex; union also drops
                // duplicate header rows before the join.
                var list = db.Query<PreferenceDetailEntity>(@"select a.*,b.billdate,b.ntotalmoney,b.npreferencemoney as billnpreferencemoney,b.billcode,c.billname,b.usednpreferencemoney,b.usedpreferencemoney
                from Bill_OrderBill_PreferMoney a
                inner join (SELECT BillNumberID,BillType,BillDate,nTotalMoney,npreferencemoney,preferencemoney,billcode,usednpreferencemoney,usedpreferencemoney from bill_orderindex
                union SELECT BillNumberID,BillType,BillDate,MinTotal,npreferencemoney,preferencemoney,billcode,usednpreferencemoney,usedpreferencemoney from Bill_AskResponsePriceIndex
                ) b on a.orderbillnumberid = b.billnumberid and a.orderbilltype = b.billtype
                inner join sys_billname c on a.orderbilltype = c.billtype
                where a.billnumberid = @billnumberid and a.billtype = @billtype
                order by a.showorder ", p).ToList();
                return list;
            }
        }
    }
}

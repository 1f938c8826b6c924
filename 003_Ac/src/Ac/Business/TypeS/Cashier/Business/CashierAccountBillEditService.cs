using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Bill;
using Ac.Model.QueryParams.Cashier;
using System;
using System.Data;
using System.Linq;
using System.Web;
using Ac.Core.Cache;
using SqlSugar;
using Ac.Model;

namespace Ac.Business.TypeS.Cashier.Business
{
    public class CashierAccountBillEditService : ICashierAccountBillEditService
    {
        /// <summary>
        /// Deletes only the given ids whose business date falls on or after the start of the
        /// current cashier period; older entries are left in place.
        /// </summary>
        public ObjResult<bool> Delete(long[] id)
        {
            var cashierCurrentPeriod = CacheCashierCurrentPeriod.GetData(2);


            // Falls back to the general cashier period when no current period is cached.
            var startDate = cashierCurrentPeriod?.FbeginData ?? CacheCashierPeriod.GetData(2)?.FbeginData;
            if (startDate == null)
            {
                return ObjResult<bool>.Error("出纳期间未设置");
            }

            int result = DbManger.Deleteable<Ac_Bill_Cashier_Account_Db>(p => id.Contains(p.Id) && p.BusinessDate>= startDate.Value);

            // Fewer rows than ids means some were dated before the period start or did not exist;
            // any deletion still counts as success, with a message.
            if (id.Length == result)
            {
                return new ObjResult<bool>(true);
            }
            else
            {
                if (result > 0)
                {
                    return new ObjResult<bool>(true) { message = $"部分删除成功，部分银行对账单业务日期<当前出纳期间的{startDate.Value}，不允许删除！" };
                }
                else
                {
                    return new ObjResult<bool>(false);
                }
            }
        }
    }
}

/*
 * Checks whether the trial limit still allows new bills of the given type. It passes at once when
 * CacheDogNumber.Data has a value. Otherwise it compares the bill table's row count with the
 * BillTrialCount setting in Sys_Userconfig.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Core.Extension;
using Ac.IBusiness.BasicSet;
using Ac.IBusiness.Bill;
using Ac.Model.Enum.Bill;
namespace Ac.Business.Bill
{
    public class BillCountService : IBillCountService
    {
        /// <summary>
        /// 校验注册码
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public ObjResult<bool> Check(BillType billType)
        {
            // A non-empty CacheDogNumber.Data skips the database query and the limit entirely.
            if (CacheDogNumber.Data.IsNullOrEmpty() == false)
            {
                return new ObjResult<bool>(true);
            }

            string disincTable = String.Empty;
            if (billType == BillType.Voucher) // 日常账
            {
                disincTable = "Ac_Bill_Voucher_Index";
            }
            else if (billType == BillType.出纳日记账)
            {
                disincTable = "Ac_Bill_Cashier_Journal";
            }

            // The query returns 1 while the row count is at most the limit. With a limit of 50, 50
            // rows give 1 and 51 give 0. If BillTrialCount is missing, the variable stays NULL,
            // the comparison is not true and the result is 0.
            string sql = $@"declare @sysBillMaxCount int ,@billCount int;
            select @sysBillMaxCount = CONVERT(int,value) from Sys_Userconfig where ConfigName = 'BillTrialCount'
            select @billCount = COUNT (1) from {disincTable}
            select case when @sysBillMaxCount >= @billCount then 1 else 0 end ";
            var state = DbManger.Ado.GetInt(sql);
            if (state == 1)
            {
                return new ObjResult<bool>(true);
            }
            else
            {
                return ObjResult<bool>.Error("超过试用版凭证张数限制，请购买正式版后再继续使用。");
            }
        }
    }
}

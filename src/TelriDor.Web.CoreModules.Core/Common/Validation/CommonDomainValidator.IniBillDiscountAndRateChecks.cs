/*
 * Validation checks run while a bill is saved: opening-balance bills, each employee's minimum
 * discount, the rounding-off amount limit and currency-rate totals. Each check passes a failure
 * condition and a message to BillHandleResultException.ThrowError. Database reads go through
 * DbContext on its current transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Manager;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 通用领域模型的服务校验类
    /// </summary>
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 校验是否有期初
        /// </summary>
        public void CheckIsiniBill(bool isini, int sid, long billnumberid, BillType billtype)
        {
            // Only opening-balance bills are checked. Other bills return without any query.
            if (isini == true)
            {
                // The message names either the branch or the whole system, depending on the
                // version.
                var prefix = VersionInfo.IsS9Version() ? "分支机构" : "系统";
                BillHandleResultException.ThrowError(GetIniSflag(sid), prefix + "已开账，不能保存期初单据！");
                // A bill number id of -1 skips the lookup, so only bills with a real id are
                // checked for the year-end flag.
                if (billnumberid != -1)
                {
                    // The index table is picked by bill type. The id is passed as a parameter.
                    var sql = $@"SELECT ifyearbill FROM {BillIndexHelper.GetIndexTableName(billtype)} WHERE BillNumberId=@BillNumberId";
                    var obj = DbContext.QueryFirstOrDefault(sql, new { BillNumberId = billnumberid }, DbContext.Transaction);
                    // A missing row counts as not a year-end bill.
                    BillHandleResultException.ThrowError(obj != null && obj.ifyearbill == true, "年结的期初单据不能修改！");
                }
            }
        }
        /// <summary>
        /// 校验折扣最小值
        /// </summary>
        public void CheckDiscount(BillType billtype, decimal discount)
        {
            var sql = "select buyerMinValue,saleMinValue from bas_employee_assist where eid=@eid";
            var result = DbContext.QueryFirstOrDefault(sql, new { eid = SessionManager.EID }, DbContext.Transaction);
            // If the session employee has no assist row, both minimums stay 0, so any discount of
            // 0 or more passes.
            decimal salemin = 0, buyermin = 0;
            if (result != null)
            {
                salemin = result.saleMinValue;
                buyermin = result.buyerMinValue;
            }
            // Sale-side types are compared with saleMinValue. The check is strict: with a minimum
            // of 0.8, a discount of 0.75 fails and 0.8 passes.
            if (billtype == BillType.S_Order || billtype == BillType.S_Order400
              || billtype == BillType.BatchOrderSale || billtype == BillType.S_Order300
              || billtype == BillType.S_Deliver || billtype == BillType.S_OutBill || billtype == BillType.S_OutBill400
              || billtype == BillType.S_ChangePrice || billtype == BillType.S_RepPriceNotice)
                BillHandleResultException.ThrowError(salemin > discount, $"您所输入的折扣值低于您权限的最低折扣值【{salemin.ToString("0.##")}】，不能保存，请确认后重试！");
            // Purchase-side types use buyerMinValue. Bill types in neither list skip the discount
            // check.
            if (billtype == BillType.B_Order || billtype == BillType.B_Order300
              || billtype == BillType.BatchOrderBuy || billtype == BillType.B_InBill)
                BillHandleResultException.ThrowError(buyermin > discount, $"您所输入的折扣值低于您权限的最低折扣值【{buyermin.ToString("0.##")}】，不能保存，请确认后重试！");
        }

        /// <summary>
        /// 校验抹零金额
        /// </summary>
        public void CheckPreferenceMoney(decimal preferencemoney, decimal npreferencemoney, int checkeid)
        {
            // The check runs only when npreferencemoney is non-zero.
            if (npreferencemoney != 0)
            {
                var sql = "SELECT TOP 1 B.MaxPre,A.FullName FROM Bas_Employee A INNER JOIN Bas_Employee_Assist B ON A.EID=B.EID WHERE A.EID = @checkeid";
                var result = DbContext.QueryFirstOrDefault(sql, new { checkeid = checkeid }, DbContext.Transaction);
                // A missing employee is rejected before its fields are read.
                BillHandleResultException.ThrowError(result == null, "制单人无效！");
                var MaxPre = (decimal)result.MaxPre;
                var Fullname = (string)result.FullName;
                // Non-zero amounts under 0.01 in size fail. For example, 0.005 and -0.005 fail,
                // while 0 passes.
                BillHandleResultException.ThrowError(Math.Abs(preferencemoney) < (decimal)0.01 && preferencemoney != 0, "抹零金额的绝对值不能小于 0.01 ，请确认后重试！");
                // A MaxPre of -1 means there is no per-bill cap.
                if (MaxPre != (decimal)-1)
                {
                    BillHandleResultException.ThrowError(preferencemoney > MaxPre, $"抹零金额不能大于制单人（{Fullname}）的每单抹零金额{MaxPre.ToString("0.##")}，请确认后重试！");
                }
            }
        }
        /// <summary>
        /// Only a rate of exactly 1 is checked. Then original and local totals must match exactly;
        /// other rates pass unchecked.
        /// </summary>
        public void CheckRate(decimal rate, decimal totalmoney, decimal ntotalmoney, decimal totalinmoney, decimal ntotalinmoney)
        {
            if (rate == 1)
            {
                BillHandleResultException.ThrowError(totalmoney != ntotalmoney, "单据币种为人民币，但原币合计与本币合计不等，不能保存！");
                BillHandleResultException.ThrowError(totalinmoney != ntotalinmoney, "单据币种为人民币，但实收原币合计与本币合计不等，不能保存！");
            }
        }
    }
}

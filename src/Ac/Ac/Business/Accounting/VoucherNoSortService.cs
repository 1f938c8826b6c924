/*
 * Renumbers the vouchers of one type in the cached current period. Numbers come from ROW_NUMBER,
 * restarting per BillDate, FMonth or FYear according to the VoucherNoRule setting (1, 2 or 3).
 * Rows are ordered by date and creation time, or by their existing number. Yearly numbering is
 * offset by earlier months' highest number, and only VoucherNo is written back by Id.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Cache;
using System;
using System.Linq;

namespace Ac.Business.Accounting
{
    public class VoucherNoSortService : IVoucherNoSortService
    {
        public ObjResult<bool> Sort(VoucherNoSortDto par)
        {
            var period = CachePeriod.GetData(LoginUserInfo.Sid);
            if (period == null)
            {
                return ObjResult<bool>.Error("总账未开账，不能执行该操作！");
            }
            var voucherNoStyle = CacheFinancialParameterSetting.Data.VoucherNoRule;
            var orderByString = "BillDate,CreateDate";
            // SortRule 1 keeps the current order of numbers and just closes gaps.
            if (par.SortRule ==1)
            {
                orderByString = "VoucherNo";
            }
            // VoucherNoRule indexes this array from 1, so a value outside 1–3 throws; since the
            // query covers one month, FMonth and FYear each form a single partition.
            var numPartition = new string[] { "BillDate", "FMonth", "FYear" }[voucherNoStyle-1];
            var whereString = $"Sid = {LoginUserInfo.Sid} AND Type = {(int)par.Type} AND FYear = {period.FYear} AND FMonth = {period.FMonth}";
            // The row number is aliased as VoucherNo so each row carries its Id and new number.
            var indexList = DbManger.SqlQueryable<Models.Ac_Bill_Voucher_Index_Db>($"SELECT Id, ROW_NUMBER() OVER(PARTITION BY {numPartition} ORDER BY {orderByString}) AS VoucherNo FROM Ac_Bill_Voucher_Index WHERE {whereString} ").ToList();
            if (indexList.Count == 0)
            {
                return new ObjResult<bool>(true);
            }
            // Yearly numbering continues from the highest number of the earlier months. For example, if
            // that maximum is 40, this month's first voucher becomes 41.
            if (voucherNoStyle == 3 && period.FMonth > 1)
            {
                var previousPeriodMaxVoucherNo = DbManger.Queryable<Models.Ac_Bill_Voucher_Index_Db>().Where(p => p.Sid == LoginUserInfo.Sid && (int)p.Type == (int)par.Type && p.FYear == period.FYear && p.FMonth < period.FMonth).Max(p => p.VoucherNo);
                if (previousPeriodMaxVoucherNo > 0)
                {
                    indexList.ForEach(x =>
                    {
                        x.VoucherNo = x.VoucherNo + previousPeriodMaxVoucherNo;
                    });
                }
            }

            // Only the VoucherNo column is updated, matched by each row's Id.
            DbManger.UpdateableAppointColumns(indexList, m => new { VoucherNo = m.VoucherNo });

            return new ObjResult<bool>(true);
        }
    }
}

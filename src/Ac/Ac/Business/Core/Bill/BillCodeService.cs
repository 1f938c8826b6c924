/*
 * Works out the next voucher number for an account set and voucher type on a given bill date,
 * returning 0 when no usable accounting period covers that date. The period comes from CachePeriod
 * when it holds one, otherwise from a SQL query. The VoucherNoRule financial setting then picks
 * the numbering scope: the same day, the same period or the same year. The VoucherNoAtuoSupplement
 * setting picks between filling the first gap in the sequence and taking the highest number plus
 * one.
 */
using Ac.Core.Cache;
using Ac.Model.Bill;
using Ac.Model.Cache;
using Models;
using SqlSugar;
using System;
using System.Linq;

namespace Ac.Business.Core.Bill
{
    public static partial class BillCodeService
    {
        /// <summary>
        /// 获取凭证（期初凭证）编号
        /// </summary>
        /// <returns></returns>
        public static int GetNewVocherNo(VocherNoCodeDto par)
        {
            Ac_Bas_Period_Cache periodInfo = CachePeriod.GetData(par.Sid);
            if (periodInfo == null)
            {
                // With no cached period, this loads the period whose bounds contain BillDate. It
                // also returns the earliest start and latest end over all periods of the bill's
                // calendar year as YbeginData and YEndData, which numbering rule 3 needs.
                periodInfo = DbManger.SqlQueryable<Ac_Bas_Period_Cache>($@"SELECT FbeginData, FEndData ,
                    YbeginData = ( SELECT MIN(FbeginData) FROM dbo.Ac_Bas_Period WHERE Sid = {par.Sid} AND FYear = {par.BillDate.Year} ),
                    YEndData = ( SELECT MAX(FEndData) FROM dbo.Ac_Bas_Period WHERE Sid = {par.Sid} AND FYear = {par.BillDate.Year} )
                    FROM dbo.Ac_Bas_Period WHERE Sid = {par.Sid} AND '{par.BillDate.Format("yyyy-MM-dd")}' BETWEEN FbeginData AND FEndData")
                    .First();

                if (periodInfo == null)
                {
                    return 0;
                }
            }
            // A bill dated before the period start gets 0, so no number is produced for earlier
            // periods.
            if (periodInfo.FbeginData > par.BillDate)
            {
                return 0;
            }

            // For a bill dated after the period end, the period data is replaced by what
            // GetVocherPeriodData returns. A null result gives 0.
            if (par.BillDate > periodInfo.FEndData)
            {
                periodInfo = GetVocherPeriodData(par);
                periodInfo = GetVocherPeriodData(par);
                if (periodInfo == null)
                {
                    return 0;
                }
            }

            string sqlStr = string.Empty;
            // The base filter keeps numbering separate per account set and voucher type. The
            // switch below only narrows the date range, and any other rule value adds no date
            // limit.
            string whereStr = $@" Sid = {par.Sid} AND Type = {(int)par.Type} ";

            int voucherNoRule = CacheFinancialParameterSetting.Data.VoucherNoRule;
            switch (voucherNoRule)
            {
                case 1:
                    whereStr += $" AND BillDate = '{par.BillDate.Format("yyyy-MM-dd")}' ";
                    break;
                case 2:
                    whereStr += $" AND BillDate BETWEEN '{periodInfo.FbeginData.Format("yyyy-MM-dd")}' AND '{periodInfo.FEndData.Format("yyyy-MM-dd")}' ";
                    break;
                case 3:
                    whereStr += $" AND BillDate BETWEEN '{periodInfo.YbeginData.Format("yyyy-MM-dd")}' AND '{periodInfo.YEndData.Format("yyyy-MM-dd")}' ";
                    break;
                default:
                    break;
            }

            if (CacheFinancialParameterSetting.Data.VoucherNoAtuoSupplement)
            {
                // If number 1 exists, this returns one more than the smallest number whose
                // successor is missing. Existing numbers 1, 2 and 4 give 3. If 1 is missing, it
                // returns 1 whatever else exists.
                sqlStr = @"
IF EXISTS ( SELECT TOP 1 1
             FROM   Ac_Bill_Voucher_Index a
             WHERE {0}
                    AND a.VoucherNo = 1 )
BEGIN
    SELECT  MIN(a.VoucherNo) + 1 AS VoucherNo
    FROM    Ac_Bill_Voucher_Index a
    WHERE   {0}
            AND NOT EXISTS ( SELECT VoucherNo
                             FROM   Ac_Bill_Voucher_Index b
                             WHERE  {0}
                                    AND a.VoucherNo = b.VoucherNo - 1 )
END
 ELSE
BEGIN
    SELECT  1 AS VoucherNo
END
";
            }
            else
            {
                // Existing numbers 1, 2 and 4 give 5; with no matching rows ISNULL yields 1.
                sqlStr = @"SELECT ISNULL( MAX(VoucherNo)+1,1) AS VoucherNo FROM  Ac_Bill_Voucher_Index WHERE  {0}";
            }

            // Every {0} in the chosen query is replaced by the same filter.
            return DbManger.Ado.GetInt(string.Format(sqlStr, whereStr));
        }
    }
}

using Ac.Model.Bill;
using Ac.Model.Cache;
using System;
using System.Linq;

namespace Ac.Business.Core.Bill
{
    public static partial class BillCodeService
    {
        /// <summary>
        /// 凭证日期所在的会计期间，年度起止为该日期所在年度的最早开始日期和最晚结束日期；没有该期间时为 null
        /// </summary>
        private static Ac_Bas_Period_Cache GetVocherPeriodData(VocherNoCodeDto par)
        {
            return DbManger.Ado.SqlQuery<Ac_Bas_Period_Cache>(@"SELECT FbeginData, FEndData ,
                    YbeginData = ( SELECT MIN(FbeginData) FROM dbo.Ac_Bas_Period WHERE Sid = @Sid AND FYear = @FYear ),
                    YEndData = ( SELECT MAX(FEndData) FROM dbo.Ac_Bas_Period WHERE Sid = @Sid AND FYear = @FYear )
                    FROM dbo.Ac_Bas_Period WHERE Sid = @Sid AND @BillDate BETWEEN FbeginData AND FEndData",
                new { par.Sid, FYear = par.BillDate.Year, BillDate = par.BillDate.Date }).FirstOrDefault();
        }
    }
}

/*
 * Reads the opening balances shown when finance is set up, scoped to the login set from
 * LoginUserInfo.Sid. Business-unit receivable and payable balances come from Main_BType_ARAPTotal,
 * either summed into one record or split into one row per unit and kind. Stock cost comes from
 * Ini_Main_GoodsStocks, and saved init items are read by header id with reference names joined in.
 * The methods share no state apart from the login set, so they can be called in any order.
 */
using Ac.IBusiness.BasicSet.Finance;
using Ac.Model.System.Manage.Finance;
using Models;
using System.Collections.Generic;

namespace Ac.Business.TypeS.BasicSet.Finance
{
    /// <summary>
    /// Has no fields. Each query reads LoginUserInfo.Sid when it is called, so results follow the
    /// set of whoever is logged in.
    /// </summary>
    public class FinanceInitService : IFinanceInitService
    {
        /// <summary>
        /// Sums the opening receivable and payable totals for the login set and the given Cid. If
        /// no rows match, each SUM is NULL.
        /// </summary>
        public FinanceTotalDto GetBtypeTotal(FinanceTotalParams par)
        {
            // Each Y alias comes from the n-prefixed column of the same pair, so nARTotal00
            // becomes ARTotalY. The processing fee pair maps to APjgTotal and APjgTotalY. With no
            // GROUP BY the aggregate always yields exactly one row for SqlQuerySingle to map.
            return DbManger.Ado.SqlQuerySingle<FinanceTotalDto>(@" SELECT 
                                                SUM(ARTotal00) AS ARTotal ,
                                                SUM(nARTotal00) AS ARTotalY ,
                                                SUM(PreARTotal00) AS PreARTotal ,
                                                SUM(nPreARTotal00) AS PreARTotalY ,
                                                SUM(PaymentTotal00 ) AS APTotal ,
                                                SUM(NPaymentTotal00 ) AS APTotalY ,
                                                SUM(PreAPTotal00) AS PreAPTotal ,
                                                SUM(nPreAPTotal00) AS PreAPTotalY,
                                                SUM(ProcessingFeeTotal00 ) AS APjgTotal ,
                                                SUM(NProcessingFeeTotal00 ) AS APjgTotalY
                                    FROM    Main_BType_ARAPTotal
                                    WHERE SID = @Sid AND cid = @Cid", new { Sid = LoginUserInfo.Sid, Cid = par.Cid });
        }

        /// <summary>
        /// The filter is the same as in GetBtypeTotal, so summing IniTotal per actype reproduces
        /// its totals. Dropped pairs add nothing to a SUM. For example, a unit with ARTotal00 =
        /// 100, nARTotal00 = 0 and both prepaid receivable columns at 0 gives one actype 1 row with
        /// IniTotal 100 and no actype 2 row.
        /// </summary>
        public List<FinanceInitBtypeTotalDb> GetBtypeTotalItem(FinanceTotalParams par)
        {
            // Returns one row per business unit and kind. actype 1 to 5 picks the column pair in
            // the order of the branches, and a pair where both values are zero is left out.
            return DbManger.Ado.SqlQuery<FinanceInitBtypeTotalDb>(@"
                SELECT  BID   ,
                         1 AS actype ,
                        ARTotal00  AS IniTotal ,
                        nARTotal00   AS IniTotalY 
                FROM    Main_BType_ARAPTotal
                WHERE SID = @Sid AND CID = @Cid AND (ARTotal00 <>0 OR nARTotal00 <> 0)

                UNION ALL
                SELECT  BID   ,
                        2 AS actype ,
                        PreARTotal00  AS IniTotal ,
                        nPreARTotal00   AS IniTotalY 
                FROM    Main_BType_ARAPTotal
                WHERE SID = @Sid AND CID = @Cid AND (PreARTotal00 <>0 OR nPreARTotal00 <> 0)

                UNION ALL
                SELECT  BID   ,
                        3 AS actype ,
                        PaymentTotal00   AS IniTotal ,
                        NPaymentTotal00    AS IniTotalY 
                FROM    Main_BType_ARAPTotal
                WHERE SID = @Sid AND CID = @Cid AND (PaymentTotal00  <>0 OR NPaymentTotal00  <> 0)

                UNION ALL
                SELECT  BID   ,
                        4 AS actype ,
                        PreAPTotal00  AS IniTotal ,
                        nPreAPTotal00   AS IniTotalY 
                FROM    Main_BType_ARAPTotal
                WHERE SID = @Sid AND CID = @Cid AND (PreAPTotal00 <>0 OR nPreAPTotal00 <> 0) 

                UNION ALL
                SELECT  BID   ,
                        5 AS actype ,
                        ProcessingFeeTotal00   AS IniTotal ,
                        NProcessingFeeTotal00   AS IniTotalY 
                FROM    Main_BType_ARAPTotal
                WHERE SID = @Sid AND CID = @Cid AND (ProcessingFeeTotal00  <>0 OR NProcessingFeeTotal00 <> 0) ", new { Sid = LoginUserInfo.Sid, Cid = par.Cid });
        }

        public List<Ac_Bas_Finance_Init_Item_Dto> GetFinanceInitItemListById(long id)
        {
            // An unknown header id gives an empty list, not null.
            var mode = DbManger.GetModelById<Ac_Bas_Finance_Init_Db>(id);
            // The header row is loaded only to test that it exists. None of its fields are read.
            if (mode != null)
            {
                // Items are matched to the header through Mid. Left joins keep items whose unit,
                // department, employee, warehouse, brand or product no longer exists, and those
                // name columns come back null.
                return DbManger.Ado.SqlQuery<Ac_Bas_Finance_Init_Item_Dto>(@"
                    SELECT m.* ,b.fullname as bfullname,d.fullname as dfullname,e.fullname as efullname,k.fullname as kfullname,
                    br.fullname as brfullname, p.fullname as pfullname
                    FROM dbo.Ac_Bas_Finance_Init_Item m
                    LEFT JOIN dbo.Bas_BType b ON m.Bid = b.BID
                    LEFT JOIN dbo.Bas_Department d ON m.Did = d.DID
                    LEFT JOIN dbo.Bas_Employee e ON m.Eid = e.EID
                    LEFT JOIN dbo.Bas_Stock k ON m.Kid = k.KID
                    LEFT JOIN dbo.Bas_Brand br ON m.Brid = br.BrandID
                    LEFT JOIN dbo.Bas_PType p ON m.Pid = p.PID
                    WHERE m.Mid = @Mid", new { Mid = id });
            }
            return new List<Models.Ac_Bas_Finance_Init_Item_Dto>();
        }
        /// <summary>
        /// Ini_Main_GoodsStocks has no filter besides the inner join. Every product and warehouse
        /// row whose warehouse belongs to the login set is returned, and rows for warehouses of
        /// other sets drop out.
        /// </summary>
        public List<Ac_Bas_Finance_Init_Item_Db> GetStockTotalItem(FinanceTotalParams par)
        {
            // The join limits stock to the login Sid. Cid is not used here.
            return DbManger.Ado.SqlQuery<Ac_Bas_Finance_Init_Item_Db>(@"
                   SELECT  a.PID ,a.KID ,a.CostTotal as IniTotal FROM Ini_Main_GoodsStocks a
                    JOIN dbo.Bas_Stock k ON a.KID = k.KID AND k.SID = @Sid ", new { Sid = LoginUserInfo.Sid });
        }
    }
}

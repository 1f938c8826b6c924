/*
 * Holds the SQL used to read orders from dbo.Bill_OrderIndex when a money bill loads them.
 * IndexSql returns one order's header row together with the names of its linked unit, employee,
 * stock, branch, paying unit, department and currency. DetailsSql returns account lines for
 * several orders at once. Both queries take @billnumberid and @billtype. IndexSql compares
 * @billnumberid with a single Id, while DetailsSql treats it as a comma-joined list of Ids.
 */
namespace TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill
{
    /// <summary>
    /// The class is internal by default, and callers run its constants as command text and supply
    /// the parameters. In IndexSql every lookup is a LEFT JOIN, so an order whose unit, employee,
    /// branch or currency row is missing still comes back, with null names, instead of vanishing.
    /// BillNumberId, BillType and BillCode are returned under Order-prefixed aliases and again
    /// under their own column names.
    /// </summary>
    class LoadOrderBill_SQL
    {
        /// <summary>
        /// 获取订单单据表头
        /// </summary>
        internal const string IndexSql =
        @"
    SELECT	             boi.BillNumberId AS Orderbillnumberid
		                    ,boi.BillType  AS Orderbilltype
		                    ,boi.BillCode As OrderBillCode
		                    ,boi.IfMulAccount
		                    ,boi.AID
		                    ,boi.BID
		                    ,B.FullName AS BFullName
		                    , boi.EID,E.FullName AS EFullName
		                    ,boi.KID,K.FullName AS KFullName
		                    ,boi.SID,S.FullName AS SFullName
		                    ,boi.DealBID,dealb.FullName AS DealBName
		                    ,boi.CID,C.FullName AS CFullName
		                    ,boi.DID,D.FullName AS DFullName
		                    ,boi.BillDate
		                    ,boi.ReachDate
		                    ,boi.Billcode
		                    ,boi.Billtype
		                    ,boi.CreateDate
		                    ,boi.LastUpdateTime
		                    ,boi.TotalMoney
		                    ,boi.NTotalMoney
		                    ,boi.TotalQty
		                    ,boi.Period
		                    ,boi.Comment
		                    ,boi.Explain
		                    ,boi.Maker
		                    ,boi.Reviser
		                    ,boi.Discount
		                    ,boi.Tax
		                    ,boi.BillStatus
		                    ,boi.WayMode
		                    ,boi.WayBillCode
		                    , boi.ArticlesNumber
		                    ,boi.PackWay
		                    ,boi.CarrierUnitID
		                    ,boi.IfAudit
		                    ,boi.CanAlert
		                    ,boi.DelayType
		                    ,boi.DelayDay
		                    ,boi.DelayDate
		                    ,boi.FromBillNumberID
		                    ,boi.Deposit
		                    ,boi.NDeposit
		                    ,boi.CID,boi.Rate
		                    ,boi.PrePriceNum
		                    ,boi.DealBID
		                    ,boi.TotalinMoney
		                    ,boi.NTotalinMoney
		                    ,boi.IsStop
		                    ,boi.IsGoodsBillRefer
		                    ,boi.IsMoneyBillRefer
		                    ,boi.IsDone
        FROM dbo.Bill_OrderIndex boi
        LEFT JOIN dbo.Bas_BType B ON boi.BID = B.BID
        LEFT JOIN dbo.Bas_Employee E ON boi.EID = E.EID
        LEFT JOIN dbo.Bas_Stock K ON boi.KID = K.KID
        LEFT JOIN dbo.Bas_SType S ON boi.SID = S.SID
        LEFT JOIN dbo.Bas_BType dealb ON boi.DealBID = dealb.BID
        LEFT JOIN dbo.Bas_Department D ON boi.DID = D.DID
        LEFT JOIN dbo.Ac_Currency C ON boi.CID = C.CId
        WHERE boi.BillNumberId = @billnumberid AND boi.Billtype = @billtype "
        ;
        internal const string DetailsSql =
        @"
                                                                    SELECT m.ID
                                                                                ,idx.BillNumberId AS orderBillNumberId
                                                                                ,idx.Billcode AS OrderBillCode
                                                                                ,idx.Billtype AS orderbilltype
                                                                                , m.AID
                                                                                ,a.UserCode
                                                                                ,a.FullName
                                                                                ,m.TotalInMoney
                                                                                ,m.NTotalInMoney
                                                                    FROM dbo.Bill_OrderIndex idx
                                                                     INNER JOIN (SELECT a FROM dbo.f_split(@billnumberid,',')) ids ON idx.BillNumberId=ids.a
                                                                    LEFT JOIN  Bill_MulAccount m  ON  Idx.BillNumberId=m.BillNumberId AND idx.Billtype=m.BillType
                                                                    LEFT JOIN Ac_Items a ON m.AID=a.AId
                                                                    WHERE idx.BillType=@billtype"
        ;
    }
}

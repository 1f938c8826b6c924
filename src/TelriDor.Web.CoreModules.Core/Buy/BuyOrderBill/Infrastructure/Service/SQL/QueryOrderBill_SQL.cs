/*
 * Holds the raw SQL text for reading orders. OrderIndexQuery fetches one order header with names
 * resolved from the master tables. AuxSql lists the auxiliary units for the products on a set of
 * order lines. Both are const strings with named parameters: the caller must supply @BillNumberId
 * and @OrderBillType for the first, and @id for the second.
 */
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Infrastructure.Service.SQL
{
 internal   class QueryOrderBill_SQL
    {
        /// <summary>
        /// Every join is a LEFT join, so the header row is still returned when a linked party,
        /// employee, stock, department, currency or VIP card row is missing; those name columns
        /// come back null instead. The VIP subquery inner-joins cards to card types first, so a
        /// card whose VipCardTypeID has no type row also yields null vipcardno and vipcardkl. The
        /// returned BillType comes from Bill_OrderIndex_UserDefine, matched on both bill number and
        /// type. It is therefore null when no user-defined row exists, even though the filter
        /// itself uses boi.Billtype.
        /// </summary>
        internal const string OrderIndexQuery = @"
                            SELECT
                                    boi.BID
                                    ,B.FullName AS BFullName
                                    ,boi.EID
                                    ,E.FullName AS EFullName
                                    ,boi.KID
                                    ,K.FullName AS KFullName
                                    ,boi.SID
                                    ,S.FullName AS SFullName
                                    ,boi.DealBID
                                    ,dealb.FullName AS DealBName
                                    ,boi.CID
                                    ,C.FullName AS CFullName
                                    ,boi.DID
                                    ,D.FullName AS DFullName
                                    ,boi.Comment
                                    ,boi.Explain
                                    ,boi.Rate
                                    ,boi.IsGoodsBillRefer
                                    ,boi.IsMoneyBillRefer
                                    ,boi.IsDone
                                    , boiud.BillType
                                    ,boi.vipid
                                    ,vc.VipCardCode as vipcardno
                                    ,vc. DiscountType as vipcardkl
                                FROM dbo.Bill_OrderIndex boi
                                LEFT JOIN (
                                                SELECT vc.ID, vc.VipCardCode,vc.VipCardTypeID,vt.DiscountType
                                                FROM Bas_VipCard  vc INNER JOIN  Bas_VipCardType vt  ON vc.VipCardTypeID=vt.VipCardTypeID)  vc ON vc.id=boi.VIPID
                                LEFT JOIN dbo.Bas_BType B ON boi.BID = B.BID
                                LEFT JOIN dbo.Bas_BType_Assist g ON boi.BID = g.BID
                                LEFT JOIN dbo.Bas_Employee E ON boi.EID = E.EID
                                LEFT JOIN dbo.Bas_Stock K ON boi.KID = K.KID
                                LEFT JOIN dbo.Bas_SType S ON boi.SID = S.SID
                                LEFT JOIN dbo.Bas_BType dealb ON boi.DealBID = dealb.BID
                                LEFT JOIN dbo.Bas_Department D ON boi.DID = D.DID
                                LEFT JOIN dbo.Ac_Currency C ON boi.CID = C.CId
                                LEFT JOIN dbo.Bill_OrderIndex_UserDefine boiud ON boi.BillNumberId = boiud.BillNumberID AND boi.Billtype = boiud.BillType
                                WHERE boi.BillNumberId = @BillNumberId AND boi.Billtype = @OrderBillType";
        internal const string AuxSql = @"SELECT	 AU.UID AS AssistantUid
                                                                            , pu.FullName AS AssistantUnit
			                                                                ,AU.UnitRate AS AssistantUnitRate
			                                                                ,au.PID
                                                            FROM   Bas_PType_AuxiliaryUnits AU
                                                                         INNER JOIN Bas_PType_Unit PU ON PU.[UId] = AU.[UID]
                                                                         INNER JOIN (SELECT DISTINCT PID FROM dbo.Bill_OrderBill o INNER JOIN dbo.f_split(@id,',')  f ON o.pid=f.a  ) bb ON au.pid=bb.pid";
    }
}

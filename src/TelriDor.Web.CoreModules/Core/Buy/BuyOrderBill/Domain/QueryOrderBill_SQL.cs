/*
 * Holds the SQL text used when looking up buy order bills. AuxSql lists the auxiliary units, with
 * their unit name and unit rate, for each distinct product that appears in Bill_OrderBill and
 * matches one of the comma-separated values in @id. OrderIndexQuery reads one bill header, chosen
 * by @BillNumberId and @OrderBillType, and resolves the supplier, employee, stock, type, deal
 * unit, department and currency IDs to full names. It also pulls in VIP card data and the
 * user-defined header row. Callers must bind these parameters themselves; the class only supplies
 * the text.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
  /// <summary>
  /// Every join in OrderIndexQuery is a LEFT JOIN, so a header whose reference IDs have no matching
  /// row is still returned, with null names instead of being dropped. The user-defined row must
  /// match on both bill number and bill type. NPreferenceMoney, FeePayType, Discount and Tax are
  /// not qualified by a table, so adding a join that brings a column with one of those names would
  /// make the query ambiguous. Aliases such as vipcardno and vipcardkl have the same names as
  /// OrdersQueryEntity properties, apart from letter case.
  /// </summary>
  internal class QueryOrderBill_SQL

    {
      /// <summary>
      /// 采购订单单据查询用到的 -- 附加单位Sql
      /// </summary>
        /// <returns></returns>
        internal const string AuxSql =

                            "SELECT\t AU.UID AS AssistantUid\r\n" +
                            "                                                                            , pu.FullName AS AssistantUnit\r\n" +
                            "\t\t\t                                                                ,AU.UnitRate AS AssistantUnitRate\r\n" +
                            "\t\t\t                                                                ,au.PID\r\n" +
                            "                                                            FROM   Bas_PType_AuxiliaryUnits AU\r\n" +
                            "                                                                         INNER JOIN Bas_PType_Unit PU ON PU.[UId] = AU.[UID]\r\n" +
                            "                                                                         INNER JOIN (SELECT DISTINCT PID FROM dbo.Bill_OrderBill o INNER JOIN dbo.f_split(@id,',')  f ON o.pid=f.a  ) bb ON au.pid=bb.pid";

      /// <summary>
      /// //采购订单单据查询用到的 -- 表头
      /// </summary>
      /// <returns></returns>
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
                                    ,NPreferenceMoney 
                                    ,FeePayType
                                    ,Discount
                                    ,Tax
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


    }
}

/*
 * Static helpers that, given a voucher's bill type and its comma-separated bill ids (BillType and
 * BillNumberIdStr on VoucherIndexDto), query the database for the accounts that automatic voucher
 * lines post to, together with each account's ValidCurrency, ValidCid, ValidQty and Check* flags.
 * Most methods share one shape: a CTE maps each bill or detail row to an account id through a
 * product, stock-type, in/out-type, business-type or item-object table. STUFF with FOR XML
 * PATH('') then folds the related ids for each account into one comma-separated column. The other
 * methods return one LineConfig row per account reached through Bas_ItemObject or
 * Sys_ExpensesType. The methods keep no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness;
using Ac.Model.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate
{
    public static class AtypeUtilis
    {

        /// <summary>
        /// Maps each non-service product (IsService = 0) on the given detail table to its stock
        /// type's accountitemid, then groups by account. For example, products 5 and 7 whose stock
        /// types both point to account 12 give a single row with aid 12 and Pids holding 5 and 7.
        /// DISTINCT drops repeated product ids, and STUFF removes the leading comma. ptypeTableName
        /// is spliced into the text as is, so it must name a table with BillNumberId, BillType and
        /// Pid columns.
        /// </summary>
        public static List<AtypePtypeAtuo> PtypeStockAtuo(VoucherIndexDto voucherInfo , string ptypeTableName )
        {
            return DbManger.SqlQueryable<AtypePtypeAtuo>(@"WITH cteTemp AS (
	                            SELECT CAST( d.accountitemid  AS int)  AS aid ,b.Pid
	                            FROM " + ptypeTableName + @" b
	                            JOIN Bas_PType c ON b.PID=c.PID AND c.IsService = 0
	                            JOIN Bas_ptypestocktype d ON d.id=c.stocktypeid
	                            WHERE b.BillNumberId in ( " + voucherInfo.BillNumberIdStr + " ) AND b.BillType = " + voucherInfo.BillType+ @"
                            )
                            SELECT t2.*, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype 
                            FROM dbo.Ac_Bas_Account a JOIN (
	                            SELECT  aid, STUFF ((SELECT 
					                            DISTINCT ',' + CAST( t1.PID  AS VARCHAR(20))
					                            FROM cteTemp  t1
					                            WHERE t1.aid = t.aid
	                            FOR XML PATH('')), 1, 1, '') AS Pids
	                            FROM cteTemp  t
	                            GROUP BY aid
                            ) t2 ON a.Id = t2.aid ; ").ToList();
        }

        /// <summary>
        /// Same query as PtypeStockAtuo, but it keeps only service products (IsService = 1) and
        /// reads the stock type's costitemid. A product therefore appears in the stock result or
        /// the cost result, never in both.
        /// </summary>
        public static List<AtypePtypeAtuo> PtypeCostAuto(VoucherIndexDto voucherInfo, string ptypeTableName)
        {
            return DbManger.SqlQueryable<AtypePtypeAtuo>(@"WITH cteTemp AS (
	                            SELECT CAST( d.costitemid AS int)  AS aid ,b.Pid
	                            FROM " + ptypeTableName + @" b
	                            JOIN Bas_PType c ON b.PID=c.PID AND c.IsService = 1
	                            JOIN Bas_ptypestocktype d ON d.id=c.stocktypeid
	                            WHERE b.BillNumberId in ( " + voucherInfo.BillNumberIdStr + " ) AND b.BillType = " + voucherInfo.BillType + @"
                            )
                            SELECT t2.*, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype 
                            FROM dbo.Ac_Bas_Account a JOIN (
	                            SELECT  aid, STUFF ((SELECT 
					                            DISTINCT ',' + CAST( t1.PID  AS VARCHAR(20))
					                            FROM cteTemp  t1
					                            WHERE t1.aid = t.aid
	                            FOR XML PATH('')), 1, 1, '') AS Pids
	                            FROM cteTemp  t
	                            GROUP BY aid
                            ) t2 ON a.Id = t2.aid ; ").ToList();
        }

        /// <summary>
        /// No IsService filter is applied here, so every product on the bills, goods or service,
        /// contributes its stock type's gainitemid. Products without a matching stock type, and
        /// account ids missing from Ac_Bas_Account, are dropped by the inner joins.
        /// </summary>
        public static List<AtypePtypeAtuo> PtypeRevenueAtuo(VoucherIndexDto voucherInfo, string ptypeTableName)
        {
            return DbManger.SqlQueryable<AtypePtypeAtuo>(@"WITH cteTemp AS (
	                            SELECT CAST( d.gainitemid AS int) AS aid ,b.Pid
	                            FROM " + ptypeTableName + @" b
	                            JOIN Bas_PType c ON b.PID = c.PID  
	                            JOIN Bas_ptypestocktype d ON d.id=c.stocktypeid
	                            WHERE b.BillNumberId in ( " + voucherInfo.BillNumberIdStr + " ) AND b.BillType = " + voucherInfo.BillType + @"
                            )
                            SELECT t2.*, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype 
                            FROM dbo.Ac_Bas_Account a JOIN (
	                            SELECT  aid, STUFF ((SELECT 
					                            DISTINCT ',' + CAST( t1.PID  AS VARCHAR(20))
					                            FROM cteTemp  t1
					                            WHERE t1.aid = t.aid
	                            FOR XML PATH('')), 1, 1, '') AS Pids
	                            FROM cteTemp  t
	                            GROUP BY aid
                            ) t2 ON a.Id = t2.aid ; ").ToList();
        }

        #region   辅助核算中往来单位 的科目辅助核算
        /// <summary>
        /// 获取有往来单位的 科目  ，给 科目的明细，从往来单位获取
        /// </summary>
        public static List<LineConfig> DetailAccountForMulAccount(VoucherIndexDto voucherInfo)
        {
            // Follows Bill_MulAccount.AID through Bas_ItemObject to an objectid that is joined as
            // an Ac_Bas_Account id.
            string sql = string.Empty;
            // With one bill, DISTINCT removes duplicate account rows when several lines point to
            // the same object. With several bills, object ids are grouped first, so each object is
            // joined to the account table only once.
            if(voucherInfo.BillNumberIds.Count == 1)
            {
                sql = @" SELECT DISTINCT c.id AS Aid, c.ValidCurrency , c.ValidCid ,  c.ValidQty ,  c.CheckBtype , c.CheckDepartment ,  c.CheckEmployee ,  c.CheckPtype 
                            FROM dbo.Bill_MulAccount a
                            JOIN Bas_ItemObject b ON a.AID = b.aid
                            JOIN dbo.Ac_Bas_Account c ON b.objectid = c.Id
                            WHERE a.BillNumberId  IN ( " + voucherInfo.BillNumberIdStr + " ) AND a.BillType = " + voucherInfo.BillType;
            }
            else
            {
                sql = @" SELECT c.id AS Aid , c.ValidCurrency , c.ValidCid ,  c.ValidQty ,  c.CheckBtype , c.CheckDepartment ,  c.CheckEmployee ,  c.CheckPtype  FROM Ac_Bas_Account c JOIN (
				SELECT b.objectid 	FROM dbo.Bill_MulAccount a
				JOIN Bas_ItemObject b ON a.AID = b.aid
				WHERE a.BillNumberId  IN ( " + voucherInfo.BillNumberIdStr + " ) AND a.BillType = " + voucherInfo.BillType + @"
                GROUP BY b.objectid  ) t ON c.Id = t.objectid ";
            }
            // Returns LineConfig rows carrying only the account id and its flags; no bill or item
            // ids are attached.
            return DbManger.SqlQueryable<LineConfig>(sql).ToList();
        }
        #endregion

        #region   辅助核算中往来单位 的科目辅助核算
        /// <summary>
        /// 获取有往来单位的 科目  ，给 科目的明细，从往来单位获取
        /// 传入 表 跟 对应往来单位 字段
        /// 必须关联 Bas_ItemObject 获取对应的objectId           
        /// </summary>
        /// <param name="voucherInfo"></param>
        /// <param name="totalTable"></param>
        /// <param name="aidColumnName"></param>
        /// <returns></returns>
        public static List<LineConfig> DetailAccountForPay(VoucherIndexDto voucherInfo , string totalTable = null, string aidColumnName = null)
        {
            // aidColumnName falls back to "Aid" when it is null or empty. Bill type 205 then
            // overrides it below.
            if(aidColumnName.IsNullOrEmpty())
            {
                aidColumnName = "Aid";
            }
            #region 找出 表名 及 对应往来单位字段名
            // The header table is picked from the bill type. For the listed types this overwrites
            // any totalTable passed in, so that argument only counts for other bill types.
            if (voucherInfo.BillType == 4) 
            {
                totalTable = "Bill_GatheringBill";
            }
            else if (voucherInfo.BillType == 66) 
            {
                totalTable = "Bill_PayBill";
            }
            else if (new int[] { 189, 190 }.Contains(voucherInfo.BillType)) 
            {
                totalTable = "Bill_PreBill";
            } 
            else if (new int[] { 36, 158, 93 }.Contains(voucherInfo.BillType)) 
            {
                totalTable = "Bill_MoneyBill";
            } 
            else if (new int[] { 205 }.Contains(voucherInfo.BillType)) 
            {
                totalTable = "Bill_SharedFeeBill";
                // This type's account link lives in FeeAID rather than the default column, so the
                // join to Bas_ItemObject uses that column.
                aidColumnName = "FeeAID";
            } 
            else if (new int[] { 706 }.Contains(voucherInfo.BillType)) 
            {
                totalTable = "Bill_SelfMadeFeeBill";
            } 
            else if (new int[] { 807 }.Contains(voucherInfo.BillType)) 
            {
                totalTable = "Bill_SubcontractFeeBill";
            }
            #endregion

            
            string sql = string.Empty;
            // Same two-branch query as DetailAccountForMulAccount, with the chosen table and
            // column names spliced into the SQL text.
            if (voucherInfo.BillNumberIds.Count == 1)
            {
                sql = @" SELECT DISTINCT c.id AS Aid, c.ValidCurrency , c.ValidCid ,  c.ValidQty ,  c.CheckBtype , c.CheckDepartment ,  c.CheckEmployee ,  c.CheckPtype 
                            FROM dbo." + totalTable + @" a
                            JOIN Bas_ItemObject b ON a." + aidColumnName + @" = b.aid
                            JOIN dbo.Ac_Bas_Account c ON b.objectid = c.Id
                            WHERE a.BillNumberId  IN ( " + voucherInfo.BillNumberIdStr + " ) AND a.BillType = " + voucherInfo.BillType;
            }
            else
            {
                sql = @" SELECT c.id AS Aid , c.ValidCurrency , c.ValidCid ,  c.ValidQty ,  c.CheckBtype , c.CheckDepartment ,  c.CheckEmployee ,  c.CheckPtype  FROM Ac_Bas_Account c JOIN (
				SELECT b.objectid 	FROM dbo." + totalTable + @" a
				JOIN Bas_ItemObject b ON a." + aidColumnName + @" = b.aid
				WHERE a.BillNumberId  IN ( " + voucherInfo.BillNumberIdStr + " ) AND a.BillType = " + voucherInfo.BillType + @"
                GROUP BY b.objectid  ) t ON c.Id = t.objectid ";
            }
            return DbManger.SqlQueryable<LineConfig>(sql).ToList();
        }
        #endregion

        #region 获取入库类型或出库类型下的自动生成的科目
        public static List<AtypeStockAtuo> IndexInOrOurtStouckAccount(VoucherIndexDto voucherInfo)
        {
            #region 取值 主表名 ,通过关联 出入库 类型表 Sys_OtherInOutType 获取 acid ，批量生成凭证时 用来相同出入库类型生成一个分录
            // Both names are spliced into the SQL below and stay empty unless a branch sets them.
            string voucherTableName = string.Empty;
            string accountIdName = string.Empty;
            // Only bill type 201 fills them, reading Bill_StockIndex and the in/out type's acinid
            // column.
            if (voucherInfo.BillType == 201)
            {
                voucherTableName = "Bill_StockIndex";
                accountIdName = "acinid";
            }
            #endregion

            // Groups bill ids by the account of their in/out type, so bills that share an account
            // give one row. For example, bills 3 and 9 whose in/out types both carry acinid 20
            // give aid 20 with BillNumberIds holding 3 and 9.
            return DbManger.SqlQueryable<AtypeStockAtuo>(@"WITH cteTemp AS (
	                          SELECT  CAST( d." + accountIdName + @" AS int) AS aid  ,b.BillNumberId
	                          FROM  " + voucherTableName + @" b JOIN Sys_OtherInOutType d ON  b.OtherInOutType = d.ID
	                          WHERE b.BillNumberId in ( " + voucherInfo.BillNumberIdStr + " ) AND b.BillType = " + voucherInfo.BillType + @"   )
                            SELECT t2.*, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype 
                            FROM dbo.Ac_Bas_Account a JOIN (
	                            SELECT  aid, STUFF ((SELECT 
					                            DISTINCT ',' + CAST( t1.BillNumberId  AS VARCHAR(20))
					                            FROM cteTemp  t1  WHERE t1.aid = t.aid
	                            FOR XML PATH('')), 1, 1, '') AS BillNumberIds
	                            FROM cteTemp  t
	                            GROUP BY aid
                            ) t2 ON a.Id = t2.aid ; ").ToList();
        }
        #endregion

        #region 汇总获凭证 获取辅助单据类型 科目主表  生成自动分录
        /// <summary>
        /// Direction selects the amount column: false keeps Bill_AccountCredence rows with J_Total
        /// != 0, and true keeps those with D_Total != 0. Each call therefore covers one side only.
        /// The query filters by bill id but not by bill type.
        /// </summary>
        public static List<AtypeItemAtuo> AtypeItemAtuo(VoucherIndexDto voucherInfo, bool Direction = false)
        {

            // The LEFT JOIN leaves a null aid for rows without an item object. The final inner
            // join to Ac_Bas_Account drops those rows, so only linked items are listed in ItemIds.
            return DbManger.SqlQueryable<AtypeItemAtuo>(@"WITH cteTemp AS (
                              SELECT CAST( b.objectid AS int) AS aid ,b.aid AS ItemIds
                                FROM Bill_AccountCredence a
                                LEFT  JOIN Bas_ItemObject b ON a.AID = b.aid
                                WHERE a.BillNumberID  IN ( " + voucherInfo.BillNumberIdStr + " )\r\n"
                                + "                                AND a." + (Direction ? "D" : "J") + @"_Total !=0
                            )
                            SELECT t2.*, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype 
                            FROM dbo.Ac_Bas_Account a JOIN (
                                SELECT  aid, STUFF ((SELECT 
                                                DISTINCT ',' + CAST( t1.ItemIds  AS VARCHAR(20))
                                                FROM cteTemp  t1
                                                WHERE t1.aid = t.aid
                                FOR XML PATH('')), 1, 1, '') AS ItemIds
                                FROM cteTemp  t
                                GROUP BY aid
                            ) t2 ON a.Id = t2.aid  ").ToList();
        }
        #endregion

        #region 调价单会计科目 配置

        /// <summary>
        /// 调价单会计科目 配置 , 主表 通过明细行  关联访问类型 获取访问类型的会科科目进行自动分录
        /// </summary>
        /// <returns></returns>
        public static List<AtypeBusinessTypeAtuo> IndexBusinessTypeAccount(VoucherIndexDto voucherInfo)
        {
            #region 取值 主表名 ,通过关联 出入库 类型表 Sys_BusinessType 获取 acid ，批量生成凭证时 用来相同业务类型生成一个分录
            // The table name is chosen per bill type and spliced into the SQL; it stays empty for
            // any type other than the two below.
            string voucherTableName = string.Empty;
            // Types 712 and 810 read their header tables and join Sys_BusinessType on
            // OtherInOutType to take ACID as the account.
            if (voucherInfo.BillType == 712)
            {
                voucherTableName = "Bill_SelfMadeStockIndex";
            }
            else if (voucherInfo.BillType == 810)
            {
                voucherTableName = "Bill_SubcontractStockIndex";
            }
            #endregion

            // Bill ids are grouped per business-type account in the same way as
            // IndexInOrOurtStouckAccount, giving one row per account with its BillNumberIds.
            return DbManger.SqlQueryable<AtypeBusinessTypeAtuo>(@"WITH cteTemp AS (
	                          SELECT CAST( d.ACID AS int)  AS aid ,b.BillNumberId
	                          FROM  " + voucherTableName + @" b JOIN Sys_BusinessType d ON  b.OtherInOutType = d.ID
	                          WHERE b.BillNumberId in ( " + voucherInfo.BillNumberIdStr + " ) AND b.BillType = " + voucherInfo.BillType + @"   )
                            SELECT t2.* , a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype 
                            FROM dbo.Ac_Bas_Account a JOIN (
	                            SELECT  aid, STUFF ((SELECT 
					                            DISTINCT ',' + CAST( t1.BillNumberId  AS VARCHAR(20))
					                            FROM cteTemp  t1  WHERE t1.aid = t.aid
	                            FOR XML PATH('')), 1, 1, '') AS BillNumberIds
	                            FROM cteTemp  t
	                            GROUP BY aid
                            ) t2 ON a.Id = t2.aid ; ").ToList();
        }
        #endregion

        #region 访问类型会计科目辅助核算 已审核 请求分包商蓝字发票 已审核 委外开票 已开票 已经审核 进行获取
        /// <summary>
        /// 访问类型会计科目辅助核算 已审核 请求分包商蓝字发票 已审核 委外开票 已开票 已经审核 进行获取
        /// </summary>
        /// <param name="voucherInfo"></param>
        /// <returns></returns>
        public static List<LineConfig> DetailExpensesTypeAtuo(VoucherIndexDto voucherInfo)
        {
            // Only bill type 806 fills the table name used below.
            string voucherTableName = string.Empty;
            // For 806 the query reads Bill_Subcontract_ProcessingFeeBill.
            if (voucherInfo.BillType == 806)
            {
                voucherTableName = "Bill_Subcontract_ProcessingFeeBill"; // 委外开票
            }

            // The expense-type join also matches on BillType, so the same AID can lead to a
            // different acid for each bill type. Grouping by acid joins each account only once.
            return DbManger.SqlQueryable<LineConfig>(@" SELECT c.id AS Aid , c.ValidCurrency , c.ValidCid ,  c.ValidQty ,  c.CheckBtype , c.CheckDepartment ,  c.CheckEmployee ,  c.CheckPtype  FROM Ac_Bas_Account c JOIN (
				SELECT b.acid 	FROM dbo." + voucherTableName + @" a
				 JOIN Sys_ExpensesType b ON a.AID = b.aid AND b.BillType = " + voucherInfo.BillType + @"  WHERE a.BillNumberId  IN ( " + voucherInfo.BillNumberIdStr + " ) AND a.BillType = " + voucherInfo.BillType + @"
                GROUP BY b.acid  ) t ON c.Id = t.acid ").ToList();

        }
        #endregion
    }

}

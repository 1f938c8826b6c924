/*
 * Finds which accounts a cost voucher line posts to when the account comes from bill data rather
 * than a fixed template entry. Each method runs one SQL query over the handler's bill type and
 * date range and collects the distinct account ids from a product stock type, an other in/out type
 * or a business type. These ids are joined to Ac_Bas_Account, so each returned LineConfig carries
 * the account id with its validation and check flags.
 */
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.Bill;
using Models;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities
{
    public class AtypeUtilis
    {
        /// <summary>
        /// 库存分类会计科目（借）
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="indexTableName"></param>
        /// <returns></returns>
        public static List<LineConfig> PtypeStockAtuo(BaseCostBill bill, string indexTableName = null, string ptypeTableName = null)
        {
            // Type 1 selects the stock account column and also leaves out service products.
            return PtypeAuto(bill, 1, indexTableName, ptypeTableName);
        }

        /// <summary>
        /// 成本分类会计科目（借）
        /// </summary>
        public static List<LineConfig> PtypeCostAuto(BaseCostBill bill, string indexTableName = null, string ptypeTableName = null)
        {
            // Type 2 selects the cost account column, and service products are kept.
            return PtypeAuto(bill, 2, indexTableName, ptypeTableName);
        }

        private static List<LineConfig> PtypeAuto(BaseCostBill bill, int type, string indexTableName = null, string ptypeTableName = null)
        {
            string itemColumn = string.Empty;
            // Types 1, 2 and 3 choose the stock, cost or gain column of the stock type; any other
            // value leaves the column name empty.
            if (type == 1)
            {
                itemColumn = "accountitemid";
            }
            else if (type == 2)
            {
                itemColumn = "costitemid";
            }
            else if (type == 3)
            {
                itemColumn = "gainitemid";
            }
            // Both table names fall back to the handler's own tables. GROUP BY yields one row per
            // account, so two products of the same stock type give a single line, and only aid and
            // the flag columns are filled.
            return DbManger.SqlQueryable<LineConfig>($@"  SELECT CAST( t2.aid AS int) aid, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype    FROM dbo.Ac_Bas_Account a 
                      JOIN ( SELECT pk.{itemColumn} AS aid 
	                  FROM {indexTableName ?? bill.indexTableName} main JOIN {ptypeTableName ?? bill.detailTableName} detail 
	                  ON detail.BillNumberId = main.BillNumberId AND detail.BillType = main.BillType
	                  JOIN  dbo.Bas_PType p ON  detail.PID = p.PID JOIN Bas_ptypestocktype pk ON p.stocktypeid = pk.id
	                  WHERE  main.BillDate >= '{bill.billDataStart}' AND main.BillDate <= '{bill.billDataEnd}' AND main.BillType = {bill.billType}  
	                  AND main.Draft = 0 AND main.RedWord = 0  {(type == 1 ? "AND p.IsService = 0" : string.Empty)}
	                  GROUP BY pk.{itemColumn}   ) t2 ON a.Id = t2.aid ").ToList();
        }

        // 不良品会计科目  acoutid 出库  acinid 入库   
        public static List<LineConfig> IndexInOrOurtStouckAccount(BaseCostBill bill,int type,string indexTableName = null)
        {
            // Type 1 reads the out-account column and type 2 the in-account column of the bill's
            // other in/out type.
            string accountColumn = string.Empty;
            if (type == 1)
            {
                accountColumn = "acoutid";
            }
            else if (type == 2)
            {
                accountColumn = "acinid";
            }
            // Unlike PtypeAuto, this reads the index table only, so each bill contributes the
            // account of its single in/out type.
            return DbManger.SqlQueryable<LineConfig>($@"  SELECT CAST( t2.aid AS int) aid, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype    FROM dbo.Ac_Bas_Account a 
                      JOIN ( SELECT pk.{accountColumn} AS aid 
	                  FROM {indexTableName ?? bill.indexTableName} main JOIN Sys_OtherInOutType pk ON  main.OtherInOutType = pk.ID
	                  WHERE  main.BillDate >= '{bill.billDataStart}' AND main.BillDate <= '{bill.billDataEnd}' AND main.BillType = {bill.billType}  
	                  AND main.Draft = 0 AND main.RedWord = 0 
	                  GROUP BY pk.{accountColumn}   ) t2 ON a.Id = t2.aid ").ToList();
        }

        // 库存分类根据调拨验收中开启调拨在途选择指定会计科目
        public static List<LineConfig> PtypeStockAtuoForAllotAcceptBill(BaseCostBill bill, string indexTableName = null, string ptypeTableName = null)
        {
            // Fixed to Main_InOutStockTable and bill types 21 and 17 rather than the handler's
            // type; only the red-word filter and the handler's date range apply.
            return DbManger.SqlQueryable<LineConfig>($@"  SELECT CAST( t2.aid AS int) aid, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype    FROM dbo.Ac_Bas_Account a 
                      JOIN ( SELECT pk.accountitemid AS aid 
	                  FROM  Main_InOutStockTable main  
                      JOIN dbo.Bas_PType p ON main.PID = p.PID AND p.IsService = 0 
                      JOIN Bas_ptypestocktype pk ON p.stocktypeid = pk.id 
	                  WHERE  main.BillDate >= '{bill.billDataStart}' AND main.BillDate <= '{bill.billDataEnd}' AND main.BillType IN (21,17) AND  main.RedWord = 0   
	                  GROUP BY pk.accountitemid   ) t2 ON a.Id = t2.aid ").ToList();
        }

        /// <summary>
        /// 业务类型科目取数
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="indexTableName"></param>
        /// <returns></returns>
        public static List<LineConfig> IndexBusinessTypeAccount(BaseCostBill bill, string indexTableName = null)
        {
            // The account is the ACID of the business type linked through the index row's
            // OtherInOutType column.
            return DbManger.SqlQueryable<LineConfig>($@"  SELECT CAST( t2.aid AS int) aid, a.ValidCurrency , a.ValidCid ,  a.ValidQty ,  a.CheckBtype , a.CheckDepartment ,  a.CheckEmployee ,  a.CheckPtype    FROM dbo.Ac_Bas_Account a 
                      JOIN ( SELECT d.ACID AS aid 
	                  FROM  {indexTableName ?? bill.indexTableName} main  
                      JOIN Sys_BusinessType d ON  main.OtherInOutType = d.ID
	                  WHERE  main.BillDate >= '{bill.billDataStart}' AND main.BillDate <= '{bill.billDataEnd}' AND main.BillType ={bill.billType} AND main.Draft = 0 AND  main.RedWord = 0   
	                  GROUP BY d.ACID  ) t2 ON a.Id = t2.aid ").ToList();
        }



    }
}

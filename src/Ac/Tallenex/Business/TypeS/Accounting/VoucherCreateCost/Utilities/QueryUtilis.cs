/*
 * Builds and runs aggregate SQL queries over a bill header table (alias main) and, in most
 * methods, its detail table for the bill's date range, then turns each result set into voucher
 * lines through bill.AddDetailLine. Every method follows the same shape: take a template line
 * configuration, select and group a dimension column only when both the caller's config and that
 * template item enable it, add a SUM of an amount expression, then join, filter and group. Methods
 * taking a list run one query per account item and overwrite config.Aid before each query. The
 * other methods look up one template item by UserCode and run a single query.
 */
using System.Collections.Generic;
using System.Linq;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities
{
	public static class QueryUtilis
	{

		/// <summary>
		/// 先进先出，加权平均模板中存货科目类型
		/// 同一科目下分存货科目
		/// 主要用于成本结转单据
		/// </summary>
		/// <param name="bill"></param>
		/// <param name="type"></param>
		/// <param name="config"></param>
		/// <param name="atypeList"></param>
		/// <param name="dbConfig"></param>
		public static void ItemPtypeStockAtuoProcess(BaseCostBill bill,int type, LineConfig config, List<LineConfig> atypeList, LineDbConfig dbConfig)
		{
			// type picks the stock-type column compared with item.Aid: 1 uses accountitemid, 2
			// uses costitemid and 3 uses gainitemid.
			string typeColumn = string.Empty;
			if (type == 1)
				typeColumn = "accountitemid";
			else if (type == 2)
				typeColumn = "costitemid";
			else if (type == 3)
				typeColumn = "gainitemid";
		
			// One query per account item; an empty list runs no query and adds no lines.
			foreach (var item in atypeList)
			{
				string selectText = string.Empty;
				string fromText = string.Empty;
				string whereText = string.Empty;
				string groupbyText = string.Empty;
				// The same config object is reused on every pass and its Aid is overwritten, so
				// each AddDetailLine call receives the current item's account.
				config.Aid = item.Aid;
				// Both flags must be true for a dimension to appear, so either side can switch it
				// off; for example, CheckBtype set to false by the caller suppresses main.bid.
				if (config.CheckStype && item.CheckStype)
				{
					selectText += " main.sid ,";
					groupbyText += " main.sid ,";
				}
				if (config.CheckEmployee && item.CheckEmployee)
				{
					selectText += " main.eid ,";
					groupbyText += " main.eid ,";
				}
				if (config.CheckDepartment && item.CheckDepartment)
				{
					selectText += " main.did ,";
					groupbyText += " main.did ,";
				}
				if (config.CheckBtype && item.CheckBtype)
				{
					selectText += " main.bid ,";
					groupbyText += " main.bid ,";
				}
				if (config.CheckPtype && item.CheckPtype)
				{
					selectText += "CAST( detail.PID  AS INT) PID ,";
					groupbyText += " detail.pid ,";
				}
				// Quantity is summed, not grouped, so enabling it adds a column without changing
				// the number of rows.
				if (config.ValidQty&&item.ValidQty)
				{
					selectText += " SUM( detail.qty ) AS qty ,";
				}
				// dbConfig.SqlText is pasted in as the amount expression, so the caller controls
				// source column and sign; for example, ' -detail.CostTotal' turns a cost of 50
				// into -50.
				selectText += string.Format(" SUM({0} ) AS total ", dbConfig.SqlText);
				// Table names fall back to the bill's own header and detail tables when dbConfig
				// leaves them null; the product and stock-type joins let the WHERE clause filter
				// by account.
				fromText = fromText + (dbConfig.mainTableName ?? bill.indexTableName) + "  main JOIN " + (dbConfig.detailTableName??bill.detailTableName) + @" detail  
                  ON detail.BillNumberId = main.BillNumberId AND detail.BillType = main.BillType
                  JOIN dbo.Bas_PType p ON detail.PID = p.PID JOIN Bas_ptypestocktype pk ON p.stocktypeid = pk.id";
				// Keeps only rows inside the inclusive date range with the bill's own type, Draft
				// = 0 and RedWord = 0, whose product stock type maps to item.Aid.
				whereText +=  string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType = {2}  AND main.Draft = 0 AND main.RedWord = 0  AND pk.", bill.billDataStart,bill.billDataEnd, bill.billType) +typeColumn+"= "+ item.Aid;
				// Each appended column ends with a comma, and the Substring drops the last one: '
				// main.sid , detail.pid ,' becomes ' main.sid , detail.pid '. With no dimensions,
				// groupbyText is empty, no GROUP BY is emitted and the query returns a single
				// total row.
				var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2}  {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
				bill.AddDetailLine(config, list);
			}
		}


		/// <summary>
		/// 已传入表的金额来处理模板
		/// </summary>
		/// <param name="bill">单据业务类</param>
		/// <param name="config">模板明细配置</param>
		/// <param name="dbConfig"></param>
		public static void ProcessForTowTable(BaseCostBill bill, LineConfig config, LineDbConfig dbConfig)
		{
			// Reads the one template item stored under dbConfig.UserCode and maps it to a
			// LineConfig, whose flags and Aid drive this query in place of a list.
			var lineConfig = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[dbConfig.UserCode]);
		
			string selectText = string.Empty;
			string fromText = string.Empty;
			string whereText = string.Empty;
			string groupbyText = string.Empty;
			// All resulting lines go to the template item's account.
			config.Aid = lineConfig.Aid;
			if (config.CheckStype && lineConfig.CheckStype)
			{
				selectText += " main.sid ,";
				groupbyText += " main.sid ,";
			}
			if (config.CheckEmployee && lineConfig.CheckEmployee)
			{
				selectText += " main.eid ,";
				groupbyText += " main.eid ,";
			}
			if (config.CheckDepartment && lineConfig.CheckDepartment)
			{
				selectText += " main.did ,";
				groupbyText += " main.did ,";
			}
			if (config.CheckBtype && lineConfig.CheckBtype)
			{
				selectText += " main.bid ,";
				groupbyText += " main.bid ,";
			}
			if (config.CheckPtype && lineConfig.CheckPtype)
			{
				selectText += " detail.pid ,";
				groupbyText += " detail.pid ,";
			}
			if (config.ValidQty && lineConfig.ValidQty)
			{
				selectText += " SUM( detail.qty ) AS qty ,";
			}
			selectText += string.Format(" SUM({0} ) AS total ", dbConfig.SqlText);
			// No product or stock-type join is made, so every detail row of a matching bill adds
			// to the totals, with no account filter.
			fromText = fromText + (dbConfig.mainTableName ?? bill.indexTableName) + "  main JOIN " + (dbConfig.detailTableName ?? bill.detailTableName) + @" detail  
                  ON detail.BillNumberId = main.BillNumberId AND detail.BillType = main.BillType ";
			whereText += string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType = {2}  AND main.Draft = 0 AND main.RedWord = 0 ", bill.billDataStart, bill.billDataEnd, bill.billType);
			var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2}  {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
			bill.AddDetailLine(config, list);
		}
		/// <summary>
		/// 已传入表的金额来处理模板
		/// </summary>
		/// <param name="bill">单据业务类</param>
		/// <param name="config">模板明细配置</param>
		/// <param name="dbConfig"></param>
		public static void ProcessForAllotBackBill(BaseCostBill bill, LineConfig config, LineDbConfig dbConfig)
		{
			// Same single-item lookup as ProcessForTowTable, but the amount expression below is
			// fixed and dbConfig.SqlText is not read.
			var lineConfig = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[dbConfig.UserCode]);
		
			string selectText = string.Empty;
			string fromText = string.Empty;
			string whereText = string.Empty;
			string groupbyText = string.Empty;
			config.Aid = lineConfig.Aid;
			if (config.CheckStype && lineConfig.CheckStype)
			{
				selectText += " main.sid ,";
				groupbyText += " main.sid ,";
			}
			if (config.CheckEmployee && lineConfig.CheckEmployee)
			{
				selectText += " main.eid ,";
				groupbyText += " main.eid ,";
			}
			if (config.CheckDepartment && lineConfig.CheckDepartment)
			{
				selectText += " main.did ,";
				groupbyText += " main.did ,";
			}
			if (config.CheckBtype && lineConfig.CheckBtype)
			{
				selectText += " main.bid ,";
				groupbyText += " main.bid ,";
			}
			if (config.CheckPtype && lineConfig.CheckPtype)
			{
				selectText += " CAST( detail.PID  AS INT) PID ,";
				groupbyText += " detail.pid ,";
			}
			if (config.ValidQty && lineConfig.ValidQty)
			{
				selectText += " SUM( detail.qty ) AS qty ,";
			}
			// Both sources are negated: a detail row with Total 100 whose Allot row has CostTotal
			// 80 contributes -180.
			selectText += " SUM( -a.CostTotal - detail.Total ) AS total ";
			// Each detail row is paired with the Allot row that has the same BillNumberId and ID.
			// Because this is an inner join, detail rows without such a row are left out.
			fromText = fromText + (dbConfig.mainTableName ?? bill.indexTableName) + "  main JOIN " + (dbConfig.detailTableName??bill.detailTableName)+ @" detail  
                  ON detail.BillNumberId = main.BillNumberId AND detail.BillType = main.BillType 
                     join Main_InOutStockTable_Allot a  on A.BillNumberId = detail.BillNumberID AND A.ID = detail.ID";
			whereText += string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType = {2}  AND main.Draft = 0 AND main.RedWord = 0 ", bill.billDataStart, bill.billDataEnd, bill.billType);
			var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2}  {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
			bill.AddDetailLine(config, list);
		}


		/// <summary>
		///报损报溢、固定资产出入库存货处理模板
		/// 以收发类别来分类
		/// 主要用于成本结转单据
		/// </summary>
		/// <param name="bill"></param>
		/// <param name="type"></param>
		/// <param name="config"></param>
		/// <param name="atypeList"></param>
		/// <param name="dbConfig"></param>
		public static void ItemInOrOutProcess(BaseCostBill bill, int type, LineConfig config, List<LineConfig> atypeList, LineDbConfig dbConfig)
		{
			// type 1 uses the acoutid column and 2 uses acinid.
			string typeColumn = string.Empty;
			if (type == 1)
				typeColumn = "acoutid";
			else if (type == 2)
				typeColumn = "acinid";

			foreach (var item in atypeList)
			{
				string selectText = string.Empty;
				string fromText = string.Empty;
				string whereText = string.Empty;
				string groupbyText = string.Empty;
				config.Aid = item.Aid;
				if (config.CheckStype && item.CheckStype)
				{
					selectText += " main.sid ,";
					groupbyText += " main.sid ,";
				}
				if (config.CheckEmployee && item.CheckEmployee)
				{
					selectText += " main.eid ,";
					groupbyText += " main.eid ,";
				}
				if (config.CheckDepartment && item.CheckDepartment)
				{
					selectText += " main.did ,";
					groupbyText += " main.did ,";
				}
				if (config.CheckBtype && item.CheckBtype)
				{
					selectText += " main.bid ,";
					groupbyText += " main.bid ,";
				}
				// No product or quantity branch exists here, so rows are split only by sid, eid,
				// did and bid.
				selectText += " SUM( " + dbConfig.SqlText + " ) AS total ";
				// The account filter sits in the JOIN condition on Sys_OtherInOutType. Header and
				// detail tables always come from the bill, and dbConfig table names are ignored.
				fromText = fromText + bill.indexTableName + "  main JOIN " + bill.detailTableName + @" detail  
                  ON detail.BillNumberId = main.BillNumberId AND detail.BillType = main.BillType
                  JOIN Sys_OtherInOutType pk ON  main.OtherInOutType = pk.ID AND pk."+ typeColumn+" = "+item.Aid;
				whereText += string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType = {2}  AND main.Draft = 0 AND main.RedWord = 0  ", bill.billDataStart, bill.billDataEnd, bill.billType);
				var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2} {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
				bill.AddDetailLine(config, list);
			}
		}

		/// <summary>
		/// 盘点存货科目类型计算模板
		/// 同一科目下分存货科目
		/// 主要用于成本结转单据
		/// </summary>
		/// <param name="bill"></param>
		/// <param name="config"></param>
		/// <param name="atypeList"></param>
		public static void ItemPtypeStockAtuoProcessForAllotAcceptBill(BaseCostBill bill,  LineConfig config, List<LineConfig> atypeList)
		{
		
			// Reads Main_InOutStockTable on its own, so header, product and cost columns all come
			// from that one row source.
			foreach (var item in atypeList)
			{
				string selectText = string.Empty;
				string fromText = string.Empty;
				string whereText = string.Empty;
				string groupbyText = string.Empty;
				config.Aid = item.Aid;
				if (config.CheckStype && item.CheckStype)
				{
					selectText += " main.sid ,";
					groupbyText += " main.sid ,";
				}
				if (config.CheckEmployee && item.CheckEmployee)
				{
					selectText += " main.eid ,";
					groupbyText += " main.eid ,";
				}
				if (config.CheckDepartment && item.CheckDepartment)
				{
					selectText += " main.did ,";
					groupbyText += " main.did ,";
				}
				// No bid branch exists in this method, so it never groups by main.bid, whatever
				// CheckBtype says.
				if (config.CheckPtype && item.CheckPtype)
				{
					selectText += " main.PID   ,";
					groupbyText += " main.pid ,";
				}
				if (config.ValidQty && item.ValidQty)
				{
					selectText += " SUM( main.qty ) AS qty ,";
				}
				// The amount is fixed to the negated CostTotal and does not depend on any config.
				selectText += string.Format(" SUM( -CostTotal ) AS total ");
				// Only products whose stock type has accountitemid equal to item.Aid are counted.
				fromText = fromText + " Main_InOutStockTable main  JOIN dbo.Bas_PType p ON main.PID = p.PID JOIN Bas_ptypestocktype pk ON p.stocktypeid = pk.id AND pk.accountitemid = "+item.Aid;
				// Bill types are fixed to 21 and 17 rather than bill.billType, and no Draft test
				// is applied; only red-word rows are excluded.
				whereText += string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType  IN (21,17) AND  main.RedWord = 0 ", bill.billDataStart, bill.billDataEnd);
				var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2}  {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
				bill.AddDetailLine(config, list);
			}
		}


		/// <summary>
		/// 盘点人工选择模板
		/// </summary>
		/// <param name="bill"></param>
		/// <param name="config"></param>
		/// <param name="atype"></param>
		public static void ItemManuaSelectionProcessForAllotAcceptBill(BaseCostBill bill, LineConfig config, LineDbConfig atype)
		{
			// The single template item is looked up by atype.UserCode, as in ProcessForTowTable.
			var lineConfig = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[atype.UserCode]);
		
			string selectText = string.Empty;
			string fromText = string.Empty;
			string whereText = string.Empty;
			string groupbyText = string.Empty;
			config.Aid = lineConfig.Aid;
			if (config.CheckStype && lineConfig.CheckStype)
			{
				selectText += " main.sid ,";
				groupbyText += " main.sid ,";
			}
			if (config.CheckEmployee && lineConfig.CheckEmployee)
			{
				selectText += " main.eid ,";
				groupbyText += " main.eid ,";
			}
			if (config.CheckDepartment && lineConfig.CheckDepartment)
			{
				selectText += " main.did ,";
				groupbyText += " main.did ,";
			}
			if (config.CheckBtype && lineConfig.CheckBtype)
			{
				selectText += " main.bid ,";
				groupbyText += " main.bid ,";
			}
			if (config.CheckPtype && lineConfig.CheckPtype)
			{
				selectText += " main.pid ,";
				groupbyText += " main.pid ,";
			}
			if (config.ValidQty && lineConfig.ValidQty)
			{
				selectText += " SUM( main.qty ) AS qty ,";
			}
			selectText += " SUM( " + atype.SqlText + " ) AS total ";
			// Only the bill's header table is queried, with no detail join, so pid and qty are
			// read from header rows.
			fromText = fromText + bill.indexTableName + "  main ";
			// Same fixed bill types and missing Draft test as in the method above.
			whereText += string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType  IN (21,17) AND  main.RedWord = 0 ", bill.billDataStart, bill.billDataEnd);
			var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2} {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
			bill.AddDetailLine(config, list);
		}

		/// <summary>
		/// 业务类型存货科目汇总取数逻辑,
		/// 同一科目下分存货科目
		/// 主要用于成本结转单据
		/// </summary>
		/// <param name="bill"></param>
		/// <param name="config"></param>
		/// <param name="atypeList"></param>
		/// <param name="dbConfig"></param>
		public static void ItemBusinessTypeProcess(BaseCostBill bill, LineConfig config, List<LineConfig> atypeList, LineDbConfig dbConfig)
		{
			// One query per account item, with config.Aid overwritten each pass as in the other
			// list-based methods.
			foreach (var item in atypeList)
			{
				string selectText = string.Empty;
				string fromText = string.Empty;
				string whereText = string.Empty;
				string groupbyText = string.Empty;
				config.Aid = item.Aid;
				if (config.CheckStype && item.CheckStype)
				{
					selectText += " main.sid ,";
					groupbyText += " main.sid ,";
				}
				if (config.CheckEmployee && item.CheckEmployee)
				{
					selectText += " main.eid ,";
					groupbyText += " main.eid ,";
				}
				if (config.CheckDepartment && item.CheckDepartment)
				{
					selectText += " main.did ,";
					groupbyText += " main.did ,";
				}
				if (config.CheckBtype && item.CheckBtype)
				{
					selectText += " main.bid ,";
					groupbyText += " main.bid ,";
				}
				if (config.CheckPtype && item.CheckPtype)
				{
					selectText += "detail.pid ,";
					groupbyText += " detail.pid ,";
				}
				if (config.ValidQty && item.ValidQty)
				{
					selectText += " SUM( detail.qty ) AS qty ,";
				}
				selectText += " SUM( " + dbConfig.SqlText + " ) AS total ";
				// Bills are linked to Sys_BusinessType through main.OtherInOutType, and only
				// business types whose ACID equals item.Aid are kept, since the join is inner.
				fromText = fromText + (dbConfig.mainTableName ?? bill.indexTableName) + "  main JOIN " + (dbConfig.detailTableName ?? bill.detailTableName) + @" detail  
                  ON detail.BillNumberId = main.BillNumberId AND detail.BillType = main.BillType
                  JOIN Sys_BusinessType pk ON  main.OtherInOutType = pk.ID AND pk.ACID = " + item.Aid;
				
				whereText += string.Format(" main.BillDate >= '{0}' AND main.BillDate <= '{1}' AND main.BillType = {2}  AND main.Draft = 0 AND main.RedWord = 0  ", bill.billDataStart, bill.billDataEnd, bill.billType);

				var list = DbManger.SqlQueryable<LineData>(string.Format(" SELECT {0} FROM {1} WHERE {2} {3}", selectText, fromText, whereText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(0, groupbyText.Length - 1) : string.Empty)).ToList();
				bill.AddDetailLine(config, list);
			}
		}


		/// <summary>
		/// 已传入表的金额来处理模板
		/// </summary>
		/// <param name="bill">单据业务类</param>
		/// <param name="config">模板明细配置</param>
		/// <param name="dbConfig"></param>
		public static void ProcessForCompletionAcceptBill(BaseCostBill bill, LineConfig config, LineDbConfig dbConfig)
		{
			// Single template item looked up by dbConfig.UserCode.
			var lineConfig = ObjectMapper.Mapping<LineConfig>(bill.templateItemsDic[dbConfig.UserCode]);
			
			string selectText = string.Empty;
			string groupbyText = string.Empty;
			config.Aid = lineConfig.Aid;
			// Here the comma is written before each grouping column, so Substring(1) removes the
			// leading one: ',a.sid , a.eid ' becomes 'a.sid , a.eid '. Only sid, eid and did can
			// be grouped.
			if (config.CheckStype && lineConfig.CheckStype)
			{
				selectText += " a.sid ,";
				groupbyText += ",a.sid ";
			}
			if (config.CheckEmployee && lineConfig.CheckEmployee)
			{
				selectText += " a.eid ,";
				groupbyText += ", a.eid ";
			}
			if (config.CheckDepartment && lineConfig.CheckDepartment)
			{
				selectText += " a.did ,";
				groupbyText += ",a.did ";
			}

			// The same column list and GROUP BY appear in both inner queries and again outside.
			// Each branch is summed per dimension first, and the outer query then adds the two
			// branches together. Both branches count BillType 705 rows from Bill_SelfMadeIndex
			// with RedWord and Draft at zero, and BETWEEN includes both end dates. With no
			// dimensions, each branch and the outer query return one row.
			var list = DbManger.SqlQueryable<LineData>(string.Format(@" SELECT {0} SUM(a.Total) AS Total  FROM (
                SELECT  {0} SUM(a.CostTotal) AS Total 
                FROM Main_InOutStockTable A
                INNER JOIN Bill_SelfMadeIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType=B.BillType
                WHERE A.BillType=705  AND B.RedWord=0 AND B.Draft=0 AND B.BillDate BETWEEN '{2}' AND '{3}'
                {1}
                UNION ALL
                SELECT  {0} SUM(a.CostTotal) AS Total
                FROM Main_InOutStockTable_WorkShop a 
                JOIN dbo.Bill_SelfMadeIndex  t2 ON a.BillNumberId = t2.BillNumberId AND a.BillType=T2.BillType
                WHERE  T2.BillType=705 AND t2.RedWord=0 AND t2.Draft=0 AND t2.BillDate BETWEEN '{2}' AND '{3}'
                {1}  ) a   {1} ", selectText, groupbyText.Length > 1 ? " GROUP BY " + groupbyText.Substring(1) : string.Empty, bill.billDataStart, bill.billDataEnd)).ToList();
			// Adds the combined totals as lines for the template item's account.
			bill.AddDetailLine(config, list);
		}
	}
}

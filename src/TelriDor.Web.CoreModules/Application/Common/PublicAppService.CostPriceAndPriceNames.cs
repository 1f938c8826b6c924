/*
 * Provides several database lookups and one delete for a partial service class, each opening its
 * own context or reusing one passed by the caller. Cost price and the print-bill delete use the
 * injected `_dbConnectionFacotry`; the column and price-name queries resolve a factory from
 * `IocInstance` instead. `GetBillDiyColumns` first calls `GetGridType` to turn a config id into a
 * grid key for its join. The price-name methods share one pattern: they dispose the context only
 * when they created it, so a caller's context and transaction stay usable afterwards.
 */
using Galbenia.Web.Script;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web;

namespace TelriDor.Web.CoreModules.Application.Common
{
	public partial class PublicAppService : IPublicAppService, ITransientDependency
	{
		/// <summary>
		/// Returns the stored cost price only when exactly one stock row with positive qty matches
		/// all seven keys; no match or several matches both yield -1. For example, two batches with
		/// qty &gt; 0 and the same keys return -1, not either price.
		/// </summary>
		public decimal GetCostPrice(int pid, int kid, int cargoid, int itemid, string goodsnumber, string producedate, string validdate)
		{
			using (DbContext dbcontext = _dbConnectionFacotry.Create())
			{
				// Each parameter name must match a placeholder in the query text below.
				var dp = new SqlDbParameters();
				dp.Add("@PID", pid);
				dp.Add("@KID", kid);
				dp.Add("@CargoID", cargoid);
				dp.Add("@ItemID", itemid);
				dp.Add("@GoodsNumber", goodsnumber);
				dp.Add("@ProduceDate", producedate);
				dp.Add("@ValidDate", validdate);

				var costpricelist = dbcontext
					.Select(@" 
		        SELECT CostPrice FROM dbo.Main_GoodsStocks_Qty WHERE PID = @PID AND KID = @KID AND CargoID=@CargoID AND ItemID = @ItemID AND GoodsNumber = @GoodsNumber
		        AND ProduceDate = @ProduceDate AND ValidDate = @ValidDate and qty>0", dp).ToList();
				var resultcostprice = 0.00m;
				// The count is checked before the row is read, so an ambiguous match never picks
				// an arbitrary row.
				if (costpricelist != null && costpricelist.Count() == 1)
				{
					// -1m is passed as the default for the column read, keeping the -1 meaning for
					// "no usable price".
					resultcostprice = costpricelist.FirstOrDefault().GetValue("costprice", -1m);
				}
				else
				{
					resultcostprice = -1;
				}
				return resultcostprice;
			}
		}

		private class CreditCheck
		{
			public decimal Total { get; set; }
			/// <summary>
			/// `Credit` starts at -1, while `Total` starts at 0.
			/// </summary>
			public decimal Credit { get; set; } = -1;
		}

		/// <summary>
		/// Runs the table function for the current session's EID and returns only the first row
		/// whose usercode equals either of the two listed code forms.
		/// </summary>
		public Galbenia.Web.Script.IHashObject GetTranspositionCost()
		{
			using (DbContext dbContext = _dbConnectionFacotry.Create())
			{
				var sdp = new SqlDbParameters();
				sdp.Add("@OPID", SessionManager.EID);
			
				
				var sql = @"select * from dbo.F_AllTreeExpenseC(@OPID) where usercode = '044598' or usercode = '44598'";

				return dbContext.SelectFirstRow(sql, sdp);
			}
		}

		/// <summary>
		/// 获取单据表格列
		/// </summary>
		/// <param name="configid"></param>
		/// <param name="datatype"></param>
		/// <returns></returns>
		public Galbenia.Web.Script.HashObjectList GetBillDiyColumns(string configid, int datatype)
		{
			// This method resolves its context from the IoC container rather than from the
			// injected factory.
			using (DbContext dbContext =
				IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				// When `configid` is not one of the ids mapped by `GetGridType`, the grid key is
				// empty. The join then only matches grid config rows whose `KeyID` is empty or
				// null.
				var gridtype = GetGridType(configid);
				// A non-empty grid-config display name overrides the user-defined one.
				// `isnull(c.IsVisible,1)` keeps columns that have no grid config row at all.
				var sql = @"select case when ISNULL(c.DisplayName,'')<>'' then c.DisplayName else a.DisplayName end displayname,b.ColumnName,a.IsDisplay FROM  Sys_Column_UserDefine a 
                                inner join Sys_Column_DisplayName b
                                on a.ColumnID = b.ColumnID
                                left join Bill_GridConfig c on b.ColumnName = c.DataField and (c.KeyID = @gridtype or c.KeyID = '' or c.KeyID is null)
                                where a.ConfigModuleID = @configid and a.DataTypeID = @datatype and b.IsBillUserDefined = 1 and b.IsUserDefined = 1 and isnull(c.IsVisible,1) in (1,-1)
                                ";
				var sdp = new SqlDbParameters();
				sdp.Add("@configid", configid);
				sdp.Add("@datatype", datatype);
                sdp.Add("@gridtype", gridtype);
                var obj = dbContext.Select(sql, sdp);
				// The `as` cast returns null if `Select` yields a different collection type.
				return obj as HashObjectList;
			}
		}

        /// <summary>
        /// 得到grid组件名称
        /// </summary>
        /// <param name="gridid"></param>
        public string GetGridType(string gridid)
        {
            var gridname = "";
            //销售开票
            if (gridid == "118")
            {
                gridname = "SALE_VCHTYPE_0_gridout_118";
            }  //采购开票
            else if (gridid == "134")
            {
                gridname = "BUY_VCHTYPE_0_gridin_134";
            }
            //生产开票
            else if (gridid == "226")
            {
                gridname = "PACKET_VCHTYPE_0_gridin_226";
            }
            //运费分享
            else if (gridid == "229")
            {
                gridname = "BUYSHAREFEEBILL_VCHTYPE_0_gridptype_229";
            }
            //运费分享
            else if (gridid == "230")
            {
                gridname = "SALESHAREFEEBILL_VCHTYPE_0_gridptype_230";
            }
            return gridname;
        }

        /// <summary>
        ///客户等获取所有的系统价格名称
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public HashObjectList GetPriceNameAll(DbContext db = null)
        {
            // Ownership is captured before `db` is reassigned. After that point `db` is never
            // null, so this flag is the only record of who must dispose it.
            bool ownsDb = db == null;
            if (db == null)
            {
                db = IocInstance.Resolve<IDbContextFactory>("").Create();
            }
            string sql = @"select Id,FiledName,DefaultName,SetName,LimitValue from Bas_PriceNameSet";
            // Passing `db.Transaction` lets the read run inside any transaction the caller already
            // has open on the shared context.
            var obj = db.Select(sql, null, db.Transaction);
            // The context is disposed here only when it was created by this method.
            if (ownsDb) db.Dispose();
            return obj as HashObjectList;
        }


        /// <summary>
        /// 根据FiledName字段获取系统价格名称
        /// </summary>
        /// <param name="filedNames">字段集合</param>
        /// <returns></returns>
        public HashObjectList GetPriceNameByFiledName(List<string> filedNames, DbContext db = null)
        {
            bool ownsDb = db == null;
            if (db == null)
            {
                db = IocInstance.Resolve<IDbContextFactory>("").Create();
            }
            // The whole list is bound to one parameter for the `IN` clause.
            string sql = @"select Id,FiledName,DefaultName,SetName,LimitValue from Bas_PriceNameSet where FiledName in @filedNames";
            var dp = new SqlDbParameters();
            dp.Add("@filedNames", filedNames);
            // As in GetPriceNameAll, a passed-in context is left open after this query.
            var obj = db.Select(sql, dp, db.Transaction);
            if (ownsDb) db.Dispose();
            return obj as HashObjectList;
        }


        /// <summary>
        /// 根据ID获取系统价格名称
        /// </summary>
        /// <param name="ids">id集合</param>
        /// <returns></returns>
        public HashObjectList GetPriceNameById(List<string> ids, DbContext db = null)
        {
            // Follows the same ownership pattern as the other price-name lookups: it creates and
            // disposes a context only when none is supplied.
            bool ownsDb = db == null;
            if (db == null)
            {
                db = IocInstance.Resolve<IDbContextFactory>("").Create();
            }
            string sql = @"select Id,FiledName,DefaultName,SetName,LimitValue from Bas_PriceNameSet where Id in @Id";
            var dp = new SqlDbParameters();
            // The id list is expanded into the IN clause, and a passed-in context is left open
            // below.
            dp.Add("@Id", ids);
            var obj = db.Select(sql, dp, db.Transaction);
            if (ownsDb) db.Dispose();
            return obj as HashObjectList;
        }






        /// <summary>
        /// 删除打印联单据
        /// </summary>
        /// <param name="billguid">billguid</param>
        /// <returns>影响行数</returns>
        public int deletePrintBill(string billguid)
		{
			using (DbContext dbContext = _dbConnectionFacotry.Create())
			{
              
                //删除单据中的数据
                var dp = new SqlDbParameters();
				dp.Add("@billguid", billguid);

				int count = dbContext.Execute(@"delete from  Bill_SES WHERE billguid=@billguid and billnumberid = -1", dp);

				return count;
			}
		}

	}
}

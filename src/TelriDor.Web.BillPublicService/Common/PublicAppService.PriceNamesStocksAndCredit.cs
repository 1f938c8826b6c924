/*
 * Reads and checks billing data for a partial PublicAppService: price-name settings, stock lists
 * and negative-stock flags, customer credit use, department lookup, bill-code config triggers,
 * product units and entry codes. Most methods open their own connection from _dbConnectionFacotry
 * inside a using block, so nothing stays open between calls. GetPriceNameById can instead join a
 * context and transaction the caller passes in. The private helpers hold no state between calls
 * except PriceSourceDic, which InitPriceSourceDic fills once and later reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using TelriDor.PushMessageSDK;

using System.Web;
using Newtonsoft.Json;

namespace TelriDor.Web.BillPublicService.Common
{
	public partial class PublicAppService : IPublicAppService, ITransientDependency
	{
		/// <summary>
		/// Returns the Bas_PriceNameSet rows whose Id is in ids; the result is null if the select
		/// does not yield a HashObjectList.
		/// </summary>
		public HashObjectList GetPriceNameById(List<string> ids, IDbContext db = null)
		{
			// A context is created when none is passed; only a context created here is disposed
			// below, and a context the caller passed in is left open.
			var ownsDb = db == null;
			if (db == null)
			{
				db = IocInstance.Resolve<IDbContextFactory>("").Create();
			}
			var sqlcmd = @"select Id,FiledName,DefaultName,SetName,LimitValue from Bas_PriceNameSet where Id in (select a from dbo.f_split(@Id,','))";
			SqlDbParameters paras = new SqlDbParameters();
			// The ids travel as one comma-joined string, which dbo.f_split breaks apart in SQL;
			// for example ["3","7"] becomes "3,7".
			paras.Add("@Id", string.Join(",", ids));
			// Passing db.Transaction lets the read see uncommitted work of a caller-supplied
			// context.
			var obj = db.Select(sqlcmd, paras, db.Transaction);
			if (ownsDb)
				db.Dispose();
			return obj as HashObjectList;
		}

        /// <summary>
        /// Deletes only the Bill_SES rows for this billguid whose billnumberid is -1, and returns
        /// the affected row count, 0 when none match.
        /// </summary>
        public int deletePrintBill(String billguid)
        {
            using (var connection = _dbConnectionFacotry.Create())
            {
                SqlDbParameters parm = new SqlDbParameters();
                parm.Add("@billguid", billguid);
                int result = connection.Execute(@"delete from  Bill_SES WHERE billguid=@billguid and billnumberid = -1",
                    parm);
                return result;
            }
        }

        public Galbenia.Web.Script.IHashObjectList GetStockList()
        {
            using (var connection = this._dbConnectionFacotry.Create())
            {
                // Takes no filter, so every stock type comes back, with id and fullname aliased to
                // stocktypeid and stocktypename.
                var sqlcmd = @"select pst.id as stocktypeid,pst.fullname as stocktypename,pst.type from Bas_ptypestocktype pst ";
                var result = connection.Select( sqlcmd) as Galbenia.Web.Script.IHashObjectList;
                return result;
            }
        }


        /// <summary>
        /// When no Bas_Stock row has this KID, FirstOrDefault yields false, so an unknown stock
        /// counts as not allowing negative stock.
        /// </summary>
        public bool GetStockAllowNegativeStock(int kid)
        {
            string sqlcmd = @"SELECT  k.AllowNegativeStock
                                FROM Bas_Stock k                                 
                            WHERE k.KID = @kid;";
            using (var connection = this._dbConnectionFacotry.Create())
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@kid", kid);

                var result = connection.Query<bool>(sqlcmd, paras);
                var strType = result.FirstOrDefault();
                return strType;
            }

        }

        /// <summary>
        /// The Count check makes this a one-time fill, so repeated calls do not hit duplicate-key
        /// errors from Add; codes run from 1 to 26.
        /// </summary>
        private void InitPriceSourceDic()
        {
            if (PriceSourceDic.Count == 0)
            {
                PriceSourceDic.Add(1, "来自订单调入");
                PriceSourceDic.Add(2, "预设进价1");
                PriceSourceDic.Add(3, "预设进价2");
                PriceSourceDic.Add(4, "预设进价3");
                PriceSourceDic.Add(5, "预设进价4");
                PriceSourceDic.Add(6, "预设进价5");
                PriceSourceDic.Add(7, "最高进价");
                PriceSourceDic.Add(8, "预设售价1");
                PriceSourceDic.Add(9, "预设售价2");
                PriceSourceDic.Add(10, "预设售价3");
                PriceSourceDic.Add(11, "预设售价4");
                PriceSourceDic.Add(12, "预设售价5");
                PriceSourceDic.Add(13, "预设售价6");
                PriceSourceDic.Add(14, "预设售价7");
                PriceSourceDic.Add(15, "预设售价8");
                PriceSourceDic.Add(16, "预设售价9");
                PriceSourceDic.Add(17, "预设售价10");
                PriceSourceDic.Add(18, "零售价");
                PriceSourceDic.Add(19, "最高售价");
                PriceSourceDic.Add(20, "最低售价");
                PriceSourceDic.Add(21, "手工录入");
                PriceSourceDic.Add(22, "通过单据复制");
                PriceSourceDic.Add(23, "excel数据导入");
                PriceSourceDic.Add(24, "整单折让");
                PriceSourceDic.Add(25, "促销");
                PriceSourceDic.Add(26, "最近价跟踪");
            }
        }


		/// <summary>
		/// 根据gridid返回表格类型
		/// </summary>
		/// <param name="gridid">表格id</param>
		/// <returns></returns>
		private string GetGridType(string gridid)
		{
			// Any gridid other than the five listed returns this empty string.
			var gridtype = "";
			if (gridid == "118")
			{
				gridtype = "SALE_VCHTYPE_0_gridout_118";
			}
			else if (gridid == "134")
			{
				gridtype = "BUY_VCHTYPE_0_gridin_134";
			}
			else if (gridid == "226")
			{
				gridtype = "PACKET_VCHTYPE_0_gridin_226";
			}
			else if (gridid == "229")
			{
				gridtype = "BUYSHAREFEEBILL_VCHTYPE_0_gridptype_229";
			}
			else if (gridid == "230")
			{
				gridtype = "SALESHAREFEEBILL_VCHTYPE_0_gridptype_230";
			}
			return gridtype;

		}

        /// <summary>
        /// 校验信誉额度
        /// </summary>
        /// <param name="bid">往来单位</param>
        /// <param name="sid">业务员</param>
        /// <returns>true=超额，false=未超</returns>
        private bool JudgeCredit(int bid, int sid)
	    {
                // The balance is receivables minus prepaid receivables minus payables plus prepaid
                // payables, summed over both the plain and the "00" column sets for this customer
                // and salesperson.
                string strSql = @"SELECT
                         SUM(   isnull(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0) +
                            isnull(ARTotal00,0)  -isnull(PreARTotal00,0)-isnull(APTotal00,0)+isnull(PreAPTotal00,0)) as total
                            ,MAX(b.credit) AS  credit
                            from Main_BType_ARAPTotal  a
                            right join  Bas_Btype_Credit b on a.bid=b.bid and a.sid=b.sid where b.credit is not null and b.bid=@bid and b.sid=@sid
                            ";
                // With IniCanModify set to "1", the "00" columns are left out of the total.
                if (UserConfigSetting.IniCanModify == "1")
                {
                    const string sql = @"SELECT  SUM(ISNULL(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0))  AS total
                                           ,MAX(b.credit) AS  credit
                                FROM Main_BType_ARAPTotal  a
                                RIGHT JOIN   Bas_Btype_Credit b on a.bid=b.bid and a.[sid]=b.[sid]
                                WHERE b.credit is not null and b.bid=@bid and b.sid=@sid ";
                    strSql = sql;
                   
                }
                using (var connection = this._dbConnectionFacotry.Create())
                {
                    var result = connection.Query<CreditCheck>(strSql, new { bid, sid });
                    var obj = result.FirstOrDefault()?? new CreditCheck();
                    // A credit limit of zero or less means no limit, so it never counts as
                    // exceeded.
                    if (obj.Credit <= 0)
                        return false;
                    // Example: total 1200 with credit 1000 returns true; total 800 returns false.
                    return obj.Total > obj.Credit;
                    
                }

            }

		/// <summary>
		/// Fills DID and DFullName on the dto passed in and returns the same object; an EID with no
		/// employee or department row leaves it unchanged.
		/// </summary>
		private BillHeaderDto getDInfoByEID(BillHeaderDto dto)
		{
			
			using (var connection = this._dbConnectionFacotry.Create())
			{
				var sqlcmd = @"SELECT d.did,d.FullName FROM dbo.Bas_Employee e INNER JOIN dbo.Bas_Department d ON d.DID = e.DID where e.eid=@eid";
				SqlDbParameters spara = new SqlDbParameters();
				spara.Add("@eid", dto.EID);
				var result = connection.Query(sqlcmd, spara).FirstOrDefault();
				if (result == null) { return dto; }
				dto.DID = (int)result.did;
				dto.DFullName = result.FullName;
			}
			return dto;

		}

        private bool IfReGetBillCode(int billtype, string triggerName)
        {
            string strSql;

            // For the "分支机构" trigger with IfSType on, a new code is always needed; with IfSType
            // off it falls through to the config match below.
            if (triggerName == "分支机构"&&UserConfigSetting.IfSType)
                return true;
           
            strSql = @"SELECT * FROM Sys_CodeConfig WHERE billtype=@billtype";
            using (var connection = this._dbConnectionFacotry.Create())
            {
                var result = connection.Query(strSql, new {billtype});
                //获取历史触发器
                var histriggerArr =
                    (triggerName ?? string.Empty).Split(new[] { '|' }).Where(item => !string.IsNullOrEmpty(item));
                HashSet<string> arrSets = new HashSet<string>(histriggerArr);
                // Every string column of every Sys_CodeConfig row for this billtype is compared,
                // so a match in any column returns true.
                foreach (var item in result)
                {
                    foreach (var item1 in item)
                    {
                        if (item1.Value != null && item1.Value.GetType() == typeof(string))
                        {
                            if (arrSets.Contains(item1.Value))
                            {
                                return true;
                            }
                        }
                    }
                }

                // No rows, or no matching value, means the bill code is kept.
                return false;


            }

        }
		/// <summary>
		/// 通过商品ID获取商品的一些属性（主要包括以下属性）
		/// IsService		是否服务商品0或者1，
		/// IfUseGoodsNum	是否支持购物车商品数量，
		/// ItemTypeid	商品类型10,
		/// ItemTypeName	商品类型名称：现货经营、个人定制、委托代销
		/// IfSerial		是否带有序列号0或者1，
		/// IfUseGroupPrice	是否调用影响组合商品价格的接口100,
		/// costingMethod，成本计价方法
		/// </summary>
		/// <param name="pid">商品id</param>
		/// <returns></returns>
		private IHashObjectList GetPtype(int pid)
		{
			// The left joins yield one row per assist-unit row, or a single row with null unit
			// columns when the product has none.
			using (var db = this._dbConnectionFacotry.Create())
			{
				SqlDbParameters ptypeParas = new SqlDbParameters();
				ptypeParas.Add("@pid", pid);

				// EntryCode joins that unit's entry codes with ';', and STUFF drops the leading
				// separator, so codes X and Y give "X;Y".
				string ptypeSql = @"select IsService,IfUseGoodsNum,ItemTypeid,IfSerial,costingMethod,
(SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                                    WHERE PID=@pid  AND UId=b.UId
                                    FOR XML PATH('')),1,1,'')
                                ) 
                     EntryCode,c.FullName,b.UnitRate,b.UId,ratetype from Bas_PType a 
                 left join Bas_PType_Unit_Assist b on a.PID=b.PID left join Bas_PType_Unit c on c.UId = b.UId where a.PID =  @pid";
				var result = db.Select(ptypeSql, ptypeParas) as Galbenia.Web.Script.IHashObjectList;
				return result;
			}

		}

		private List<Assistant> GetAssistant(int pid)
		{
			using (var db = this._dbConnectionFacotry.Create())
			{
                SqlDbParameters ptypeParas = new SqlDbParameters();
				ptypeParas.Add("@pid", pid);
				var sql = @"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        where au.pid =@pid 
                        ORDER BY AU.PID,AU.UnitRate";
				// Rows come sorted by UnitRate ascending within the product.
				var result = db.Query<Assistant>(sql, ptypeParas, null, false).ToList();
				return result;
			}
		}
		/// <summary>
		/// 检查单据信息是否允许录入
		/// </summary>
		/// <param name="billType"></param>
		/// <param name="InputOption"></param>
		/// <param name="OutputOption"></param>
		/// <returns></returns>
		private string CheckBillInfo(BillType billType, int InputOption = 2, int OutputOption = 4)
		{
			// With no options given, this passes 2 and 4 through to BillSettings and returns its
			// text unchanged.
			return billType.BillSettings(InputOption, OutputOption);
		}



	}
}

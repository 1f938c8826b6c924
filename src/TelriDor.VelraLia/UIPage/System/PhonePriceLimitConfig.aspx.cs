/*
 * Edits the price-type permissions one operator holds in Wlt_Sys_PriceLimit, for either the Buy
 * side or the Sale side. Initialize fills the page context with the heading, the two sides, the
 * Buy list with per-type checked flags, and two "holds everything" flags. GetPriceLimitList
 * returns one row per enabled type with a PriceValue bit, plus a synthetic AllBuy or AllSale row.
 * Save adds checked types, removes unchecked ones and mirrors RetailPrice under side-specific
 * alias names. When IsAll is set, Save then copies the operator's rows to other app operators.
 * CheckSelectAll grants or removes every type at once.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using TelriDor.VelraLia.UIPage.Other;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.System 
{
    // CodeBehind类
    public class PhonePriceLimitConfig : ParamsPagerController<PhonePriceLimitPageParam>
    {
        #region 重载PageController的初始化函数
        //初始化函数
        public override void Initialize()
        {
            base.Initialize();
            // The batch heading appears only when IsAll is exactly 1, but Save and CheckSelectAll
            // treat any nonzero IsAll as batch mode.
            this.Context["text"] = pageParams.IsAll == 1 ? "设置所筛选操作员的价格权限" : string.Format("设置操作员【{0}】的价格权限", pageParams.FullName); ;
            this.Context["priceType"] = GetPriceLimitType();
            // The page opens on the Buy side, so priceid and pricetype below repeat the first
            // entry of GetPriceLimitType.
            this.Context["priceLimitList"] = GetPriceLimitList("Buy", pageParams.EID);
            this.Context["priceid"] = "Buy";
            this.Context["pricetype"] = "预设进价";
            this.Context["eid"] = pageParams.EID;
            this.Context["isall"] = pageParams.IsAll;
            // This flag covers enabled types on both sides together, unlike the per-side AllBuy
            // and AllSale rows from GetPriceLimitList.
            this.Context["checkedselectall"] = CheckedSelectAll(pageParams.EID);
            // This flag compares every Sale type, including disabled ones, so it can differ from
            // the AllSale row, which counts only enabled types.
            this.Context["otheritemallchecked"] = ItemSelect(pageParams.EID, "Sale");
        }
        #endregion

        //进销存默认价格列表
        [WebMethod]
        public DataTable GetPriceLimitList(string SaleOrBuy, string EID)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dtTable = new DataTable();
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SaleOrBuy", SaleOrBuy);
                parameters.Add("@EID", EID);
                string OtherSql = " DECLARE @BasCount INT=0,@LimitCount INT=0; ";
                // Any value other than "Buy" takes the Sale branch, so the synthetic row is
                // AllSale even for an unexpected side. The main query still filters by the value
                // actually passed.
                if (SaleOrBuy == "Buy")
                {
                    // The synthetic row has SysID 0, so ORDER BY SysID sorts it before rows with
                    // positive ids. Its PriceValue is true when @BasCount <= @LimitCount. For
                    // example, 4 enabled Buy types and 4 matching limit rows give true, and 3 rows
                    // give false. With no enabled types, 0 <= 0 also gives true.
                    OtherSql = string.Format(@"  UNION ALL
                                                 SELECT    0, 'AllBuy', '预设进价', 'Buy', '1', 0 ,CASE WHEN  @BasCount<=@LimitCount THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END ");
                }
                else
                {
                    OtherSql = string.Format(@"  UNION ALL
                                                 SELECT    0, 'AllSale', '预设售价', 'Sale', '1', 0,CASE WHEN  @BasCount<=@LimitCount THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END  ");
                }
                // The first count takes the enabled types on this side. The second counts the
                // operator's limit rows whose type is enabled, and its WHERE on WBP.IsUsed drops
                // rows that have no matching type. The inner select renames RetailPrice to
                // BuyRetailPrice or SaleRetailPrice so that each side has a distinct key, while
                // the join still matches the stored name. PriceValue is true when a limit row
                // exists. The {0} row is placed inside the derived table so that it is sorted
                // along with the real rows.
                string sql = string.Format(
                                          @"DECLARE @BasCount INT=0,@LimitCount INT=0;
                                                SELECT @BasCount=COUNT(*) FROM dbo.Wlt_Bas_PriceType WBP WHERE WBP.IsUsed='1' AND WBP.SaleOrBuy=@SaleOrBuy ;
                                                SELECT @LimitCount=COUNT(WSP.SysID) FROM Wlt_Sys_PriceLimit WSP 
                                                LEFT JOIN Wlt_Bas_PriceType WBP ON WBP.PriceType = WSP.PriceType AND WBP.SaleOrBuy = WSP.SaleOrBuy
                                                WHERE WSP.LoginID=@EID AND WSP.SaleOrBuy = @SaleOrBuy AND WBP.IsUsed = '1' ;
                                                SELECT  T.SysID, T.PriceType, T.PriceName, T.SaleOrBuy, T.IsUsed, T.isDiscount,T.PriceValue
                                                FROM    ( 
		                                                    SELECT    WBP.SysID, CASE WHEN WBP.PriceType='RetailPrice' AND WBP.SaleOrBuy='Buy' THEN 'BuyRetailPrice' 
		                                                                                WHEN WBP.PriceType='RetailPrice' AND WBP.SaleOrBuy='Sale' THEN 'SaleRetailPrice' 
		                                                                                ELSE WBP.PriceType 
		                                                                        END PriceType, WBP.PriceName, WBP.SaleOrBuy, WBP.IsUsed,WBP.isDiscount,
                                                                      CASE WHEN ISNULL(WSPL.PriceType,'')='' THEN CAST(0 AS BIT) ELSE CAST(1 AS BIT) END PriceValue
                                                            FROM      dbo.Wlt_Bas_PriceType WBP 
                                                            LEFT JOIN dbo.Wlt_Sys_PriceLimit WSPL ON WSPL.PriceType = WBP.PriceType AND WSPL.LoginID=@EID AND WBP.SaleOrBuy = WSPL.SaleOrBuy
                                                            WHERE     WBP.SaleOrBuy = @SaleOrBuy AND WBP.IsUsed = '1'
                                                            {0}
                                                        ) T
                                                ORDER BY T.SysID;   ", OtherSql);
                // @SaleOrBuy and @EID are bound as parameters, and the whole batch returns only
                // the final SELECT's rows.
                dtTable = dc.QueryDataTable(sql, parameters, null);
                return dtTable;
            }
        }

        [WebMethod]
        public bool Save(PhonePriceLimitConfigEntity data)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The checked names are gathered into a quoted list such as
                    // ('','Buy1','BuyRetailPrice'). The leading '' keeps the list well formed when
                    // nothing is checked. Because each name is wrapped in quotes, the Contains
                    // tests below match whole entries only. A null array throws here and is
                    // rethrown by the catch.
                    string LimitCheckedstr = "";
                    foreach (string LimitChecked in data.LimitChecked)
                    {
                        LimitCheckedstr += ",'" + LimitChecked + "'";

                    }
                    LimitCheckedstr = "(''" + LimitCheckedstr + ")";
                    // The same quoted list is built for the unchecked names, and it is used below
                    // to detect the retail aliases being cleared.
                    string LimitUnCheckedstr = "";
                    foreach (string LimitUnChecked in data.LimitUnChecked)
                    {
                        LimitUnCheckedstr += ",'" + LimitUnChecked + "'";
                    }
                    LimitUnCheckedstr = "(''" + LimitUnCheckedstr + ")";
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@LimitChecked", LimitCheckedstr);
                    parameters.Add("@LimitUnChecked", LimitUnCheckedstr);
                    parameters.Add("@EID", data.EID);
                    // The raw arrays feed the IN @LimitCheckedList and IN @LimitUnCheckedList
                    // clauses of the general insert and delete.
                    parameters.Add("@LimitCheckedList", data.LimitChecked);
                    parameters.Add("@LimitUnCheckedList", data.LimitUnChecked);
                    // sql collects the extra RetailPrice statements and runs them in one Execute
                    // after the general insert and delete. The general insert adds each checked
                    // PriceType found in Wlt_Bas_PriceType that the operator does not already hold
                    // on that side; NOT EXISTS prevents duplicates.
                    string sql = "";
                    //勾上的插入操作员功能权限控制表
                    dc.Execute(string.Format(@" INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment,SaleOrBuy )
                                                    SELECT  @EID,WBP.PriceType,WBP.Comment,WBP.SaleOrBuy
                                                    FROM Wlt_Bas_PriceType WBP
                                                    WHERE WBP.PriceType IN @LimitCheckedList AND NOT EXISTS (
	                                                    SELECT 1 FROM dbo.Wlt_Sys_PriceLimit WSP WHERE WSP.LoginID=@EID AND WSP.PriceType=WBP.PriceType AND WSP.SaleOrBuy=WBP.SaleOrBuy
                                                    ); "), parameters);
                    //特权不计下级的特殊处理
                    if (LimitCheckedstr.Contains("'BuyRetailPrice'"))
                    {
                        // BuyRetailPrice is only a display alias from GetPriceLimitList, so the
                        // Buy-side row is inserted by the stored name RetailPrice. NOT EXISTS
                        // skips the insert when the row is already present.
                        sql += string.Format(@"  INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment,SaleOrBuy )
                                                        SELECT  @EID,WBP.PriceType,WBP.Comment,WBP.SaleOrBuy
                                                        FROM Wlt_Bas_PriceType WBP
                                                        WHERE WBP.PriceType ='RetailPrice' AND WBP.SaleOrBuy='Buy' AND NOT EXISTS (
	                                                        SELECT 1 FROM dbo.Wlt_Sys_PriceLimit WSP WHERE WSP.LoginID=@EID AND WSP.PriceType=WBP.PriceType AND WSP.SaleOrBuy=WBP.SaleOrBuy
                                                        ); ");
                    }
                    if (LimitCheckedstr.Contains("'SaleRetailPrice'"))
                    {
                        // This is the Sale-side counterpart, triggered by the SaleRetailPrice
                        // alias.
                        sql += string.Format(@"  INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment,SaleOrBuy )
                                                        SELECT  @EID,WBP.PriceType,WBP.Comment,WBP.SaleOrBuy
                                                        FROM Wlt_Bas_PriceType WBP
                                                        WHERE WBP.PriceType ='RetailPrice' AND WBP.SaleOrBuy='Sale' AND NOT EXISTS (
	                                                        SELECT 1 FROM dbo.Wlt_Sys_PriceLimit WSP WHERE WSP.LoginID=@EID AND WSP.PriceType=WBP.PriceType AND WSP.SaleOrBuy=WBP.SaleOrBuy
                                                        ); ");
                    }
                    //勾去掉的删除相应的操作员功能权限控制表
                    dc.Execute(string.Format(@" DELETE FROM Wlt_Sys_PriceLimit WHERE LoginID=@EID AND PriceType IN @LimitUnCheckedList "), parameters);
                    //特权不计下级的特殊处理
                    if (LimitUnCheckedstr.Contains("'BuyRetailPrice'"))
                    {
                        // The general delete matches the alias names, not the stored name, so the
                        // Buy-side RetailPrice row is removed here instead.
                        sql += string.Format(@"DELETE FROM Wlt_Sys_PriceLimit WHERE LoginID=@EID AND PriceType ='RetailPrice' AND SaleOrBuy='Buy' ; ");
                    }
                    if (LimitUnCheckedstr.Contains("'SaleRetailPrice'"))
                    {
                        // The Sale-side RetailPrice row is removed when SaleRetailPrice was
                        // unchecked.
                        sql += string.Format(@" DELETE FROM Wlt_Sys_PriceLimit WHERE LoginID=@EID AND PriceType ='RetailPrice' AND SaleOrBuy='Sale' ; ");
                    }
                    // Inserts are appended before deletes, so an alias that is both checked and
                    // unchecked ends up deleted.
                    if (!string.IsNullOrEmpty(sql))
                    {
                        dc.Execute(sql, parameters);
                    }
                    // The delete removes every limit row of employees other than this one whose
                    // Typeid is not '00000' and whose IsSys is not '1'. The insert then pairs each
                    // of this operator's rows with every Sys_Loginuser that has IsApp '1', IsSys
                    // not '1' and a different EID. For example, 5 rows and 3 such users give 15
                    // inserted rows. The two statements filter different tables, so their target
                    // sets can differ.
                    if (data.IsAll != 0)
                    {
                        //删除批量操作员的操作价格权限
                        dc.Execute(string.Format(@" DELETE FROM WSP 
                                                    FROM Wlt_Sys_PriceLimit WSP
                                                    LEFT JOIN dbo.Bas_Employee BE ON WSP.LoginID=EID
                                                    WHERE BE.Typeid!='00000' AND IsSys!='1' AND EID!=@EID "), parameters);
                        //将当前勾选信息赋值到批量操作员上 
                        dc.Execute(string.Format(@" INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment,SaleOrBuy )
                                                    SELECT  L.EID,WSP.PriceType,WSP.Comment,WSP.SaleOrBuy
                                                    FROM ( SELECT  PriceType, Comment,SaleOrBuy FROM dbo.Wlt_Sys_PriceLimit WHERE LoginID=@EID ) WSP
                                                    LEFT JOIN Sys_Loginuser L ON L.IsSys!='1' AND L.EID!=@EID 
                                                    WHERE 1=1 AND L.IsApp='1'
                                                    ORDER BY L.EID "), parameters);
                    }
                    // Success is reported as true; failures surface as exceptions, not as false.
                    return true;
                }
                catch (Exception exc)
                {
                    //回滚
                    if (dc.HasBeginTransaction())
                    {
                        // Rollback is attempted only when the context reports a begun transaction.
                        dc.Rollback();
                    }
                    // Only the message is carried over; the original exception type and stack
                    // trace are not kept.
                    throw new Exception(exc.Message);
                }
            }
        }
        [WebMethod]
        public bool CheckSelectAll(CheckSelectAllEntity data)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string Where = "";
                    // IsAll 0 narrows both statements to the given EID; any other value leaves
                    // them applying to every qualifying operator.
                    if (data.IsAll == 0)
                    {
                        Where += string.Format(" AND EID=@EID ");
                    }
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@EID", data.EID);
                    string sql = "";
                    if (data.Check)
                    {
                        // This grants every price type, enabled or not, to each login user with
                        // IsApp '1' and IsSys not '1', skipping rows that already exist. For
                        // example, 6 types and a user who holds 2 of them give 4 new rows.
                        sql = string.Format(@"INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment, SaleOrBuy )
                                                        SELECT L.EID,WBP.PriceType,WBP.Comment, WBP.SaleOrBuy
                                                        FROM dbo.Wlt_Bas_PriceType WBP
                                                        LEFT JOIN Sys_Loginuser L ON L.IsSys!='1'
                                                        WHERE 1=1 AND L.IsApp='1' {0} AND NOT EXISTS (
	                                                        SELECT 1 FROM Wlt_Sys_PriceLimit WSP WHERE L.EID=WSP.LoginID AND WSP.PriceType=WBP.PriceType AND WSP.SaleOrBuy=WBP.SaleOrBuy
                                                        ) ", Where);

                    }
                    else
                    {
                        // This removes all limit rows of employees whose Typeid is not '00000' and
                        // whose IsSys is not '1'. An IsSys '1' operator keeps their rows even when
                        // targeted alone.
                        sql = string.Format(@"   DELETE FROM WSP 
                                                    FROM  Wlt_Sys_PriceLimit WSP
                                                    LEFT JOIN dbo.Bas_Employee BE ON WSP.LoginID=EID
                                                    WHERE BE.Typeid!='00000' AND IsSys!='1' {0} ", Where);
                    }
                    dc.Execute(sql, parameters);
                    return true;
                }
                catch (Exception exc)
                {
                    throw new Exception(exc.Message);
                }
            }
        }
        public bool CheckedSelectAll(string EID)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@EID", EID);
                    // Enabled types are counted on both sides together; @EID is bound but not
                    // referenced in this query.
                    string sql = string.Format(@" SELECT COUNT(*) LimitCount FROM Wlt_Bas_PriceType WBP WHERE WBP.IsUsed='1' ");
                    DataTable PriceTypeCount = dc.QueryDataTable(sql, parameters);
                    int PriceTypeCounts = 0;
                    if (PriceTypeCount.Rows.Count > 0)
                    { PriceTypeCounts = Int32.Parse(PriceTypeCount.Rows[0]["LimitCount"].ToString()); }

                    // Only the operator's limit rows whose type is still enabled are counted,
                    // because the WHERE on WBP drops rows with no matching type.
                    sql = string.Format(@" SELECT COUNT(*) LimitCount 
                                                    FROM dbo.Wlt_Sys_PriceLimit WSP
                                                    LEFT JOIN  Wlt_Bas_PriceType WBP ON WBP.PriceType = WSP.PriceType AND WBP.SaleOrBuy = WSP.SaleOrBuy
                                                    WHERE WBP.IsUsed='1' AND WSP.LoginID=@EID  ");
                    DataTable LimitCount = dc.QueryDataTable(sql, parameters);
                    int LimitCounts = 0;
                    if (LimitCount.Rows.Count > 0)
                    { LimitCounts = Int32.Parse(LimitCount.Rows[0]["LimitCount"].ToString()); }
                    // The result is true only on exact equality. For example, 8 enabled types and
                    // 8 matching rows give true, while 7 rows give false.
                    if (PriceTypeCounts == LimitCounts) { return true; }
                    else { return false; }
                }
                catch (Exception exc)
                {
                    throw new Exception(exc.Message);
                }
            }
        }
        /// <summary>
        /// Compares all price types on one side, enabled or not, against the operator's limits on
        /// that side. The join here matches on both PriceType and SaleOrBuy.
        /// </summary>
        public bool ItemSelect(string EID, string SaleOrBuy)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@LoginID", EID);
                    parameters.Add("@SaleOrBuy", SaleOrBuy);
                    // The count includes disabled types on this side, so a side with any disabled
                    // type is reported as complete only if the operator also holds limits for
                    // those types.
                    string sql = string.Format(@" SELECT COUNT(SysID) COUNT FROM dbo.Wlt_Bas_PriceType WHERE SaleOrBuy=@SaleOrBuy ");
                    DataTable PriceTypeCount = dc.QueryDataTable(sql, parameters);
                    int PriceTypeCounts = 0;
                    if (PriceTypeCount.Rows.Count > 0)
                    {
                        PriceTypeCounts = Int32.Parse(PriceTypeCount.Rows[0]["COUNT"].ToString());
                    }

                    // COUNT(WBP.SysID) skips limit rows whose type and side have no match in
                    // Wlt_Bas_PriceType.
                    sql = string.Format(@"    SELECT COUNT(WBP.SysID) COUNT
                                                        FROM dbo.Wlt_Sys_PriceLimit WSP
                                                        LEFT JOIN Wlt_Bas_PriceType WBP ON WBP.PriceType = WSP.PriceType AND WBP.SaleOrBuy = WSP.SaleOrBuy
                                                        WHERE WSP.LoginID=@LoginID AND WBP.SaleOrBuy=@SaleOrBuy ");
                    DataTable LimitCount = dc.QueryDataTable(sql, parameters);
                    int LimitCounts = 0;
                    if (LimitCount.Rows.Count > 0)
                    { LimitCounts = Int32.Parse(LimitCount.Rows[0]["COUNT"].ToString()); }
                    // For example, 5 Sale types, 2 of them disabled, against 3 held rows gives
                    // false, even though AllSale would be true.
                    if (PriceTypeCounts == LimitCounts) { return true; }
                    else { return false; }
                }
                catch (Exception exc)
                {
                    throw new Exception(exc.Message);
                }
            }
        }
        /// <summary>
        /// The list always has two entries, Buy then Sale; Initialize relies on Buy being the
        /// default side.
        /// </summary>
        public List<WltPriceType> GetPriceLimitType()
        {
            List<WltPriceType> PriceLimitType = new List<WltPriceType>();
            WltPriceType wltPriceType = new WltPriceType();
            wltPriceType.PriceID = "Buy";
            wltPriceType.PriceType = "预设进价";
            PriceLimitType.Add(wltPriceType);
            // A new instance is needed because the list stores references; reusing the first
            // object would turn both entries into Sale.
            wltPriceType = new WltPriceType();
            wltPriceType.PriceID = "Sale";
            wltPriceType.PriceType = "预设售价";
            PriceLimitType.Add(wltPriceType);
            return PriceLimitType;
        }
    }

    /// <summary>
    /// These are the page's query parameters: the target EID, the name used in the heading, and
    /// IsAll for batch mode.
    /// </summary>
    [Serializable]
    public class PhonePriceLimitPageParam : PageBaseParams
    {
        public string EID { get; set; }
        public string FullName { get; set; }
        public int IsAll { get; set; }
    }
    /// <summary>
    /// This is the Save payload. EID is an int here, while it is a string in the page and
    /// CheckSelectAll parameters.
    /// </summary>
    public class PhonePriceLimitConfigEntity
    {
        [JsonProperty(PropertyName = "limitchecked")]
        public string[] LimitChecked { get; set; }
        [JsonProperty(PropertyName = "limitunchecked")]
        public string[] LimitUnChecked { get; set; }
        [JsonProperty(PropertyName = "eid")]
        public int EID { get; set; }
        [JsonProperty(PropertyName = "isall")]
        public int IsAll { get; set; }
    }

    /// <summary>
    /// This is the CheckSelectAll payload. Check true grants every type, and false removes the
    /// operator's rows.
    /// </summary>
    public class CheckSelectAllEntity
    {
        [JsonProperty(PropertyName = "check")]
        public bool Check { get; set; }
        [JsonProperty(PropertyName = "eid")]
        public string EID { get; set; }
        [JsonProperty(PropertyName = "isall")]
        public int IsAll { get; set; }
    }
    /// <summary>
    /// PriceID is the side key ("Buy" or "Sale") used in queries; PriceType is the label shown for
    /// it.
    /// </summary>
    public class WltPriceType
    {
        public string PriceID { get; set; }
        public string PriceType { get; set; }
    }
}

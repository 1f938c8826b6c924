/*
 * Looks up display names and records from master-data tables through an IDbContext, clamps tax and
 * discount values, and produces bill numbers. Each lookup builds a SqlDbParameters set and runs
 * one parameterized query, or two in GetCargoInfo's fallback case. A missing row becomes an empty
 * string, 0, null or a default value. Bill numbering flows from GetBillCode(BillHeaderDto) through
 * IfAutoBillCode, which reads two config tables, and CheckBillInfo into the overload that runs the
 * Gp_GetBillCode stored procedure and reads its output parameter. GetTax, GetDiscount and
 * GetGoodsDetail also branch on static UserConfigSetting values, so their results depend on that
 * shared configuration.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.Api.OtherParameterTask
{
    /// <summary>
    /// Holds no fields, so each method depends only on its arguments, the IDbContext passed in and
    /// the static UserConfigSetting values; the caller owns the database context.
    /// </summary>
    public class GetInformation
    {
        #region 获取相关联的名称

        #region 获取分支机构名称
        /// <summary>
        /// 获取分支机构名称
        /// </summary>
        /// <param name="BID">客户ID</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string GetBFullName(int? BID, IDbContext db)
        {
            // Starts as an empty string so that a missing row yields "" rather than null; the
            // department, maker, stock and currency lookups below follow the same pattern.
            string result = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@DealBID", BID);
            // SelectFirstRow keeps only the first row, and with no order by clause the query does
            // not fix which row comes first if several share the same Bid.
            var row = db.SelectFirstRow("select FullName from Bas_BType where Bid =@DealBID", sqlparam);
            if (row != null)
            {
                result = row.GetValue<string>("fullname");
            }
            return result;
        }
        #endregion

        #region 获取当前档案、保存单据部门名称
        /// <summary>
        /// 获取当前档案、保存单据 部门名称
        /// </summary>
        /// <param name="DID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string GetDFullName(int? DID, IDbContext db)
        {
            string result = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@DID", DID);
            var row = db.SelectFirstRow("select FullName from Bas_Department where Did =@DID", sqlparam);
            if (row != null)
            {
                result = row.GetValue<string>("fullname");
            }
            return result;
        }
        #endregion

        #region 获取制单人名称
        /// <summary>
        /// 制单人名称
        /// </summary>
        /// <param name="Maker"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string GetMakerName(int? Maker, IDbContext db)
        {
            string result = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@EID", Maker);
            var row = db.SelectFirstRow("select FullName from Bas_Employee where eid =@EID", sqlparam);
            if (row != null)
            {
                result = row.GetValue<string>("fullname");
            }
            return result;
        }
        #endregion

        #region 获取库房名称
        /// <summary>
        /// 获取库房名称
        /// </summary>
        /// <param name="KID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string GetStockName(int? KID, IDbContext db)
        {
            string result = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@KID", KID);
            var row = db.SelectFirstRow("select FullName from Bas_Stock where KID =@KID", sqlparam);
            if (row != null)
            {
                result = row.GetValue<string>("fullname");
            }
            return result;
        }
        #endregion

        #region 获取默认币种名称
        /// <summary>
        /// 获取默认币种名称
        /// </summary>
        /// <param name="CID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string GetCFullName(int? CID, IDbContext db)
        {
            string result = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@CID", CID);
            var row = db.SelectFirstRow("select FullName from Ac_Currency where CID =@CID", sqlparam);
            if (row != null)
            {
                result = row.GetValue<string>("fullname");
            }
            return result;
        }
        #endregion

        #region 税率或折扣

        /// <summary>
        /// 税率
        /// </summary>
        /// <param name="Tax"></param>
        /// <returns></returns>
        public decimal? GetTax(decimal? Tax)
        {
            // Example: Tax 150 gives 99, 100 gives 99, -5 gives 0, and 12.5 is returned unchanged.
            // A null Tax fails both lifted comparisons, so it comes back as null.
            int max = 100;
            decimal? valueresult = Tax;
            //税率大于等于100则设置为99，小于等于0则设置为0
            if (UserConfigSetting.Gridtype == 3)
            {
                valueresult = 0;
            }
            else {
                if (Tax >= max)
                {
                    valueresult = 99;
                }
                if (Tax <= 0)
                {
                    valueresult = 0;
                }
            }
            return valueresult;

        }

        /// <summary>
        /// 折扣
        /// </summary>
        /// <param name="DisCount"></param>
        /// <returns></returns>
        public decimal? GetDiscount(decimal? DisCount)
        {
            // min is read only in the grid type 3 branch; the other branch clamps to 0 instead.
            int min = 1;

            int max = 10;

            decimal? valueresult = DisCount;

            if (UserConfigSetting.Gridtype == 3)
            {
                // Grid type 3 forces a discount of 1 whatever the input is, null included.
                valueresult = min;
            }
            else
            {
                // Example: 12 gives 9.9999, 10 gives 9.9999, 0 or -2 gives 0, and 8.5 is
                // unchanged. A null discount fails both comparisons and stays null.
                if (DisCount >= max)
                {
                    valueresult = 9.9999M;
                }
                if (DisCount <= 0)
                {
                    valueresult = 0;
                }
            }
            return valueresult;
        }
        #endregion

        #region 获取基本价格系数
        /// <summary>
        /// 基本价格系数
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public int GetPriceSet(int ID, IDbContext db)
        {
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@ID", ID);
            // Only checks that the row exists. ID 7 is returned as 7 when Bas_PriceNameSet holds
            // it, and otherwise price set 1 is used.
            var id = db.QueryFirstOrDefault("select top 1 id from Bas_PriceNameSet where ID =@ID", sqlparam);
            return id == null ? 1 : ID;
        }

        #endregion
        #region 获取仓库信息
        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <param name="CargoID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public IHashObject GetCargoInfo(int? CargoID, int? KID, IDbContext db)
        {
            string sql = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@KID", KID);
            // A null CargoID makes this lifted comparison false, so it takes the else branch with
            // a null @CargoID.
            if (CargoID <= 0)
            {
                sql = "select CargoID,FullName from Bas_CargoType where IsDefault =1 and KID =@KID";
            }
            else
            {
                sqlparam.Add("@CargoID", CargoID);
                sql = "select CargoID,FullName from Bas_CargoType where CargoID =@CargoID and KID =@KID";
            }

            var row = db.SelectFirstRow(sql, sqlparam);

            // Falls back to the default cargo of the same KID when the requested one is not found.
            // If the first query was already the default query, the same query simply runs again.
            // row can still be null, and callers receive that null.
            if (row == null)
            {
                // sqlparam still carries @CargoID from the else branch, but this query does not
                // reference it.
                sql = "select CargoID,FullName from Bas_CargoType where IsDefault =1 and KID =@KID";
                row = db.SelectFirstRow(sql, sqlparam);
            }

            return row;
        }
        #endregion 

        #region 获取产品信息
        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public IHashObject GetPtypeInfo(int? PID, IDbContext db)
        {
            var sql = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@PID", PID);

            sql = @"select FullName, UserCode, CostingMethod, IsService, ItemTypeid, BaseUnitId   from Bas_PType a
                    where a.PID = @PID";

            // Returns null when no product matches, so callers must check before reading columns.
            var row = db.SelectFirstRow(sql, sqlparam);

            return row;
        }
        #endregion

        #region 获取科目信息
        /// <summary>
        /// 获取科目信息
        /// </summary>
        /// <param name="AID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public IHashObject GetItemInfo(int? AID, IDbContext db)
        {
            var sql = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@AID", AID);

            sql = @"select FullName, UserCode from Ac_Items where AID = @AID";

            // Returns null when no item row matches the AID.
            var row = db.SelectFirstRow(sql, sqlparam);

            return row;
        }
        #endregion
        #region 01获取单据编号
        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="db"></param>
        /// 获取单据号（for Save）
        /// <returns></returns>
        public string GetBillCode(BillHeaderDto  bill, IDbContext db)
        {
            string szBillCode = string.Empty;
            // The auto-numbering branch passes names into the procedure. The manual branch passes
            // the current month and day instead.
            if (IfAutoBillCode((int)bill.BillType, db))
            {
                string fullname = bill.KFullName;
                // Outgoing bill types take the outbound warehouse name. Types in neither list keep
                // KFullName. The two checks are separate ifs, so a type listed in both would end
                // with KInFullName.
                if (bill.BillType == BillType.OM_DirectSale || bill.BillType == BillType.Purchase_Direct || bill.BillType == BillType.ALLOT_VCHTYPE || bill.BillType == BillType.CostAdjust || bill.BillType == BillType.OtherStockAdjust || bill.BillType == BillType.投入生产)
                {
                    fullname = bill.KOutFullName;
                }
                if (bill.BillType == BillType.BUY_VCHTYPE || bill.BillType == BillType.接收完成品 || bill.BillType == BillType.Manufacture_Finished || bill.BillType == BillType.Subctr)
                {
                    fullname = bill.KInFullName;
                }
                // Arguments are positional, so EFullName goes in the szMonth slot and the
                // warehouse name in the szDay slot. The procedure receives them as @Month and
                // @Day.
                szBillCode = GetBillCode(db,(int)bill.BillType, bill.EFullName, fullname, bill.BillDate,
                CheckBillInfo(bill.BillType, 2, 1), bill.SID, bill.BillNumberId, bill.DFullName, bill.MakerName,bill.DealBName);
            }
            else
            {
                // Month and day are unpadded strings, so 5 March gives "3" and "5". Department
                // name is empty and maker, dealer and WFullName use their empty defaults.
                szBillCode = GetBillCode(db, (int)bill.BillType, Convert.ToString(DateTime.Now.Month),
                Convert.ToString(DateTime.Now.Day), bill.BillDate,
                CheckBillInfo(bill.BillType, 2, 1),
                bill.SID, bill.BillNumberId, string.Empty);
            }
            return szBillCode;
        }
        private string CheckBillInfo(BillType billType, int InputOption, int OutputOption)
        {
            // Delegates to the BillSettings extension with the given options; both call sites pass
            // 2 and 1.
            return billType.BillSettings(InputOption, OutputOption);
        }
        #endregion


         #region 调用存储过程获取单据编号
        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billType">单据类型</param>
        /// <param name="szMonth">月份</param>
        /// <param name="szDay">天</param>
        /// <param name="billdate">单据日期</param>
        /// <param name="szBillFlag">单据表头编号规则</param>
        /// <param name="sid">组织机构</param>
        /// <param name="billNumberId">单据ID</param>
        /// <param name="dfullname">部门名称</param>
        /// <param name="markerName">制单人，默认为空也可以</param>
        /// <param name="dealBFullName">往来单位名称</param>
        /// <param name="WFullName"></param>
        /// <param name="needUpdateCodeSeed">是否更新编号种子</param>
        /// <returns></returns>
        public string GetBillCode(IDbContext db,int billType, string szMonth, string szDay, string billdate, string szBillFlag, int sid, long billNumberId, string dfullname, string markerName="", string dealBFullName="", string WFullName = "", bool needUpdateCodeSeed = false)
        {
            var parma = new SqlDbParameters();
            // The output parameter must be registered before the call and can only be read after
            // db.Query has executed the procedure.
            parma.Add("@BCode", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
            parma.Add("@BType", billType);
            parma.Add("@Month", szMonth);
            parma.Add("@Day", szDay);
            parma.Add("@BillDate", billdate);
            parma.Add("@BillFlag", szBillFlag);
            parma.Add("@sid", sid);
            parma.Add("@DFullName", dfullname);
            parma.Add("@CEFullName", markerName);
            parma.Add("@DealBFullName", dealBFullName);
            parma.Add("@WFullName", WFullName);
            parma.Add("@BillNumberId", billNumberId);
            // Sent as given; both calls from GetBillCode(BillHeaderDto) leave it at the default
            // false.
            parma.Add("@needUpdateCodeSeed", needUpdateCodeSeed);
            db.Query("Gp_GetBillCode", parma, commandType: System.Data.CommandType.StoredProcedure);
            return parma.Get<string>("@BCode");
        }
        #endregion

        #region 是否自动生成单据编码
        /// <summary>
        /// 是否自动生成单据编码
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private bool IfAutoBillCode(int billType, IDbContext db)
        {
            // Returns false before the second query when no BillCodeConfig row exists. Auto
            // numbering is on only when that value equals the string "1" and Sys_CodeConfig has a
            // row for this bill type.
            var configvalue = db.Query(@"SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'").FirstOrDefault();//获取单据编号生成设置
            if (configvalue == null) return false;
            var list = db.Query(@"SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType }).ToList();
            // && binds tighter than ?:, so both conditions must hold for true.
            return list.Count > 0 && configvalue.value == "1" ? true : false;
        }
        #endregion


        #region 获取商品库存信息(商品条码检索)
        /// <summary>
        /// 获取商品库存信息(商品条码检索)
        /// </summary>
        /// <param name="input">商品参数</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public GoodsStocksOutPut GetGoodsDetail(GoodsDetailInput input, IDbContext db)
        {
            var goodsCostPrice = -1;
            // Returns an empty instance rather than null. Callers can then tell a skipped lookup
            // from a lookup that found no stock row, which yields null.
            if (UserConfigSetting.allchannelconfig == 2 || input.CostingMethod == 1)
            {
                //仓库库存(2)   单据成本单价
                //成本核算方法：1.先进先出   单据成本单价
                return new GoodsStocksOutPut();
            }

            var sql = "";
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@PID", input.Pid);
            sqlparam.Add("@KID", input.Kid);
            sqlparam.Add("@CargoId", input.CargoId);
            sqlparam.Add("@ItemId", input.ItemId);

            sql = @"select top 1 GoodsNumber,ProduceDate,ValidDate,CostPrice from Main_GoodsStocks_Qty
                        WHERE PID = @PID AND KID = @KID AND CargoId = @CargoId AND ItemId = @ItemId and qty!= 0";

            // Setting 0 takes the row that sorts first by _ID; any other value reaching here takes
            // the row with the largest quantity. Rows with zero quantity are excluded either way.
            if(UserConfigSetting.allchannelconfig == 0)
            {
                sql += " order by _ID";
            }
            else
            {
                sql += " order by qty desc";
            }
            

            // Null when no row with non-zero quantity matches all four keys.
            var result = db.Query<GoodsStocksOutPut>(sql, sqlparam).FirstOrDefault();

            // For costing method 0 the price is overwritten with -1 from goodsCostPrice. For other
            // methods it is left as the query mapping set it.
            if (result != null && input.CostingMethod == 0)
            {
                result.GoodsCostPrice = goodsCostPrice;
            }

            return result;
        }
        #endregion
        #endregion

        /// <summary>
        /// 商品该批次（批号、生产日期、有效期）的库存成本单价，没有该批次时为null
        /// </summary>
        public decimal? GetGoodsCostPrice(GoodsDetailInput input, IDbContext db)
        {
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@PID", input.Pid);
            sqlparam.Add("@KID", input.Kid);
            sqlparam.Add("@CargoId", input.CargoId);
            sqlparam.Add("@ItemId", input.ItemId);
            // Null batch fields are sent as "" to match ISNULL(column,'') in the query. Stock rows
            // with null batch columns are then found by input with null fields.
            sqlparam.Add("@GoodsNumber", input.GoodsNumber ?? "");
            sqlparam.Add("@ProduceDate", input.ProduceDate ?? "");
            sqlparam.Add("@ValidDate", input.ValidDate ?? "");
            var row = db.SelectFirstRow(@"select top 1 CostPrice from Main_GoodsStocks_Qty
                        WHERE PID = @PID AND KID = @KID AND CargoId = @CargoId AND ItemId = @ItemId
                        AND ISNULL(GoodsNumber,'') = @GoodsNumber AND ISNULL(ProduceDate,'') = @ProduceDate AND ISNULL(ValidDate,'') = @ValidDate", sqlparam);
            // Null means no stock row exists for that exact batch, which differs from a stored
            // price of 0.
            return row == null ? (decimal?)null : row.GetValue<decimal>("costprice");
        }

        /// <summary>
        /// 商品的辅助单位（Bas_PType.FloatUID），没有商品时为0
        /// </summary>
        public int GetFolatUID(int PID, IDbContext db)
        {
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@PID", PID);
            var row = db.SelectFirstRow("select FloatUID from Bas_PType where PID = @PID", sqlparam);
            // Returns 0 when no product matches PID, so 0 is the only "not found" signal.
            return row == null ? 0 : row.GetValue<int>("floatuid");
        }
    }

    #region 获取基础资料信息输入输出参数实体

    /// <summary>
    /// Carries a check outcome with the record's Id, held as a string, and its FullName.
    /// </summary>
    public class BasDataInfo
    {
        /// <summary>
        /// 验证是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 基础数据名称
        /// </summary>
        public string FullName { get; set; }
    }

    #endregion

    #region 获取商品库存信息(简码检索)输出参数实体

    /// <summary>
    /// GetGoodsDetail returns an instance with all members null when it skips the lookup, and
    /// returns null itself when no stock row matches.
    /// </summary>
    public class GoodsStocksOutPut
    {
        /// <summary>
        /// 商品批次
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 商品生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 商品有效期日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
    }
    #endregion

    #region 查询商品库存信息表（获取商品库存信息(简码检索)使用的输入参数）
    /// <summary>
    /// Keys that select Main_GoodsStocks_Qty rows. GetGoodsDetail uses the four IDs and
    /// CostingMethod, while GetGoodsCostPrice uses the four IDs and the three batch strings.
    /// </summary>
    public class GoodsDetailInput
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 库房ID
        /// </summary>
        public int Kid { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int CargoId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 成本核算方法
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 批号、生产日期、有效期（GetGoodsCostPrice 按批次取成本价）
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Null is sent as "" by GetGoodsCostPrice, so it matches rows whose column is null or
        /// empty.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
    }
    #endregion

}

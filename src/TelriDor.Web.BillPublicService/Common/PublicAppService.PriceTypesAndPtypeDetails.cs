/*
 * Reads pricing, product and account data for bill entry. Each method opens its own connection
 * from _dbConnectionFacotry in a using block, so the connection is disposed before the result is
 * returned. The one exception is GetPtypePriceListFirstRow, which runs on a caller-supplied
 * context that it leaves open. Price-type lists come from fixed id arrays passed to
 * PriceNameSetUtils and flattened by CovertToString. Single-product price lookups pick the row for
 * one unit, and SetDefaultPrice copies one of the row's prices into DefaultPrice according to a
 * scheme number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.Common.Dto;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Caches;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {

        /// <summary>
        /// Returns the first Bas_PriceStyle row for the bill type mapped onto PriceStyleDto, or
        /// null when the bill type has no row.
        /// </summary>
        public PriceStyleDto GetPriceStyle(int billtype)
        {
            var sql = @"SELECT istoppolicy,isdownpolicy FROM Bas_PriceStyle WHERE  BillType = @billtype ";
            using (var db = _dbConnectionFacotry.Create())
            {
                var priceStyle = db.Query<PriceStyleDto>(sql, new { billtype = billtype }).FirstOrDefault();
                return priceStyle;
            }
        }

        /// <summary>
        /// 返回价格类型集合（进货成本价参考、进货单价、批发价1，批发价2，批发价3，批发价4，批发价5，促销价， 会员价，预设定价1，预设定价2，预设定价3，预设定价4， 预设应收价）
        /// </summary>
        public string GetPriceTypeList()
        {
            // Sale price ids run from 7 through 19, the same set GetAllSalePriceTypeList uses. The
            // two methods differ only in the true/false third argument to CovertToString.
            var preid = new int[] { 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 };

            var list = new PriceNameSetUtils(_dbConnectionFacotry).GetListData(preid);

            return CovertToString(list, ",", true);
        }

        /// <summary>
        /// 返回价格类型集合（全部的销售价格）
        /// </summary>
        public string GetAllSalePriceTypeList()
        {
            var preid = new int[] { 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 };

            var list = new PriceNameSetUtils(_dbConnectionFacotry).GetListData(preid);

            return CovertToString(list, ",", false);
        }

        /// <summary>
        /// 返回价格类型集合（进货成本价参考、进货单价、批发价1，批发价2，批发价3，批发价4，批发价5，促销价， 会员价，预设定价1，预设定价2，预设定价3，预设定价4， 预设应收价）
        /// </summary>
        public string GetBuyPriceTypeList()
        {
            // Buy price ids are 1 through 6 plus 17, so id 17 also appears in both sale lists.
            // This array matches the one in GetAllBuyPriceTypeList, which passes false instead of
            // true to CovertToString.
            var preid = new int[] { 1, 2, 3, 4, 5, 6, 17 };

            var list = new PriceNameSetUtils(_dbConnectionFacotry).GetListData(preid);

            return CovertToString(list, ",", true);
        }

        /// <summary>
        /// 获得品牌的联营扣率
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="DealBID"></param>
        /// <returns></returns>
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intPID", PID);
            parameters.Add("@intDealBID", DealBID);
            using (var db = _dbConnectionFacotry.Create())
            {
                // Only the first row of the stored procedure's result is read. Its
                // BrandSaleDiscount column is reached through dynamic binding and converted to
                // decimal on return.
                dynamic data = db.Query("GP_GetBrandSaleDiscount", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();

                return data.BrandSaleDiscount;
            }
        }

        /// <summary>
        /// 是否启用调价跟踪
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        public int GetPriceTrackEnable(int BID)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBID", BID);
            using (var db = _dbConnectionFacotry.Create())
            {
                // ISNULL turns a null flag into 0, so a product type with no setting reads as 0.
                var PriceTrackEnable = db.ExecuteScalar<int>("SELECT  ISNULL(PriceTrackEnable,0) PriceTrackEnable FROM Bas_BType WHERE BID=@intBID", parameters);

                return PriceTrackEnable;
            }
        }

        /// <summary>
        /// BillDate is passed to the procedure as the caller's string unchanged. All nine ids go in
        /// as integer parameters.
        /// </summary>
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            var procParames = new SqlDbParameters();
            procParames.Add("@datBillDate", BillDate);
            procParames.Add("@intSID", SID);
            procParames.Add("@intBID", BID);
            procParames.Add("@intDealBID", DealBID);
            procParames.Add("@intVIPID", VIPID);
            procParames.Add("@intPID", PID);
            procParames.Add("@intKID", KID);
            procParames.Add("@intUID", UID);
            procParames.Add("@intEID", EID);


            using (var db = _dbConnectionFacotry.Create())
            {
                // Only the first row of the promotion procedure's output is returned, as a
                // key/value object.
                var dict = db.SelectFirstRow("GP_GetPTypePromoteInfo", procParames, commandType: CommandType.StoredProcedure);
                return dict;
            }
        }

        /// <summary>
        /// 返回价格类型集合（进货成本价参考、进货单价、批发价1，批发价2，批发价3，批发价4，批发价5，促销价， 会员价，预设定价1，预设定价2，预设定价3，预设定价4， 预设应收价）
        /// </summary>
        public string GetAllBuyPriceTypeList()
        {
            var preid = new int[] { 1, 2, 3, 4, 5, 6, 17 };

            var list = new PriceNameSetUtils(_dbConnectionFacotry).GetListData(preid);

            return CovertToString(list, ",", false);
        }

        /// <summary>
        /// 获取商品价格数据
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public OutPtypePriceStockCargoAccountDto GetPtypePriceListFirstRow(PtypePriceQueryParamsDto queryParam, IDbContext db, int billtype = 0)
        {
            // The db context belongs to the caller and is not disposed here. This lets the method
            // run inside a connection or transaction the caller already holds.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@MUID", queryParam.MUID);
            parameters.Add("@PID", queryParam.PID);
            parameters.Add("@CID", queryParam.CID);
            parameters.Add("@SID", queryParam.SID);
            parameters.Add("@BID", queryParam.BID);
            parameters.Add("@DealBID", queryParam.DealBID);
            parameters.Add("@BillType", queryParam.BillType);
            parameters.Add("@KID", queryParam.KID);
            parameters.Add("@EID", queryParam.EID);
            parameters.Add("@BillDate", queryParam.BillDate);
            parameters.Add("@VipCardNo", queryParam.VipCardNo);
            parameters.Add("@InputPrice", queryParam.InputPrice);
            // The procedure returns one row per unit of the product, and the code below keeps only
            // the row for a single unit.
            var result = db.Query<OutPtypePriceStockCargoAccountDto>("Web_QueryConvertUnitPriceInfo", parameters, commandType: CommandType.StoredProcedure);

            // 若是采购退货或調讓出或借调出单据，则取其最小单位对应的价格
            switch (billtype)
            {
                // The billtype argument picks the branch here, not queryParam.BillType, and its
                // default of 0 falls through to the main unit. For example, billtype 16 with UID 3
                // and MUID 1 returns the unit-3 row, while any other billtype returns the unit-1
                // row.
                case 57:
                case 16:
                case 14:
                    return result.ToList().Where(item => item.UID == queryParam.UID).FirstOrDefault();
            }
            // Returns null when no row matches the main unit id.
            return result.ToList().Where(item => item.UID == queryParam.MUID).FirstOrDefault();
        }

        /// <summary>
        /// 单行商品价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {

            var ptypeList = GetPtypePriceList(queryParam);

            // Keeps only the main-unit row; if the list has no such row, the result stays null.
            var result = ptypeList.Where(item => item.UID == queryParam.MUID).FirstOrDefault();

            // 预设定价4
            if (queryParam.PrePriceID == 20 && result != null)
            {
                result.DefaultPrice = GetStockCostPrice(queryParam.PID, queryParam.KID, DigitConfigSetting.GetRountDigit(DigitType.Price));
            }

            return result;


        }

        /// <summary>
        /// 设置默认价格
        /// </summary>
        /// <param name="ptype">商品单条数据</param>
        /// <param name="defaultPriceSelect">默认价格方案</param>
        public void SetDefaultPrice(OutPtypePriceStockCargoAccountDto ptype, int defaultPriceSelect)
        {
            // Acts as a sentinel for case 20: a cost price equal to -1 is stored as null rather
            // than as a price. Cases -1, 9 and 23, and any unlisted scheme, leave DefaultPrice
            // unchanged.
            int D = -1;
            switch (defaultPriceSelect)
            {
                case -1:
                    break;
                case 1: ptype.DefaultPrice = ptype.PreBuyPrice1; break;
                case 2: ptype.DefaultPrice = ptype.PreBuyPrice2; break;
                case 3: ptype.DefaultPrice = ptype.PreBuyPrice3; break;
                case 4: ptype.DefaultPrice = ptype.PreBuyPrice4; break;
                case 5: ptype.DefaultPrice = ptype.PreBuyPrice5; break;
                case 6: ptype.DefaultPrice = ptype.TopBuyPrice; break;
                case 21: ptype.DefaultPrice = ptype.ReferCostPrice; break;
                case 22: ptype.DefaultPrice = ptype.RecPrice; break;
                // A zero amgrecstypesaleprice falls back to StypeRecSalePrice. For example, values
                // of 0 and 12.5 give 12.5, while 8 and 12.5 give 8.
                case 24: ptype.DefaultPrice = ptype.amgrecstypesaleprice == 0 ? ptype.StypeRecSalePrice : ptype.amgrecstypesaleprice; break;
                case 20:
                    decimal? costprice = GetStockCostPrice(ptype.PID, ptype.KID, DigitConfigSetting.GetRountDigit(DigitType.Price)); //预设定价4|当前仓地成本价
                    // A null cost price compares unequal to -1, so it passes through as null.
                    ptype.DefaultPrice = ((costprice == D) ? null : costprice);
                    break;
                case 23:
                    break;
                case 9:
                    break;
            }

        }

        /// <summary>
        /// 验证账户是否停用
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        public string GetAccounIsUse(string aids, string afullnames)
        {
            var msg = string.Empty;

            // If either string is null or empty, no lookup runs and an empty message is returned.
            if (!string.IsNullOrEmpty(aids) && !string.IsNullOrEmpty(afullnames))
            {
                // Ids and names are paired by position, so both comma lists must be in the same
                // order, with at least as many names as ids. Each id must parse as an integer for
                // Convert.ToInt32.
                string[] arraId = aids.Split(',');
                string[] arrayName = afullnames.Split(',');
                using (var db = _dbConnectionFacotry.Create())
                {
                    for (int i = 0; i < arraId.Count(); i++)
                    {
                        // A row means the account is marked Deleted=1, so the first such id in
                        // list order ends the loop with a message naming that account. An empty
                        // string means none of the accounts was disabled.
                        var result = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM Ac_Items WHERE aid=@aid AND Deleted=1", new { aid = Convert.ToInt32(arraId[i]) });
                        if (result != null)
                        {
                            msg = string.Format("{0}是停用账户，请确认后重试！", arrayName[i].ToString());
                            return msg;
                        }
                    }
                }
            }

            return msg;


        }

        /// <summary>
        /// 获得表头自定义数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // The module fields for the bill type are resolved first and passed to the
                // procedure together with the bill type.
                var fields = GetConfigModuleID(billtype);
                var result = db.Query<BillHeaderDiyDto>("GP_GetBillHeaderDiy", new { fields = fields, billtype = billtype }, commandType: CommandType.StoredProcedure);
                return result.ToList();
            }
        }

        /// <summary>
        /// 自定义字段根据ID获取下拉显示的文本
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object GetBaseData(int typeid, string type)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Returns the first row of the procedure's result for the id and type, or null
                // when it returns none.
                var result = db.QueryFirstOrDefault("Web_CustomLoadDisplayField", new { typeid = typeid, type = type }, commandType: CommandType.StoredProcedure);
                return result;
            }
        }

        /// <summary>
        /// 判断是否业务单据
        /// </summary>
        public IHashObject GetBillinfo(string billcode)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // The bill code is looked up in both order index tables. Only the first combined
                // row is returned, so a code found in either table yields its BillNumberId and
                // Billtype.
                var result = db.SelectFirstRow(
                    @"select BillNumberId,Billtype from Bill_OrderIndex where Billcode = @BillCode
                    UNION ALL
                    select BillNumberId,Billtype from Bill_SelfMadeOrderIndex where Billcode = @BillCode ",
                    new { BillCode = billcode }, commandType: CommandType.Text);
                return result;
            }
        }

        /// <summary>
        /// 检查是否可以录入序列号 S1（专业版）与S3（企业版） 才有序列号
        /// </summary>
        public bool CheckCanSerial()
        {
            // Serial number entry depends only on the product version check, not on any data in
            // the database.
            return VersionInfo.IsS1OrS3Version();
        }

        /// <summary>
        /// 商品弹层选择后明细查询
        /// </summary>
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Product ids are joined into a comma list, for example "12,15,40". The same
                // string is sent to the details procedure and reused below for the auxiliary unit
                // query.
                var pids = string.Join(",", inSearchPType.PTypeList.Select(item => item.PID).ToList());

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@KID", inSearchPType.KID);
                parameters.Add("@BillType", inSearchPType.BillType);
                parameters.Add("@intOperatorID", SessionManager.EID);
                parameters.Add("@BID", inSearchPType.BID);
                parameters.Add("@PIDS", pids);
                parameters.Add("@UID", inSearchPType.MUID);
                // The full selection list is also sent as a table-valued parameter under the type
                // name InSearchDto.
                parameters.Add("@PTypeList", inSearchPType.PTypeList.ToDataTable(), "InSearchDto");
                parameters.Add("@IsMaterial", inSearchPType.IsMaterial);

    


                // 物料管理库存数量为物料包最小数量，所以租赁单条件发生变化，增加库存数量的查询判断条件
                if (inSearchPType.StockQtyEndDate != DateTime.MinValue)
                    parameters.Add("@stockqtyenddate", inSearchPType.StockQtyEndDate.ToString("yyyy-MM-dd"));



                // The details procedure returns one row per chosen product, with fields for stock,
                // price and the assigned warehouse.
                var InSearchDto = db.Query<OutSearchPTypeDto>("Web_SearchPType_Details", parameters, commandType: CommandType.StoredProcedure).ToList();





                // Auxiliary units for all chosen products are fetched in one query, ordered by
                // product and then by unit rate, and matched to items in memory. This avoids one
                // query per product.
                var asss = db.Query<Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                        ORDER BY AU.PID,AU.UnitRate", new { PIDS = pids }).ToList();

                InSearchDto.ForEach(item =>
                {
                    // Where never yields null, so the block below runs for every item. A product
                    // with no auxiliary units gets an empty list.
                    var assitantUnitItem = asss.Where(ass => ass.PID == item.PID);
                    if (assitantUnitItem != null)
                    {
                        item.CustomAssistantUnits = assitantUnitItem.ToList();
                        // The item's warehouse is overwritten with the assigned warehouse id and
                        // name returned by the procedure.
                        item.KID = item.AssignKid;
                        item.KFullName = item.AssignKfullname;
                    }
                    // Any item whose ProcedureType is not 1 gets the standard BOM label as its
                    // procedure source.
                    if (item.ProcedureType != 1)
                        item.ProcedureSource = "标准BOM";
                });

                return InSearchDto;
            }
        }

        /// <summary>
        /// PType表input_code字段值查询
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The current operator id from the session is sent along with the typed code, and the
            // matches come back as a list.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@inputCode", inputCode);
            using (var db = _dbConnectionFacotry.Create())
            {
                var result = db.Query<PtypeCodeDto>("Web_GetPtypeEntryCode", parameters, commandType: CommandType.StoredProcedure).ToList();

                return result;
            }
        }
    }
}

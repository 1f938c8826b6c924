/*
 * Serves a multi-product barcode printing report page. Initialize loads the operator's barcode
 * settings and feature switches into Context and attaches a data provider, and the web methods
 * answer client calls for product code lookups, barcode query results, and per-unit price and
 * entry-code details. writeData is the print step: it flattens the client's grid rows into one
 * list of strings and builds matching column titles and widths, so each row's width equals the
 * title count. The price columns and user-defined columns are appended in the same order by
 * writeData and BuySaleColDeal, so the two must change together. Each database call opens its own
 * context from the factory and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.ReportModules.Common.BarcodeManagement.MultiBarcodePrint
{
    public class MultiBarcodePrint : ReportBaseController<MultiBarcodePrintPageParam>
    {
        /// <summary>
        /// Resolved once in the constructor; in this class only GetPTypeCode uses it.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        public MultiBarcodePrint()
		{
            PublicAppService = Resolve<IPublicAppService>();
        }
        
        public override void Initialize()
        {
            base.Initialize();
            // The same IsFreeItem switch also decides, in writeData, whether an extra free-item
            // value and title are emitted for each row.
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IifUseGoodsNumber"] = UserConfigSetting.IifUseGoodsNumber;
            Context["mngcargospace"] = UserConfigSetting.mngcargospace;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;

            // The settings row belongs to the operator in the session. The values are copied into
            // Context under lower-case keys so the page script can read them.
            IHashObject hashBarcode = GetBarCodeSettings(SessionManager.EID);
            
            Context["associate"] = hashBarcode["associate"];
            Context["preprice"] = hashBarcode["price"];
            Context["digit"] = hashBarcode["digit"];
            Context["precision"] = hashBarcode["precision"];
            Context["prepricefiled"] = hashBarcode["prepricefiled"];
            // The stored limit value is converted to int before the lookup. When the operator has
            // no config row, the fallback supplies 0.
            Context["limitvalue"] = LimitSetting.GetValue(Convert.ToInt32(hashBarcode["limitvalue"]));
            // Digit and Precision are written into pageParams before pageParams is handed to the
            // data provider on the next lines, so the provider receives them already filled in.
            pageParams.Digit = Convert.ToInt16(hashBarcode["digit"]);
            pageParams.Precision = Convert.ToInt16(hashBarcode["precision"]);
            Context["MultiBarcodePrintDataSource"] = new MultiBarcodePrintDataProvider(pageParams);
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
            Context["unitprice"] = LimitSetting.LIMIT_ALLOWMODIFY_BARCODEPRINT_UNITPRICE;

            Context["BillSettings_UsedThirdPartyPay"] = TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay;

        }

        /// <summary>
        /// 获取条码设置
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public IHashObject GetBarCodeSettings(int eid)
        {
            // Returns the barcode settings row for the given operator id. It falls back to a
            // hand-built default object when no row exists.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The ISNULL defaults match the fallback values below, so callers see the same
                // defaults whether a column is null or the row is absent. Because the price-name
                // table is left-joined, an operator row without a matching price set still
                // returns, with an empty field name and limit 0.
                var template = dbContext.SelectFirstRow("SELECT ISNULL(Associate,0) AS Associate,ISNULL(Price,0) AS Price,ISNULL(Digit,4) AS Digit,ISNULL(Precision,0) AS Precision,isnull(ps.FiledName,'') prepricefiled,isnull(ps.LimitValue,0) limitvalue    FROM Sys_OperatorConfig soc left join Bas_PriceNameSet ps on soc.price=ps.id where EID =" + eid + " ");
                // No config row for this eid. For example, digit becomes 4 and precision becomes
                // 0, the same values the query's ISNULL defaults would give.
                if (template == null)
                {
                    template = new HashObject();
                    template["associate"] = 0;
                    template["price"] = 0;
                    template["digit"] = 4;
                    template["precision"] = 0;
                    template["uid"] = 0;
                    template["prepricefiled"] = "";
                    template["limitvalue"] = 0;
                }

                return template;
            }
        }

        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Passes the input code unchanged to the public service and returns its list as is.
            return  PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public DataTable selectdata(string PIDs, string UIDs, string SID, string Price, int IsAccurate)
        {
            // Runs the stored procedure and returns its table unchanged. The operator id and SID
            // are taken from the session and user settings, not from the caller.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@OperatorId", SessionManager.EID);
                // PIDs and UIDs pass through AsEmptyIfNull, while Price and IsAccurate are passed
                // exactly as received.
                dbParams.Add("@PIDs", PIDs.AsEmptyIfNull());
                dbParams.Add("@UIDs", UIDs.AsEmptyIfNull());
                dbParams.Add("@SID", UserInfoSetting.SID);
                dbParams.Add("@Price", Price);
                dbParams.Add("@IsAccurate", IsAccurate);

                return dbContext.QueryDataTable("Web_QueryMultiBarCode", dbParams, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // Returns the same config id for every entity.
            return "LIMIT_BARCODEM_PRINT_SEARCH_0";
        }

        [WebMethod]
        public bool searchOpearConfig()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var price = false;
                // Counts this operator's config rows. The method reports true only when the row
                // exists and the count is above zero, and false when the row is null or the count
                // is 0.
                var template = dbContext.SelectFirstRow("SELECT count(*) as count FROM dbo.Sys_OperatorConfig WHERE EID=" + SessionManager.EID + "");
                if (template != null && template.GetValue<int>("count") > 0)
                {
                    price = true;
                }
                return price;
            }
        }

        [WebMethod]
        public IHashObject searchPrickle(int pid, int uid, int baseuid)
        {
            // Fetches one unit's print details for a product: codes, name, default and full entry
            // codes, unit rate, the operator's preset price, and, where available, the price table
            // columns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var unitColName = "";
                // baseuid picks which unit column the entry-code subqueries compare UId against: 0
                // for the base unit, 1 for the buy unit, 2 for the sale unit and 3 for the stock
                // unit.
                if (baseuid == 0)
                {
                    unitColName = "BaseUnitId";
                }
                else if (baseuid == 1)
                {
                    unitColName = " BuyUnitId";
                }
                else if (baseuid == 2)
                {
                    unitColName = "SaleUnitId";
                }
                else if (baseuid == 3)
                {
                    unitColName = "StockUnitId";
                }
                // With double units enabled, unit rows are kept unless their RateType is 1.
                // Otherwise only the base unit row qualifies.
                string IsBaseUnit_str = TelriDor.Web.Config.UserConfigSetting.DoubleUnit ? " AND p1.RateType<>1 " : " AND p1.IsBaseUnit=1 ";
                // PrintEntryCode is the default entry code. EntryCode joins all entry codes with
                // ';', and STUFF strips the leading separator; for example, codes A and B give
                // ";A;B", which becomes "A;B". The price table is inner-joined, so a unit with no
                // price row yields no result here.
                IHashObject template = dbContext.SelectFirstRow("SELECT  p2.UserCode,p2.FullName,\r\nISNULL((SELECT EntryCode FROM dbo.Bas_PType_EntryCode  WHERE IsDefaultEntryCode=1 AND UId=" + unitColName + " AND PID =p1.pid),'') AS PrintEntryCode,\r\n \r\nISNULL((SELECT STUFF((SELECT ';'+ EntryCode FROM dbo.Bas_PType_EntryCode  WHERE   PID =p1.pid AND UId=" + unitColName + "  FOR XML PATH('')),1,1,'')),'') AS EntryCode,\r\np1.UnitRate ,o.price AS preprice ,pr.PreSalePrice1,pr.PreSalePrice2,pr.PreSalePrice3,pr.PreSalePrice4,pr.PreSalePrice5,pr.PreSalePrice5,pr.PreSalePrice6,pr.PreSalePrice6,pr.PreSalePrice7,pr.PreSalePrice8,pr.PreSalePrice9,pr.PreSalePrice10,pr.TopSalePrice,pr.LowSalePrice,pr.RetailPrice\r\n                                                        FROM dbo.Sys_OperatorConfig o , dbo.Bas_PType_Unit_Assist p1\r\n                                                        INNER JOIN dbo.Bas_PType_Price pr ON pr.PID = p1.PID AND pr.UID=p1.UId\r\n                                                        inner join Bas_PType PP ON PP.PID = p1.PID\r\n                                                        INNER JOIN Bas_PType_Unit p2 ON p1.UId=p2.UId " + IsBaseUnit_str + "  WHERE p1.PID='" + pid + "' AND o.EID='" + SessionManager.EID + "' AND P1.UId='" + uid + "'");
                // When the first query finds nothing, a second query without the price and product
                // joins is tried. It returns no price-table columns and uses ',' as the separator,
                // and its default codes are limited to base-unit entries.
                if (template == null)
                {
                    template = dbContext.SelectFirstRow("SELECT  p2.UserCode,p2.FullName,  ISNULL((SELECT STUFF((SELECT ','+EntryCode FROM dbo.Bas_PType_EntryCode WHERE\r\nIsDefaultEntryCode=1 AND IsBaseUnit = 1 AND UId=p1.uid AND PID =p1.pid FOR XML PATH('')),1,1,'')),'') AS PrintEntryCode,\r\nISNULL((SELECT STUFF((SELECT ','+EntryCode FROM dbo.Bas_PType_EntryCode WHERE\r\nUId=p1.uid AND PID =p1.pid FOR XML PATH('')),1,1,'')),'') AS EntryCode,\r\np1.UnitRate ,o.price AS preprice\r\n                                                FROM dbo.Sys_OperatorConfig o , dbo.Bas_PType_Unit_Assist p1\r\n                                                INNER JOIN Bas_PType_Unit p2 ON p1.UId=p2.UId " + IsBaseUnit_str + "  WHERE p1.PID='" + pid + "' AND o.EID='" + SessionManager.EID + "' AND P1.UId='" + uid + "'");
                }
                // May be null when neither query matches this product, unit and operator.
                return template;
            }
        }

        [WebMethod]
        public Dictionary<string, List<string>> writeData(string pids, List<IHashObject> griddata)
        {
            var content = new Dictionary<string, List<string>>();
            IHashObjectList urlDt = new HashObjectList();
            Dictionary<string, string> prickleurl = new Dictionary<string, string>();
            urlDt = GetImgList(pids);
            if (urlDt.Count > 0)
            {
                foreach (var dt in urlDt)
                {
                    if (!prickleurl.ContainsKey(dt.GetValue<string>("pid")))
                    {
                        prickleurl.Add(dt.GetValue<string>("pid"), "/FxReport" + dt.GetValue<string>("url") + "&_id=" + dt.GetValue<string>("_id"));
                    }
                }
            }
            IHashObjectList dtUserDefine = new HashObjectList();
            IHashObjectList dtCodeValue = new HashObjectList();
            // User-defined columns of config module 1 and the whole code-value table are read
            // once, before the row loop, and reused for every row.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@configModuleid", "1");
                dtUserDefine = dbContext.Select("select DisplayName,UserDefineColumnName,DataTypeID,CodeTypeID from Sys_Column_UserDefine where ConfigModuleID=@configModuleid and IsUsed=1", dbParams);
                dtCodeValue = dbContext.Select("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue");
            }

            var objLst = new System.Collections.ArrayList();
            // Values are appended in a fixed order that must match the title arrays further down
            // position by position. Without the free item, the fixed part is 26 values plus 6 unit
            // values, which is 32 and matches the 32 titles.
            for (var i = 0; i < griddata.Count; i++)
            {
                var item = griddata[i];
                objLst.Add(item["usercode"].ToString());
                objLst.Add(item["fullname"].ToString());
                objLst.Add(item["name"] == null ? "" : item.GetValue<string>("name"));
                objLst.Add(item["price"] == null ? "" : item.GetValue<string>("price"));
                objLst.Add(item["printbarcode"] == null ? "" : item.GetValue<string>("printbarcode"));
                objLst.Add(item["standard"] == null ? "" : item["standard"].ToString());//规格
                objLst.Add(item["area"] == null ? "" : item["area"].ToString());//产地
                // The quantity takes the position titled nPrintFixedBarCount. When the key's value
                // is null it becomes "0".
                objLst.Add(item["qty"] == null ? "0" : item["qty"].ToString());//数量
                objLst.Add(item.GetValue<string>("type", ""));
                objLst.Add(item.GetValue<string>("usefullifeday", ""));//效期至
                // This conditional value is what makes the free-item title list one entry longer
                // (33 titles) than the other list.
                if (UserConfigSetting.IsFreeItem)
                {
                    objLst.Add(item.GetValue<string>("itemname", "")==null?"": item.GetValue<string>("itemname", ""));
                }
                objLst.Add(item.GetValue<string>("cargofullname", ""));
                var billdate = item.GetValue<string>("billdate", "");
                // A non-blank bill date is reduced to its date part in yyyy-MM-dd form, and blank
                // values pass through unchanged. A non-blank value that cannot be parsed makes
                // Convert.ToDateTime throw.
                objLst.Add(!string.IsNullOrWhiteSpace(billdate) ? Convert.ToDateTime(billdate).ToString("yyyy-MM-dd") : billdate);
                objLst.Add(item.GetValue<string>("goodsnumber", ""));
                objLst.Add(item.GetValue<string>("unitfullname", ""));
                objLst.Add(item.GetValue<string>("producedate", ""));
                objLst.Add(item.GetValue<string>("validdate", ""));
                objLst.Add(item.GetValue<string>("pcusercode", ""));
                objLst.Add(item.GetValue<string>("pcfullname", ""));
                objLst.Add(item.GetValue<string>("brandusercode", ""));
                objLst.Add(item.GetValue<string>("brandfullname", ""));
                objLst.Add(item.GetValue<string>("billcode", ""));
                objLst.Add(item.GetValue<string>("dealbfullname", ""));
                objLst.Add(item.GetValue<string>("kfullname", ""));
                objLst.Add(item.GetValue<string>("efullname", ""));
                objLst.Add(item.GetValue<string>("dfullname", ""));//部门
                objLst.Add(item.GetValue<string>("digitprice", ""));
                // unitinfo holds comma-separated "name-rate" pairs. For example, "box-12,case-48"
                // adds box, 12, case, 48 and then two empty strings for the missing third unit.
                string unitlist = item.GetValue<string>("unitinfo", "");
                unitlist = unitlist == null ? "" : unitlist;
                var units = unitlist.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Three pairs, six values, are always added whatever unitinfo holds. An entry
                // without a '-' after its first character gives two empty strings, which keeps the
                // row width constant.
                for (var j = 0; j < 3; j++) {
                    if (j < units.Length && units[j].IndexOf('-') > 0)
                    {
                        var unit = units[j].Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        objLst.Add(unit[0]);
                        objLst.Add(unit[1]);
                    }
                    else
                    {
                        objLst.Add("");
                        objLst.Add("");
                    }
                }
                
                //采购价1
                if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
                {
                    double value = Math.Round(item.GetValue<double>("prebuyprice1"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //采购价2
                if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
                {
                    double value = Math.Round(item.GetValue<double>("prebuyprice2"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //采购价
                if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
                {
                    double value = Math.Round(item.GetValue<double>("prebuyprice3"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //采购价
                if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
                {
                    double value = Math.Round(item.GetValue<double>("prebuyprice4"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //采购价
                if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
                {
                    double value = Math.Round(item.GetValue<double>("prebuyprice5"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //最高采购价
                if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                {
                    var value = Math.Round(item.GetValue<double>("topbuyprice"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价1
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice1"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价2
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice2"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价3
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice3"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价4
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice4"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价5
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice5"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价6
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice6"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价7
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice7"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价8
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice8"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价9
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice9"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //销售价10
                if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
                {
                    var value = Math.Round(item.GetValue<double>("presaleprice10"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //零售价
                if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
                {
                    var value = Math.Round(item.GetValue<double>("retailprice"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //最高指导价
                if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
                {
                    var value = Math.Round(item.GetValue<double>("topsaleprice"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }
                //最低零售价
                if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    var value = Math.Round(item.GetValue<double>("lowsaleprice"), DigitConfigSetting.GetRountDigit(DigitType.Price));
                    objLst.Add((value).ToString());
                }

                // One value per user-defined column, in the same order as the titles appended
                // after BuySaleColDeal.
                foreach (var userdefine in dtUserDefine)
                {
                    //当数据类型为代码时
                    if (Convert.ToInt32(userdefine["datatypeid"]) == 1)
                    {
                        // The column name is lower-cased to match the row keys. A missing key
                        // defaults to "0", so the cell is left empty instead of being looked up.
                        var codevalueid = Convert.ToInt32(item.GetValue<string>(userdefine["userdefinecolumnname"].ToString().ToLower(), "0"));
                        if (codevalueid == 0)
                        {
                            objLst.Add("");
                        }
                        else
                        {
                            // A linear search of all code values. When the id is not found, the
                            // cell is empty.
                            var value = dtCodeValue.FirstOrDefault(t => Convert.ToInt32(t["codevalueid"]) == codevalueid);
                            objLst.Add(value == null ? "" : value.GetValue<string>("codevalue", ""));
                        }
                    }
                    else
                    {
                        objLst.Add(item.GetValue<string>(userdefine["userdefinecolumnname"].ToString().ToLower(), ""));
                    }
                }
            }

            // Every row adds at least 32 values, so the list is empty only when griddata has no
            // rows.
            if (objLst.Count == 0)
            {
                BillHandleResultException.ThrowError("所选择的商品【打印的条码】都为空，请检查！");
            }

            // Converts the mixed list into strings, with null entries becoming "".
            var words = new string[objLst.Count];
            for (var j = 0; j < objLst.Count; j++)
            {
                if (objLst[j] == null)
                {
                    objLst[j] = "";
                }

                words[j] = objLst[j].ToString();
            }
            var BuySaleCol = new Dictionary<string, List<string>>();
            // Maps lower-cased price field names to their display names, used to title the enabled
            // price columns.
            var priceTitleList = getPriceTitleList();
            if (UserConfigSetting.IsFreeItem)
            {
                // Fixed titles in the exact order the row loop appends values, including the
                // free-item title used in this branch.
                var prevColTitles = new string[] { "编号", "品名", "简称", "单价", "条码", "规格", "产地", "nPrintFixedBarCount", "型号", "有效期", "自由项", "货位", "录单日期", "批号", "计量单位", "生产日期", "效期至", "商品类别编号", "商品类别名称", "商品品牌编号", "商品品牌名称", "单据编号", "往来单位", "仓库", "职员", "部门", "位数价格", "辅助单位1名称", "辅助单位1换算率", "辅助单位2名称", "辅助单位2换算率", "辅助单位3名称", "辅助单位3换算率" };
                // One width of "255" for each fixed title. The two arrays must stay the same
                // length.
                var prevColWidths = new string[] { "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255" };
                BuySaleCol = BuySaleColDeal(prevColTitles, prevColWidths, priceTitleList);
            }
            else
            {
                // The same titles without the free-item entry, 32 in all.
                var prevColTitles = new string[] { "编号", "品名", "简称", "单价", "条码", "规格", "产地", "nPrintFixedBarCount", "型号", "有效期", "货位", "录单日期", "批号", "计量单位", "生产日期", "效期至", "商品类别编号", "商品类别名称", "商品品牌编号", "商品品牌名称", "单据编号", "往来单位", "仓库", "职员", "部门", "位数价格", "辅助单位1名称", "辅助单位1换算率", "辅助单位2名称", "辅助单位2换算率", "辅助单位3名称", "辅助单位3换算率" };
                var prevColWidths = new string[] { "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255" };
                BuySaleCol = BuySaleColDeal(prevColTitles, prevColWidths, priceTitleList);
            }

            var colTitles = BuySaleCol["colTitles"];
            var colWidths = BuySaleCol["colWidths"];

            // User-defined titles are appended in the same order as their values in each row, each
            // with width "255".
            foreach (var userdefine in dtUserDefine)
            {
                colTitles.Add(userdefine["displayname"].ToString());
                colWidths.Add("255");
            }

            // The client can split "data" into rows of title-count length. For example, 2 rows
            // with no free item, 2 enabled prices and 1 user-defined column give 35 titles and 70
            // data strings.
            content.Add("title", colTitles);
            content.Add("width", colWidths);
            content.Add("data", words.AsList());
            return content;
        }

        /// <summary>
        /// Copies the fixed titles and widths and appends one title and one "255" width for each
        /// enabled price switch. It checks the switches in the same order as the value loop in
        /// writeData. A price name missing from priceTitleList gives whatever GetValue returns for
        /// an absent key.
        /// </summary>
        private Dictionary<string, List<string>> BuySaleColDeal(string[] colTitles, string[] colWidths, IHashObject priceTitleList)
        {
            var titles = new List<string>(colTitles);
            var widths = new List<string>(colWidths);

            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
            {
                titles.Add(priceTitleList.GetValue<string>("prebuyprice1"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
            {
                titles.Add(priceTitleList.GetValue<string>("prebuyprice2"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
            {
                titles.Add(priceTitleList.GetValue<string>("prebuyprice3"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
            {
                titles.Add(priceTitleList.GetValue<string>("prebuyprice4"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
            {
                titles.Add(priceTitleList.GetValue<string>("prebuyprice5"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
            {
                titles.Add(priceTitleList.GetValue<string>("topbuyprice"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice1"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice2"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice3"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice4"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice5"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice6"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice7"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice8"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice9"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
            {
                titles.Add(priceTitleList.GetValue<string>("presaleprice10"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
            {
                titles.Add(priceTitleList.GetValue<string>("retailprice"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
            {
                titles.Add(priceTitleList.GetValue<string>("topsaleprice"));
                widths.Add("255");
            }
            if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
            {
                titles.Add(priceTitleList.GetValue<string>("lowsaleprice"));
                widths.Add("255");
            }
            // Returns the two lists under the keys "colTitles" and "colWidths", which writeData
            // reads back by those names.
            return new Dictionary<string, List<string>>() { { "colTitles", titles }, { "colWidths", widths } };
        }

        /// <summary>
        /// Builds a map from each price field name, lower-cased, to its display name, covering
        /// every row of the price-name table.
        /// </summary>
        private IHashObject getPriceTitleList()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sql = "SELECT FiledName,SetName FROM dbo.Bas_PriceNameSet";
                var priceTitleList = new HashObject();
                foreach (var item in dbContext.Select(sql))
                {
                    priceTitleList.Add(item.GetValue<string>("filedname").ToLower(), item.GetValue<string>("setname"));
                }
                return priceTitleList;
            }
        }

        /// <summary>
        /// Reads the picture rows for the given product ids. Each row gets a url built from its
        /// pid, along with its name, _id and pid.
        /// </summary>
        private IHashObjectList GetImgList(string pids)
        {
            var pidList = new List<int>();
            // Splits on commas, trims spaces and single quotes, and keeps only integers. For
            // example, "'12', 7,x" gives 12 and 7, and a null input is treated as "".
            foreach (var part in (pids ?? "").Split(','))
            {
                int pid;
                // Only parsed integers reach the SQL text; every part that does not parse is
                // dropped.
                if (int.TryParse(part.Trim().Trim('\''), out pid))
                {
                    pidList.Add(pid);
                }
            }

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Any exception from the query returns an empty list instead of propagating.
                try
                {
                    return dbContext.Select("SELECT '/PtypeImage.gspx?style=ptype&pid='+convert(varchar,pid) as url,name,_id,pid FROM dbo.Bas_PType_Picture WHERE PID IN (" + string.Join(",", pidList) + ")");
                }
                catch
                {
                    return new HashObjectList();

                }
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Supplies the page title shown for this report.
            return new ReportPageInfo
            {
                PageTitle = "多商品条码打印"
            };
        }


    }
}

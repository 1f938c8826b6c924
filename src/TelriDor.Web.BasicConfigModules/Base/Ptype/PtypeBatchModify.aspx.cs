/*
 * Builds the set of product fields that can be batch-edited and sends it to the page, together
 * with setting flags, cost method choices, stock types, custom field lists and price labels. The
 * constructor fills the field map from fixed entries, entries gated by user and system settings,
 * and the custom controls of form "1". Initialize then filters that map again through
 * GetModifyFields and writes it to Context as one string. Because define is loaded in the
 * constructor, GetDefineFileds and GetDefineList can read it later without another query.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    /// <summary>
    /// Requires a logged-in user; each request gets a new instance, so the field map reflects the
    /// settings in force when the page is created.
    /// </summary>
    [NeedLogin]
    public class PtypeBatchModify : Page
    {
        /// <summary>
        /// Per instance, so every new page instance builds its own map in its constructor before
        /// Initialize reads it.
        /// </summary>
        private Dictionary<string, string> ModifyFileds { get; set; }

        /// <summary>
        /// Rows of custom controls for form "1"; GetDefineFileds reads the userdefinecolumnname and
        /// displayname columns, and GetDefineList also reads defaultname.
        /// </summary>
        private IHashObjectList define { get; set; }
        /// <summary>
        /// Some keys are added only when their setting is on, and GetModifyFields filters again on
        /// other settings, so a key can pass here and still be dropped there. For example, ifserial
        /// needs mngSerial and SerialNumberFunction here, while serialcount is always added but is
        /// hidden later when mngSerial is false.
        /// </summary>
        public PtypeBatchModify()
        {
            ModifyFileds = new Dictionary<string, string>();
            ModifyFileds["fullname"] = "商品全名";
            ModifyFileds["name"] = "商品简名";
            ModifyFileds["entrycode"] = "商品条码";
            ModifyFileds["standard"] = "商品规格";
            ModifyFileds["type"] = "商品型号";
            ModifyFileds["pycode"] = "商品拼音码";
            ModifyFileds["producingarea"] = "商品产地";
            ModifyFileds["comment"] = "商品备注";
            // Cost method can be edited only when Costing is 4, matching the costview value set in
            // Initialize.
            if (UserConfigSetting.Costing == 4)
            {
                ModifyFileds["costmethod"] = ("成本算法");
            }
            ModifyFileds["serialcount"] = ("序列号位数");
            ModifyFileds["usefullifeday"] = ("有效期（天）");
            ModifyFileds["ifuseentrycode"] = ("启用条码");
            ModifyFileds["ifusegoodsnum"] = ("批号管理");
            ModifyFileds["isservice"] = ("服务商品");
            if (UserConfigSetting.mngSerial && UserConfigSetting.SerialNumberFunction)
            {
                ModifyFileds["ifserial"] = ("强制序列号管理");
            }
            ModifyFileds["baseunitid"] = ("基本计量单位");
            ModifyFileds["saleunitid"] = ("销售默认单位");
            ModifyFileds["buyunitid"] = ("采购默认单位");
            ModifyFileds["stockunitid"] = ("存货默认单位");
            ModifyFileds["ktypeid"] = ("指定仓库");
            ModifyFileds["inventorytype"] = ("存货类型");
            ModifyFileds["stopbuy"] = ("停止采购");
            if (UserConfigSetting.mngcargospace)
            {
                ModifyFileds["cargoid"] = ("指定货位");
            }
            ModifyFileds["turnoverdays"] = ("参考周转天数");
            if (UserConfigSetting.UserPtypeBrand)
            {
                ModifyFileds["ptypebrand"] = ("商品品牌");
            }
            ModifyFileds["btypeid"] = ("供货商");
            ModifyFileds["ptypecategory"] = ("商品类别");
            ModifyFileds["stocktype"] = ("商品存货类型");
            ModifyFileds["productmanage"] = ("生产管理参数");
            ModifyFileds["workshop"] = ("指定车间");
            ModifyFileds["subcontract"] = ("指定委外加工单位");
            ModifyFileds["minbuyqty"] = ("最低采购量");
            // ProdcutClassify "1" or "999" enables the subcontract price field.
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999") 
            {
                ModifyFileds["subcontractprice"] = "委外加工单价";
            }
            if (UserConfigSetting.DoubleUnit)
            {
                ModifyFileds["units"] = ("批量新增计量单位");
            }
            if (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC)
            {
                ModifyFileds["qcitem"] = ("质检方案");
            }

            // Custom fields of form "1" are appended after the fixed fields; Dictionary.Add throws
            // if a custom column name matches a key already present.
            define = CustomDesignHelper.GetCustomControls("1");
            
            GetDefineFileds();
        }

        /// <summary>
        /// 初始化采购和销售价格参照
        /// </summary>
        protected void InitializePrePriceContext()
        {
            // Each flag is copied from LimitSetting as it stands, one per price column; the labels
            // for the same columns are read from Bas_PriceNameSet below.
            Context["PreBuyPrice1Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1;
            Context["PreBuyPrice2Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2;
            Context["PreBuyPrice3Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3;
            Context["PreBuyPrice4Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4;
            Context["PreBuyPrice5Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5;
            Context["TopBuyPriceEnabled"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE;
            Context["PreSalePrice1Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
            Context["PreSalePrice2Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
            Context["PreSalePrice3Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
            Context["PreSalePrice4Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
            Context["PreSalePrice5Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
            Context["PreSalePrice6Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
            Context["PreSalePrice7Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
            Context["PreSalePrice8Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
            Context["PreSalePrice9Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
            Context["PreSalePrice10Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10;
            Context["RetailPriceEnabled"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
            Context["TopSalePriceEnabled"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
            Context["LowSalePriceEnabled"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
            Context["ReferCostPriceEnabled"] = LimitSetting.LIMIT_REFERENCE_COSTPRICE;

            // Every row of Bas_PriceNameSet is read with no filter, so the Context keys depend on
            // the filedname values stored in the table.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = "SELECT * FROM Bas_PriceNameSet";
                var priceset = ctx.Select(sql);
                foreach (var dr in priceset)
                {
                    // Per price field, "<filedname>name" is the user's label, falling back to the
                    // default, and "<filedname>tagname" is always the default label.
                    Context[dr.GetValue<string>("filedname") + "name"] = string.IsNullOrEmpty(dr.GetValue<string>("setname")) ? dr.GetValue<string>("defaultname") : dr.GetValue<string>("setname");
                    Context[dr.GetValue<string>("filedname") + "tagname"] = dr.GetValue<string>("defaultname");
                }
            }
        }


        public override void Initialize()
        {
            // The base initialization runs before any page values are written to Context.
            base.Initialize();

            // Sent as "key=label" pairs joined by commas, e.g. "fullname=商品全名,name=商品简名".
            Context["ModifyFields"] = string.Join(",", GetModifyFields().Select(i => i.Key + "=" + i.Value));

            Context["IsT9Version"] = VersionInfo.IsS9Version();

            Context["IsUsedCargo"] = UserConfigSetting.mngcargospace;
            Context["DefaultSid"] = UserInfoSetting.SID;
            Context["IsStartSerial"] = UserConfigSetting.mngSerial;
            Context["UseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            // The same test on ProdcutClassify also decides, in GetModifyFields, whether
            // productmanage, workshop and subcontract are shown.
            Context["productclass"] = SysDataSetting.ProdcutClassify == "1";
            // These are the same three settings that gate the qcitem field in the constructor.
            Context["AllowQC"] = (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC);
            // 0 hides cost method, 1 is for ProdcutClassify "1", 2 for any other classify value.
            Context["costview"] = UserConfigSetting.Costing == 4 ? (SysDataSetting.ProdcutClassify == "1" ? 1 : 2) : 0;
            // costlist supplies the choices for the cost method field; costview above decides
            // whether that field is used.
            Context["costlist"] = GetCostList();
            Context["stocklist"] = GetStockList();
            // Combined, text and numeric custom field lists, each a comma-joined "key=label"
            // string built from define.
            Context["ddlList"] = GetDefineList(1);
            Context["textList"] = GetDefineList(2);
            Context["numberList"] = GetDefineList(3);

            InitializePrePriceContext();
        }

        /// <summary>
        /// Returns every stock type row, with columns renamed to stocktypeid and stocktypename plus
        /// type; no condition limits the rows.
        /// </summary>
        public IHashObjectList GetStockList()
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = @"select pst.id as stocktypeid,pst.fullname as stocktypename,pst.type from Bas_ptypestocktype pst ";
                return ctx.Select(sql);
            }
        }

        /// <summary>
        /// 返回科目列表
        /// </summary>
        [WebMethod]
        public IHashObjectList GetDefaultItem()
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Matches only rows whose UserCode is one of the two listed codes, ordered by
                // UserCode.
                string sql = @"select * from Ac_Items where UserCode in ('0333','0455') order by UserCode";
                return ctx.Select(sql);
            }
        }

        /// <summary>
        /// 获取成本算法
        /// </summary>
        public List<HashObject> GetCostList()
        {
            // Moving weighted (0) and monthly average (2) are always offered. If ProdcutClassify
            // is "0", the list order is 0, 2, 1, 3; for any other value it is 0, 2.
            var resultList = new List<HashObject>();
            resultList.Add(new HashObject(new Dictionary<string, object>() {
                { "costingmethod", 0 },
                { "text", "移动加权" },
            }));
            resultList.Add(new HashObject(new Dictionary<string, object>() {
                { "costingmethod", 2 },
                { "text", "全月平均" },
            }));
            // First-in-first-out (1) and manual (3) are offered only when ProdcutClassify is "0".
            if (SysDataSetting.ProdcutClassify == "0")
            {
                resultList.Add(new HashObject(new Dictionary<string, object>() {
                { "costingmethod", 1 },
                { "text", "先进先出" },
                
                }));
                resultList.Add(new HashObject(new Dictionary<string, object>() {
                { "costingmethod", 3 },
                { "text", "手工指定" },
                }));
            }
            return resultList;
        }

        /// <summary>
        /// Yields fields in insertion order, dropping those whose feature is switched off in the
        /// user settings.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, string>> GetModifyFields()
        {
            // Example: when DoubleUnit is false, units is never added in the constructor and
            // saleunitid, buyunitid and stockunitid are skipped here, so baseunitid is the only
            // unit field left.
            foreach (var i in ModifyFileds)
            {
                if (UserConfigSetting.mngSerial == false && (i.Key == "ifserial" || i.Key == "serialcount"))
                { continue; }
                if (UserConfigSetting.IfUseGoodsNumber == false && i.Key == "ifusegoodsnum")
                { continue; }
                // isservice is kept only when useserviceproduct is exactly 1; any other value
                // hides it.
                if (UserConfigSetting.useserviceproduct != 1 && i.Key == "isservice")
                { continue; }
                if (UserConfigSetting.DoubleUnit == false && (i.Key == "saleunitid" || i.Key == "buyunitid" || i.Key == "stockunitid"))
                { continue; }
                if (UserConfigSetting.UseAtypeFrom == false && i.Key == "inventorytype")
                    continue;
                // subcontractprice is not filtered here, so it stays visible when ProdcutClassify
                // is "999", even though the production fields are hidden.
                if (SysDataSetting.ProdcutClassify != "1" && (i.Key == "productmanage" || i.Key == "workshop" || i.Key == "subcontract"))
                    continue;
                yield return i;
            }
        }

        [WebMethod]
        public CustomDesignDto GetCustomData(string field)
        {
            // Uses form "1", the same form whose controls fill define.
            return CustomDesignHelper.GetCustomData("1",field);
        }

        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            // codeTypeID is passed through unchanged, and the helper's table is returned as it is.
            return CustomDesignHelper.GetCodeValue(codeTypeID);
        }

        private void GetDefineFileds()
        {
            // Each label is the displayname converted with ToString, and it becomes the value in
            // the map used by GetModifyFields.
            foreach (var column in define)
            {
                ModifyFileds.Add(column["userdefinecolumnname"].ToString(),column["displayname"].ToString());
            }
        }

        /// <summary>
        /// Type 1 combined, 2 text, 3 numeric custom fields, matched by text in defaultname; each
        /// entry is prefixed with a comma, so types 1 and 3 return a string starting with ',' and
        /// "" when nothing matches.
        /// </summary>
        public string GetDefineList(int type)
        {
            // Example: for type 2 with one text custom column u2 labelled Note, the result is the
            // fixed list, then ",u2=Note", then ",nulltext=空值". The fixed list holds the same
            // eight key/label pairs that start the constructor's map.
            var result = "";
            if (type == 2)
            {
                // Only the text list also carries the fixed text fields and the trailing nulltext
                // option.
                result = "fullname=商品全名,name=商品简名,entrycode=商品条码,standard=商品规格,type=商品型号,pycode=商品拼音码,producingarea=商品产地,comment=商品备注";
            }
            foreach (var column in define)
            {
                // The marker only has to appear somewhere in defaultname, and type stays the same
                // for the whole call, so each column is added at most once in a call.
                if (column["defaultname"].ToString().Contains("组合自定义") && type == 1)
                {
                    result = result + "," + column["userdefinecolumnname"].ToString() + "=" + column["displayname"].ToString();
                }
                if (column["defaultname"].ToString().Contains("文本自定义") && type == 2)
                {
                    result = result + "," + column["userdefinecolumnname"].ToString() + "=" + column["displayname"].ToString();
                }
                if (column["defaultname"].ToString().Contains("数字自定义") && type == 3)
                {
                    result = result + "," + column["userdefinecolumnname"].ToString() + "=" + column["displayname"].ToString();
                }
            }
            if (type == 2)
            {
                result = result + ",nulltext=空值";
            }
            return result;
        }
    }
}

/*
 * Builds the template context for a range-filter dialog from the single DbName page parameter.
 * InitializeContext splits DbName on commas. The first part picks the base-data kind, and the
 * optional second part becomes optypevalue. GetBaseTypeInfo looks up the dialog title and the code
 * and name field labels for that kind. SetParName adds a category label for the kinds that have
 * one, and two boolean flags are derived from the kind. Initialize calls base.Initialize first,
 * then InitializeContext.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Common.PageRefrences;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Common
{
    public class BaseFilterRange : Page<BaseFilterRangePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        private void InitializeContext()
        {
            // DbName is the kind, optionally followed by a comma and a second value. For example,
            // "jtype,3" gives strValue "jtype" and optypevalue "3", while plain "stock" gives
            // optypevalue 0. A null DbName throws here.
            string[] strSplit = pageParams.DbName.ToString().Split(',');
            string strValue = strSplit[0].ToString();
            if (strSplit.Length >1)
            {
                // The two branches store different types: the given text as a string, or the int 0
                // when no second part exists.
                Context["optypevalue"] = strSplit[1];
            }
            else
            {
                Context["optypevalue"] = 0;

            }
            // A kind with no entry in the table gets empty strings for all three labels rather
            // than an error.
            IHashObject reportLable = GetBaseTypeInfo(strValue);
            Context["reportname"] = reportLable["strReportName"];
            Context["usercode"] = reportLable["strUserCode"];
            Context["fullname"] = reportLable["strFullName"];

            // True only for ptypebyparname, jtype and gtype. btype still receives a parname label
            // in SetParName but leaves this flag false.
            Context["parentname"] = (strValue == "ptypebyparname" || strValue == "jtype" || strValue == "gtype");

            SetParName(strValue);

            // Both conditions are needed: the allloginuser kind and the POS start setting from
            // UserConfigSetting.
            Context["isloginuser"] = ((strValue == "allloginuser") && UserConfigSetting.IsPosStart);
        }

        private void SetParName(string dbName)
        {
            string parname = "";
            // Matching here is case-sensitive, unlike GetBaseTypeInfo. So "JType" would get its
            // labels there but an empty parname here.
            switch (dbName)
            {
                case "ptypebyparname":
                    parname = "商品类别：";
                    break;
                case "jtype":
                    parname = "客户类别：";
                    break;
                case "gtype":
                    parname = "供应商类别：";
                    break;
                case "btype":
                    parname = "往来单位类别：";
                    break;
                default:
                    break;
            }
            // Kinds without a case, including every kind not listed above, get an empty parname.
            Context["parname"] = parname;
        }

        private IHashObject GetBaseTypeInfo(string dbName)
        {
            string strReportName = "";
            string strUserCode = "";
            string strFullName = "";

            IHashObject hash = new HashObject();
            // Each entry is kind, title, code label and name label separated by commas. None of
            // the label texts may contain a comma, or Split would shift the fields.
            string[] strList = {"atype,请输入科目的筛选范围,科目编号：,科目名称：",
                "bas_ptype,请输入商品的筛选范围,商品编号：,商品名称：", "ptypebyparname,请输入商品的筛选范围,商品编号：,商品名称："
                , "btype,请输入单位的筛选范围,单位编号：,单位名称：","jtype,请输入客户的筛选范围,客户编号：,客户名称："
                , "gtype,请输入供货商的筛选范围,供货商编号：,供货商名称：","stock,请输入仓库的筛选范围,仓库编号：,仓库名称：", "bas_employee,请输入职员的筛选范围,职员编号：,职员名称："
                , "checke,请输入制单人的筛选范围,制单人编号：,制单人名称：","bas_department,请输入部门的筛选范围,部门编号：,部门名称："
                , "Bas_AreaType,请输入地区的筛选范围,地区编号：,地区名称：","loginuser,请输入操作员的筛选范围,操作员编号：,操作员名称："
                , "allloginuser,请输入操作员的筛选范围,操作员编号：,操作员名称：","RepairAutoType,请输入维修车型的筛选范围,维修车型编号：,维修车型名称："
                , "RepairItems,请输入维修项目的筛选范围,维修项目编号：,维修项目名称：","CombList,请输入套餐的筛选范围,套餐编号：,套餐名称："
                , "bas_stype,请输入分支机构的筛选范围,分支机构编号：,分支机构名称：","acbank,请输入银行账户的筛选范围,银行账号：,账户名称："
                , "goodsdepository,请输入货位的筛选范围,货位编号：,货位名称："
                , "Ac_FixedAssets,请输入固定资产的筛选范围,固定资产编号：,固定资产名称："
                , "AcOtherGains,请输入其他收入的筛选范围,其他收入编号：,其他收入名称："
                , "AcCurrency,请输入币种的筛选范围,币种编号：,币种名称："
                , "cargotype,请输入货位的筛选范围,货位编号：,货位名称：", "branchinfo,请输入门店档案的筛选范围,门店编号,门店名称"
                ,"posinfo,请输入POS的筛选范围,POS编号,POS名称","taxinfo,请输入税务资料的筛选范围,税种编码,税种名称", "salesman,请输入业务员的筛选范围,业务员编号：,业务员名称："
                ,"bas_btype,请输入结算单位的筛选范围,结算单位编号：,结算单位名称：","Ac_Items,请输入项目的筛选范围,项目编号：,项目名称："
                ,"bas_brand,请输入品牌的筛选范围,品牌编号：,品牌名称："
                ,"Bas_OftenTextCustom,请输入常用文本自定义的筛选范围,常用文本自定义编号：,常用文本自定义内容："};
            // The loop never breaks. If two entries shared a kind, the last one would win.
            foreach (string p in strList)
            {
                string[] str = p.ToString().Split(',');
                // Both sides are lowercased, so "Bas_AreaType" and "bas_areatype" select the same
                // entry.
                if (dbName.ToLower() == str[0].ToString().ToLower())
                {
                    strReportName = str[1];
                    strUserCode = str[2];
                    strFullName = str[3];

                }
            }
            hash["strReportName"] = strReportName;

            hash["strUserCode"] = strUserCode;
            hash["strFullName"] = strFullName;
            return hash;
        }
    }
}

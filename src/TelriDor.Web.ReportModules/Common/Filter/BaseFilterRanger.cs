/*
 * Fills the Context of a range filter page for one kind of base record. Initialize runs the base
 * setup, then InitializeContext reads the DbName parameter, splits off an optional optype and
 * passes the base type to GetBaseTypeInfo for the title and the code and name labels. SetParName
 * and two flags then decide whether a category label, a parent field and the login-user option are
 * shown. The page keeps no state of its own beyond pageParams and the Context keys it writes.
 */
using System;
using Galbenia.Web.Script;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;


namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class BaseFilterRanger : Page<BaseFilterRangePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }
        private void InitializeContext()
        {
            // DbName has the form "type[,optype]"; for example "jtype,2" gives base type jtype and
            // optype 2. Without a second part, optype is 0.
            string[] strArr = pageParams.DbName.ToString().Split(',');
            // Split always returns at least one element, so index 0 exists; an empty DbName gives
            // an empty base type that matches no entry, and all labels come out empty.
            string strBaseType = strArr[0].ToString();
            if (strArr.Length > 1)
            {
                // Only the second part is used, so "jtype,2,9" still gives optype "2".
                this.Context["optypevalue"] = strArr[1];
            }
            else
            {
                // This branch stores the number 0 and the other stores a string, so the type of
                // optypevalue depends on the input.
                this.Context["optypevalue"] = 0;
            }

            // This lookup ignores case, but the checks below and SetParName compare exactly. So
            // "JType" gets the customer labels but no parent field and no category label.
            Galbenia.Web.Script.IHashObject obj = GetBaseTypeInfo(strBaseType);
            this.Context["reportname"] = obj["strReportName"];
            this.Context["usercode"] = obj["strUserCode"];
            this.Context["fullname"] = obj["strFullName"];
            // Only these three types show a parent category field. The btype type has a category
            // label but no parent field.
            this.Context["parentname"] = (strBaseType == "ptypebyparname") || (strBaseType == "jtype") || (strBaseType == "gtype");
            SetParName(strBaseType);
                   // The login-user option is on only for allloginuser, and only when POS is
                   // enabled.
                   this.Context["isloginuser"] = strBaseType == "allloginuser" && UserConfigSetting.IsPosStart;
        }

        /// <summary>
        /// Maps the four types that have categories to their label. Any other type still writes an
        /// empty string, so parname is always present in the Context.
        /// </summary>
        private void SetParName(string dbName)
        {
            string strParName = "";
            switch (dbName)
            {
                case "ptypebyparname":
                    strParName = "商品类别：";
                    break;
                case "jtype":
                    strParName = "客户类别：";
                    break;
                case "gtype":
                    strParName = "供应商类别：";
                    break;
                case "btype":
                    strParName = "往来单位类别：";
                    break;
            }
            this.Context["parname"] = strParName;
        }


        /// <summary>
        /// Each entry is "key,title,code label,name label", split on commas, so the labels must not
        /// contain commas. Keys match case-insensitively; if none matches, all three are empty.
        /// </summary>
        private Galbenia.Web.Script.IHashObject GetBaseTypeInfo(string dbName)
        {
            // These stay empty when no entry matches, so the returned object always holds all
            // three keys.
            string strReportName = "";
            string strUserCode = "";
            string strFullName = "";
            Galbenia.Web.Script.IHashObject hs = new Galbenia.Web.Script.HashObject();
            //数组模块
            string[] arrBasetype ={
                                    "atype,请输入科目的筛选范围,科目编号：,科目名称：",
                                    "bas_ptype,请输入商品的筛选范围,商品编号：,商品名称：",
                                    "ptypebyparname,请输入商品的筛选范围,商品编号：,商品名称：",
                                    "btype,请输入单位的筛选范围,单位编号：,单位名称：",
                                    "jtype,请输入客户的筛选范围,客户编号：,客户名称：",
                                    "gtype,请输入供货商的筛选范围,供货商编号：,供货商名称：",
                                    "stock,请输入仓库的筛选范围,仓库编号：,仓库名称：",
                                    "bas_employee,请输入职员的筛选范围,职员编号：,职员名称：",
                                    "maker,请输入制单人的筛选范围,制单人编号：,制单人名称：",
                                    "bas_department,请输入部门的筛选范围,部门编号：,部门名称：",
                                    "Bas_AreaType,请输入地区的筛选范围,地区编号：,地区名称：",
                                    "loginuser,请输入操作员的筛选范围,操作员编号：,操作员名称：",
                                    "allloginuser,请输入操作员的筛选范围,操作员编号：,操作员名称：",
                                    "RepairAutoType,请输入维修车型的筛选范围,维修车型编号：,维修车型名称：",
                                    "RepairItems,请输入维修项目的筛选范围,维修项目编号：,维修项目名称：",
                                    "CombList,请输入套餐的筛选范围,套餐编号：,套餐名称：",
                                    "bas_stype,请输入分支机构的筛选范围,分支机构编号：,分支机构名称：",
                                    "acbank,请输入银行账户的筛选范围,银行账号：,账户名称：",
                                    "goodsdepository,请输入货位的筛选范围,货位编号：,货位名称：",
                                    "Ac_FixedAssets,请输入固定资产的筛选范围,固定资产编号：,固定资产名称：",
                                    "AcOtherGains,请输入其他收入的筛选范围,其他收入编号：,其他收入名称：",
                                    "AcCurrency,请输入币种的筛选范围,币种编号：,币种名称：",
                                    "cargotype,请输入货位的筛选范围,货位编号：,货位名称：",
                                    "branchinfo,请输入门店档案的筛选范围,门店编号,门店名称",
                                    "posinfo,请输入POS的筛选范围,POS编号,POS名称",
                                    "taxinfo,请输入税务资料的筛选范围,税种编码,税种名称",
                                    "salesman,请输入业务员的筛选范围,业务员编号：,业务员名称：",
                                    "bas_btype,请输入结算单位的筛选范围,结算单位编号：,结算单位名称：",
                                    "Ac_Items,请输入项目的筛选范围,项目编号：,项目名称：",
                                    };
            // The loop does not stop at a match, so a later duplicate key would overwrite an
            // earlier one.
            foreach (string s in arrBasetype)
            {
                // Every entry in the table has exactly four comma-separated parts, so indexes 1 to
                // 3 exist for any entry that matches.
                string[] arrPart = s.ToString().Split(',');
                // Both sides are lowered before comparing, so "bas_areatype" matches the
                // "Bas_AreaType" entry.
                if (dbName.ToLower() == arrPart[0].ToString().ToLower())
                {
                    strReportName = arrPart[1];
                    strUserCode = arrPart[2];
                    strFullName = arrPart[3];
                }
            }
            // InitializeContext reads the result back under these exact key names.
            hs["strReportName"] = strReportName;
            hs["strUserCode"] = strUserCode;
            hs["strFullName"] = strFullName;
            return hs;
        }
    }
    [Serializable]
    public class BaseFilterRangePageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        /// <summary>
        /// Holds the base type, optionally followed by a comma and an optype, for example "gtype"
        /// or "jtype,2".
        /// </summary>
        public string DbName { get; set; }
    }
}

/*
 * Serves the page for batch-editing business-partner records. The constructor builds a map from
 * field key to display label. It adds the isoutsourcing entry only when
 * SysDataSetting.ProdcutClassify is "1" or "999", then adds each custom column returned for
 * custom-design group "2". Initialize runs afterwards: it copies the page parameter Btype into
 * BtypeType and publishes the filtered map, version, cargo, branch, price-type and custom-field
 * lists into the page Context. The two web methods let the browser fetch custom-field data and
 * code values on demand through CustomDesignHelper, using the same group "2".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;

using Galbenia.Web.Script;
using Galbenia.Web;

using TelriDor.Web.Core;
using Galbenia.Web.Ajax;

using System.Data.SqlClient;

using System.Transactions;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.DataValidate;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign.Dtos;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// NeedLogin restricts the page to logged-in users; page parameters arrive as
    /// BtypeBatchModifyParam through base.pageParams.
    /// </summary>
    [NeedLogin]
    public class BtypeBatchModify : ParamsPagerController<BtypeBatchModifyParam>
    {
        #region 
        /// <summary>
        /// The Btype of this request, set by Initialize and read by GetModifyFields.
        /// </summary>
        private int BtypeType { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize and before GetModifyFields runs on the next line, because
            // the filter there reads it; the map {areaid=地区, eid=关联职员, ...} becomes the string
            // "areaid=地区,eid=关联职员,...".
            BtypeType = base.pageParams.Btype;
            //参数
            base.Context["ModifyFields"] = string.Join(",", GetModifyFields().Select(i => i.Key + "=" + i.Value));

            base.Context["IsT9Version"] = VersionInfo.IsS9Version();
            base.Context["IsUsedCargo"] = TelriDor.Web.Config.UserConfigSetting.mngcargospace;

            base.Context["DefaultSid"] = TelriDor.Web.Config.UserInfoSetting.SID;

            //价格类型名称设置工具类
            PriceNameSetUtils priceNameSetUtils = base.Resolve<PriceNameSetUtils>();
            base.Context["buyprice"] = priceNameSetUtils.GetBuyPriceTypeList(2);
            base.Context["saleprice"] = priceNameSetUtils.GetSalePriceTypeList(2);

            // Same test the constructor uses to add isoutsourcing, so this page flag and the field
            // map agree.
            base.Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";//是否加工单位

            //自定义字段，我只要下拉列表，文本，数字三个控件类型，批量设置倒是都支持了但界面有点复杂
            base.Context["ddlList"] = GetDefineList(1);
            // Type 2 yields the built-in text fields, then custom text columns, then a trailing
            // nulltext entry.
            base.Context["textList"] = GetDefineList(2);
            // Type 3 yields only custom number columns, so it is an empty string when none are
            // defined.
            base.Context["numberList"] = GetDefineList(3);
        }
        #region 前台需要批量修改的字段
        /// <summary>
        /// Each page instance builds its own field map in its constructor.
        /// </summary>
        Dictionary<string, string> ModifyFileds { get; set; }
        /// <summary>
        /// Runs before Initialize, so the map cannot depend on page parameters; the per-request
        /// BtypeType filter is applied later in GetModifyFields.
        /// </summary>
        public BtypeBatchModify()
        {
            ModifyFileds = new Dictionary<string, string>();
            ModifyFileds["areaid"] = "地区";
            ModifyFileds["eid"] = "关联职员";
            ModifyFileds["buyprice"] = "适用进价";
            ModifyFileds["salepricetype"] = "适用售价";
            ModifyFileds["ckarlimittime"] = "收款期限";
            ModifyFileds["ckpaymentltime"] = "付款期限";
            ModifyFileds["cqdays"] = "收款超期提前预警天数";
            ModifyFileds["fkcqdays"] = "付款超期提前预警天数";
            ModifyFileds["dzwarningday"] = "收款对账日提前预警";
            ModifyFileds["fkdzwarningdays"] = "付款对账日提前预警";
            ModifyFileds["dzdays"] = "收款每月对账日期";
            ModifyFileds["fkdzdays"] = "付款每月对账日期";
            ModifyFileds["chkskmonthday"] = "启用收款月结日";
            ModifyFileds["chkfkmonthday"] = "启用付款月结日";
            ModifyFileds["pricetrackenable"] = "启用价格跟踪";
            ModifyFileds["salediscount"] = "销售折扣";
            ModifyFileds["buydiscount"] = "采购折扣"; 
            ModifyFileds["comment"] = "备注";
            ModifyFileds["name"] = "往来单位简名";
            ModifyFileds["pycode"] = "往来单位拼音码";
            ModifyFileds["tel1"] = "往来单位电话1";
            ModifyFileds["tel2"] = "往来单位电话2";
            ModifyFileds["tel3"] = "往来单位电话3";
            ModifyFileds["fax"] = "往来单位传真";
            ModifyFileds["email"] = "往来单位电子邮件";
            ModifyFileds["www"] = "往来单位网络地址";
            ModifyFileds["postcode"] = "往来单位邮编";
            ModifyFileds["telandaddress"] = "往来单位地址";
            ModifyFileds["taxnumber"] = "往来单位税号";
            ModifyFileds["bankandacount"] = "往来单位银行账号";
            ModifyFileds["bankname"] = "往来单位银行户名";
            ModifyFileds["bank"] = "往来单位开户银行";

            
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                ModifyFileds["isoutsourcing"] = "启用委外加工单位";
            }
            ModifyFileds["credit"] = "信用额度";

            ModifyFileds["expcmp"] = "快递公司";

            #region 处理自定义字段列表设置
            // Must be loaded here before GetDefineFileds, and before Initialize calls
            // GetDefineList, because both iterate define.
            define = CustomDesignHelper.GetCustomControls("2");
            GetDefineFileds();

            #endregion
        }
        
        /// <summary>
        /// Lazily yields the map entries and skips isoutsourcing when BtypeType is 1, so with Btype
        /// 1 the published list lacks it even if ProdcutClassify added it.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, string>> GetModifyFields()
        {
            foreach (var item in ModifyFileds)
            {
                // Depends on BtypeType, which Initialize sets.
                if (BtypeType==1 && item.Key == "isoutsourcing")
                {
                    continue;
                }
                yield return item;
            }
        }
        #endregion
        #region 自定义字段列表
        /// <summary>
        /// Custom controls for group "2"; each item is read below through its userdefinecolumnname,
        /// displayname and defaultname keys.
        /// </summary>
        private IHashObjectList define { get; set; }
        /// <summary>
        /// 自定义字段列表DataTabe转LIST
        /// </summary>
        /// <returns></returns>
        private void GetDefineFileds()
        {
            foreach (IHashObject item in define)
            {
                // Add throws ArgumentException if a custom column name equals a key already in the
                // map, whereas the indexer assignments above overwrite.
                ModifyFileds.Add(item["userdefinecolumnname"].ToString(), (item)["displayname"].ToString());
            }
        }

        #endregion

        #region 自定义字段列表设置
        /// <summary>
        /// Builds a comma-separated key=label string from define, picking items whose defaultname
        /// contains 组合自定义 for type 1, 文本自定义 for type 2 and 数字自定义 for type 3; any other type returns
        /// an empty string. Example: type 3 with one number column c1 labelled Weight returns
        /// ",c1=Weight", with a leading comma because the start string is empty.
        /// </summary>
        public string GetDefineList(int type)
        {
            string strDefineList = "";
            //往来列表

            if (type == 2)
                strDefineList = @"comment=备注,name=往来单位简名,pycode=往来单位拼音码,tel1=往来单位电话1,tel2=往来单位电话2,tel3=往来单位电话3,fax=往来单位传真
                                ,email=往来单位电子邮件,www=往来单位网络地址,postcode = 往来单位邮编, telandaddress= 往来单位地址
                                ,taxnumber=往来单位税号,bankandacount=往来单位银行账号,bankname= 往来单位银行户名,bank=往来单位开户银行";
            
            foreach (IHashObject item in define)
            {
                if (((item)["defaultname"]).ToString().Contains("组合自定义") && type == 1)
                {
                    strDefineList = strDefineList + ","
                                                   + ((item)["userdefinecolumnname"]).ToString() + "="
                                                   + ((item)["displayname"]).ToString();
                }
                if (((item)["defaultname"]).ToString().Contains("文本自定义") && type == 2)
                {
                    strDefineList = strDefineList + ","
                                                   + ((item)["userdefinecolumnname"]).ToString() + "="
                                                   + ((item)["displayname"]).ToString();
                }
                if (((item)["defaultname"]).ToString().Contains("数字自定义") && type == 3)
                {
                    strDefineList = strDefineList + ","
                                                   + ((item)["userdefinecolumnname"]).ToString() + "="
                                                   + ((item)["displayname"]).ToString();
                }
            }

            // nulltext=空值 is appended only for the text list, after the built-in and custom
            // entries.
            if (type == 2)
                strDefineList = strDefineList + ",nulltext=空值";
            return strDefineList;
        }
        #endregion


        /// <summary>
        /// 获取自定义列表数据
        /// </summary>
        /// <param name="field">列名</param>
        /// <returns></returns>
        [WebMethod]
        public CustomDesignDto GetCustomData(string field)
        {

            // Uses group "2", matching the constructor's GetCustomControls call, so the lookup
            // covers the same custom columns listed on this page.
            var customDto = CustomDesignHelper.GetCustomData("2", field);
            return customDto;
        }

        /// <summary>
        /// 获取自定义编码数据
        /// </summary>
        /// <param name="codeTypeID">编码ID</param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetCodeValue(int codeTypeID)
        {
            // Delegates directly, with no filtering by page parameters.
            return CustomDesignHelper.GetCodeValue(codeTypeID);
        }
        #endregion
    }

    /// <summary>
    /// 批量修改往来
    /// </summary>
    [Serializable]
    public class BtypeBatchModifyParam : PageBaseParams
    {
        /// <summary>
        /// Copied into BtypeBatchModify.BtypeType during Initialize; the value 1 hides the
        /// isoutsourcing field.
        /// </summary>
        public int Btype { get; set; }

        
    }
}

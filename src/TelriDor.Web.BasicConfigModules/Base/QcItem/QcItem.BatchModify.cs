/*
 * Builds the context for the page that edits many quality-check items at once. The constructor
 * fills a map of modifiable field keys to display labels: fixed fields first, then the
 * custom-designed controls of form "100". Those controls are loaded once into define and shared by
 * the constructor and GetDefineList. Initialize then writes the serialized field map, the stock
 * types read fresh from the database and the custom columns split by kind into Context as
 * comma-joined key=label strings.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    /// <summary>
    /// Runs with the same edit-page parameter type as the single-item edit page.
    /// </summary>
    public class QcItemBatchModify : QcItemPage<QcItemEditPageParams>
    {
        /// <summary>
        /// t9UI界面的勾选字段
        /// </summary>
        private Dictionary<string, string> ModifyFileds { get; set; }
        /// <summary>
        /// Custom control definitions for form "100". Each row is read through its
        /// userdefinecolumnname, displayname and defaultname entries.
        /// </summary>
        IHashObjectList define { get; set; }
        public QcItemBatchModify()
        {
            // Each page instance builds its own field list.
            ModifyFileds = new Dictionary<string, string>();
            ModifyFileds["fullname"] = "质检项目名称";
            ModifyFileds["name"] = "质检项目简名";
            ModifyFileds["pycode"] = "质检项目拼音码";
            ModifyFileds["eid"] = "质检员";

            // The range field is offered only when the product classification setting is "1" or
            // "999", the same test the edit page uses for its ProdcutClassify flag.
            if (Config.SysDataSetting.ProdcutClassify == "1" || Config.SysDataSetting.ProdcutClassify == "999")
                ModifyFileds["pqradius"] = "质检范围";

            ModifyFileds["pqnorm"] = "质检标准";
            ModifyFileds["comment"] = "备注";

            // define must be assigned before GetDefineFileds runs, because that method enumerates
            // it. A custom column named like a fixed key such as "name" would make Add throw here.
            define = CustomDesign.CustomDesignHelper.GetCustomControls("100");
            GetDefineFileds();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Serializes the map as one string, e.g. "fullname=<label>,name=<label>,…", which the
            // page must split on commas and then on "=".
            Context["ModifyFields"] = String.Join(",", ModifyFileds.Select(i => i.Key + "=" + i.Value));
            Context["IsT9Version"] = Web.Core.VersionInfo.IsS9Version();
            Context["DefaultSid"] = Config.UserInfoSetting.SID;
            Context["stocklist"] = GetStockList();
            // Kinds 1, 2 and 3 select combo, text and numeric custom columns respectively.
            Context["ddlList"] = GetDefineList(1);
            Context["textList"] = GetDefineList(2);
            Context["numberList"] = GetDefineList(3);
        }

        /// <summary>
        /// Appends every custom control as column name to display name after the fixed fields, so
        /// custom columns can be batch modified too.
        /// </summary>
        private void GetDefineFileds()
        {
            foreach (var item in define)
            {
                ModifyFileds.Add(item["userdefinecolumnname"].ToString(), item["displayname"].ToString());
            }
        }
        public IHashObjectList GetStockList()
        {
            // Resolves the connection factory under the name "". The using block disposes the
            // connection after the rows are read.
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var list = conn.Select("select pst.id as stocktypeid,pst.fullname as stocktypename,pst.type " +
                    "from Bas_ptypestocktype pst ");
                return list;
            }
        }
        /// <summary>
        /// Builds a comma-joined key=label string of the custom columns whose defaultname contains
        /// the marker for the requested kind. Because each match adds its own leading comma, kinds
        /// 1 and 3 start with "," and return "" when nothing matches. For example, kind 1 with one
        /// combo column "ud1" labelled "A" gives ",ud1=A".
        /// </summary>
        public string GetDefineList(int type)
        {
            string str = "";
            if (type == 2)
            {
                // Kind 2 seeds the list with the five built-in text fields, so the custom text
                // columns follow them with their leading comma.
                str = "fullname=质检项目名称,name=质检项目简名,pycode=质检项目拼音码,pqnorm=质检标准,comment=备注";
            }
            foreach (var item in define)
            {
                // The continue statements let an item join at most one list even if its
                // defaultname contains more than one marker.
                if (item["defaultname"].ToString().Contains("组合自定义") && type == 1)
                {
                    str += "," + item["userdefinecolumnname"] + "=" + item["displayname"];
                    continue;
                }
                if (item["defaultname"].ToString().Contains("文本自定义") && type == 2)
                {
                    str += "," + item["userdefinecolumnname"] + "=" + item["displayname"];
                    continue;
                }
                if (item["defaultname"].ToString().Contains("数字自定义") && type == 3)
                {
                    str += "," + item["userdefinecolumnname"] + "=" + item["displayname"];
                    continue;
                }
            }
            // Kind 2 always ends with a "nulltext" entry after the custom columns.
            if (type == 2)
            {
                str += ",nulltext=空值";
            }
            return str;
        }
    }
}

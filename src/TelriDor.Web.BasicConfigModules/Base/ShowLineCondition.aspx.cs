/*
 * Builds the page Context for a condition selector that shows either an "all" caption or the name
 * of one chosen base-info record. InitContext reads dbname and typeid from the page parameters and
 * asks GetBaseInfo for the caption and hint that belong to that table name. It then resolves the
 * single-record name, using fixed text for the 99999 entries of two tables and
 * ApplicationUtil.GetBaseFullName for everything else. The results and a small parameter object
 * are placed in Context for the page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.OpManage.Core;


namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// ShowLineCondition 的摘要说明
	/// </summary>
	[NeedLogin]
	public class ShowLineCondition : Page
	{
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }
        /// <summary>
        /// 初始化页面上下文设置
        /// </summary>
        private void InitContext()
        {
            string strname = string.Empty;
            string strhint = string.Empty;
            string strcaption = string.Empty;
            //默认全部类型
            string typename = pageParams["dbname"].ToString();
            string typeid = pageParams["typeid"].ToString();
            string vername = "商品";
            // The caption lookup runs on the raw dbname, so "employee1" still finds its own entry
            // in the table before it is renamed below.
            IHashObject obj = GetBaseInfo(typename, vername);
            strcaption = obj["strcaption"].ToString();
            strhint = obj["strhint"].ToString();
            // The rename happens only after the caption lookup, so the full-name lookup uses
            // employee while the captions stay those of the employee1 entry.
            if (typename == "employee1")
                typename = "employee";
            // For typeid 99999 under these two tables, fixed text is used instead of a database
            // lookup; the string comparisons are exact and case-sensitive.
            if (typename == "bas_btype" && typeid == "99999") //往来单位 其他单位
            {
                strname = "其他单位";
            }
            else if (typename == "bas_areatype" && typeid == "99999")//地区选择 藕地区
            {
                strname = "其他地区";
                                       
            }
            else
            {
                // salesman is resolved against the employee table, just like employee1.
                strname = ApplicationUtil.GetBaseFullName(typename == "salesman" ? "employee" : typename, typeid, true);        
            }
            // pds carries the selected typeid, with intvalue "0", for the page to use.
            IHashObject pds = new HashObject();
            pds["typeid"] = typeid;
            pds["intvalue"] = "0";

            Context["pds"] = pds;
            Context["strhint"] = strhint;
            Context["strallcaption"] = strcaption;//全部类型显示
            Context["strsinglecaption"] = strname;//单个类型显示

            Context["isshowUrl"] = pageParams["isshowUrl"].ToString();
        }

        /// <summary>
        /// 按照表名dbname获取对应的引导及全称
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        private IHashObject GetBaseInfo(string dbname, string verName)
        {
            //初始化参数;
            string strcaption = "无此基本信息";
            string strhint = "无此基本信息";
            IHashObject retobj = new HashObject();
            List<string> namelist = new List<string>();
            // Each entry has the form "tablename,all-caption,hint"; the product entry builds its
            // texts from verName.
            namelist.AddRange(new string[] { "ptype," + "所有" + verName+"（管辖" + verName+"）,请选择" + verName,
            "bas_btype,所有往来单位（管辖往来单位）,请选择往来单位","jsbtype,所有结算单位（管辖结算单位）,请选择结算单位",
            "kbtype,所有客户（管辖客户）,请选择客户","gbtype,所有供货商（管辖供货商）,请选择供货商","bas_employee,所有经手人（管辖经手人）,请选择经手人",
            "employee1,所有业务员（管辖业务员）,请选择业务员","bas_Stock,所有仓库（管辖仓库）,请选择仓库","atype,所有科目（管辖科目）,请选择科目","bas_department,所有部门（管辖部门）,请选择部门",
            "Bas_AreaType,所有地区（管辖地区）,请选择地区","qp_repairitems,所有维修项目（管辖维修项目）,请选择维修项目","bas_Stype,所有分支机构（管辖分支机构）,请选择分支机构","qp_repairautoinfo,所有维修车辆（管辖维修车辆）,请选择维修车辆",
            "qp_repairautotype,所有维修车型（管辖维修车型）,请选择维修车型","qp_repairsetmeal,所有维修套餐（管辖维修套餐）,请选择维修套餐",
            "Ac_FixedAssets,所有固定资产,请选择固定资产","salesman,所有业务员(管辖业务员),请选择业务员","Ac_Items,所有项目(管辖项目),请选择项目","Bas_OftenTextCustom,所有常用自定义,请选择自定义","Bas_PQItems,所有质检项目,请选择质检项目"
            });
            foreach (string a in namelist)
            {
                // Splitting on the ASCII comma yields three parts because the caption texts
                // contain no ASCII commas; for example, dbname "kbtype" matches the fourth entry
                // and takes its second and third parts.
                string[] array = a.Split(',');
                if (dbname == array[0].ToString())
                {
                    strcaption = array[1].ToString(); ;
                    strhint = array[2].ToString();
                    // The first matching entry wins; when nothing matches, both outputs keep their
                    // default text.
                    break;
                }
            }
            retobj["strcaption"] = strcaption;
            retobj["strhint"] = strhint;
            return retobj;
        }

	}
}

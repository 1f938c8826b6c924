/*
 * Builds a selection page for one kind of base record. From DbName and TypeId, Initialize puts a
 * hint, an "all" caption and the chosen record's full name into the context. GetBaseInfo looks the
 * captions up in a fixed table keyed by DbName. GetBaseFullName reads the name from the database,
 * gives fixed labels for some special codes, and sends customer, supplier and settlement kinds to
 * bas_btype. Captions are taken with the original DbName before employee1 is remapped, so they
 * follow the requested kind while the name lookup uses the real table.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Data;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Common.ReportTraveler
{
    public class LineTraveler : ParamsPagerController<LineTravelerPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // 页面初始化
            var p1 = String.Empty;
            string p2 = String.Empty;
            string p3 = String.Empty;
            // DbName and TypeId must be non-null, or ToString throws a NullReferenceException.
            var p4 = pageParams.DbName.ToString();
            var p5 = pageParams.TypeId.ToString();
            // GetBaseInfo runs twice with the same key and returns the same pair each time: index
            // 0 is the "all" caption and index 1 is the hint.
            p2 = GetBaseInfo(p4)[0].ToString();
            p3 = GetBaseInfo(p4)[1].ToString();
            // employee1 reads its names from bas_employee, after its captions were already taken
            // from the employee1 entry.
            if (p4 == "employee1")
            {
                p4 = "bas_employee";
            }
            // For bas_btype and bas_areatype, TypeId 99999 gets a fixed label and no query.
            if (p4 == "bas_btype" && p5 == "99999")
            {
                p1 = "其他单位";
            }
            else if (p4 == "bas_areatype" && p5 == "99999")
            {
                p1 = "其他地区";
            }
            else
            {
                // salesman has its own captions but reads its names from bas_employee.
                p1 = GetBaseFullName(p4 == "salesman" ? "bas_employee" : p4, p5);
            }

            // pds gives the template the type id, with intvalue fixed at "0".
            IHashObject dicValue = new HashObject();
            dicValue["typeid"] = p5;
            dicValue["intvalue"] = "0";

            Context["pds"] = dicValue;
            Context["strhint"] = p3;
            Context["strallcaption"] = p2;
            Context["strsinglecaption"] = p1;
        }

        /// <summary>
        /// 获取接收总标题和提示
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public string[] GetBaseInfo(string dbName)
        {
            // 返回bas标题和提示的两个变量
            string[] bais = new string[2] { "无此基本信息", "无此基本信息" };
            
            // Each entry is the key, the "all" caption and the hint, separated by commas. An
            // unknown key leaves both slots at the "no such info" default. The loop keeps scanning
            // after a match, so the last matching entry wins.
            String[] basclass = new String[] { 
            "bas_ptype,所有商品（管辖商品）,请选择商品",
            "bas_btype,所有往来单位（管辖往来单位）,请选择往来单位",
            "jsbtype,所有结算单位（管辖结算单位）,请选择结算单位",
            "kbtype,所有客户（管辖客户）,请选择客户",
            "gbtype,所有供货商（管辖供货商）,请选择供货商",
            "bas_employee,所有经手人（管辖经手人）,请选择经手人",
            "employee1,所有业务员（管辖业务员）,请选择业务员",
            "bas_stock,所有仓库（管辖仓库）,请选择仓库",
            "atype,所有科目（管辖科目）,请选择科目",
            "bas_department,所有部门（管辖部门）,请选择部门",
            "bas_areatype,所有地区（管辖地区）,请选择地区",
            "stype,所有分支机构（管辖分支机构）,请选择分支机构",
            "Ac_FixedAssets,所有固定资产,请选择固定资产",
            "salesman,所有业务员(管辖业务员),请选择业务员"
            };
            foreach (String clss in basclass)
            {
                String[] strs = clss.Split(',');
                if (dbName == strs[0].ToString())
                {
                    bais[0] = strs[1].ToString();
                    bais[1] = strs[2].ToString();

                }
            }
            return bais;

        }

        /// <summary>
        /// 获取基本信息全名
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public string GetBaseFullName(string dbName, string typeid)
        {

            //如果为以上三个项目全部替换成往来单位
            if (dbName == "kbtype" || dbName == "gbtype" || dbName == "jsbtype")
            {
                // Customer, supplier and settlement kinds all read from bas_btype.
                dbName = "bas_btype";
            }

            //取全名
            string retstr;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The fixed labels for stock 10000 and department 99999 are checked first; atype
                // goes to ac_items through GetItemsFullanme.
                if (dbName == "stock" && typeid == "10000")
                    retstr = "代销仓库";
                else if (dbName == "department" && typeid == "99999")
                    retstr = "其他部门";
                else if (dbName == "atype")
                    retstr = GetItemsFullanme(db, typeid);
                else
                {
                    // A table name cannot be passed as a parameter, so it is wrapped in brackets
                    // with each ] doubled, while typeid goes in as @typeid; for example, a]b
                    // becomes [a]]b].
                    string sql = "select usercode,fullname from [" + (dbName ?? "").Replace("]", "]]") + "] where typeid=@typeid";
                    var sqlParams = new SqlDbParameters { { "@typeid", typeid } };
                    // Only the first matching row is used; a null result means no record and
                    // yields an empty name.
                    var tempdt = db.ExecuteFirstRowSQL(sql, sqlParams);
                    if (tempdt != null)
                    {
                        // The employee whose usercode is admin shows as all handlers, and a branch
                        // named 总部 shows as the branches under control; for btype, the name is
                        // prefixed with the code in parentheses, such as (001)Name.
                        if ((dbName).ToLowerEquals("bas_employee") && (tempdt["usercode"].ToString() == "admin"))
                            retstr = "全部经手人";
                        else if (tempdt["fullname"].ToString() == "总部" && dbName.ToLower() == "stype")
                            retstr = "所辖分支机构";
                        else if (dbName == "btype")
                            retstr = "(" + tempdt["usercode"].ToString() + ")" + tempdt["fullname"].ToString();
                        else
                            retstr = tempdt["fullname"].ToString();
                    }
                    else
                    {
                        retstr = "";
                    }
                }
            }
            return retstr;
        }

        private static string GetItemsFullanme(IDbContext db, string typeid)
        {
            DataRow tempdt = null;
            var sqlParams = new SqlDbParameters { { "@typeid", typeid } };
            // Ids longer than four characters are matched on typeid and shorter ones on AID; for
            // example, 00001 uses typeid and 1001 uses AID.
            if (typeid.Length > 4)
            {
                tempdt = db.ExecuteFirstRowSQL("select Top 1 fullname  from ac_items where  typeid=@typeid", sqlParams);
            }
            else
            {
                tempdt = db.ExecuteFirstRowSQL("select Top 1 fullname  from ac_items where AID=@typeid", sqlParams);
            }

            // A missing item returns an empty string rather than null.
            if (tempdt == null)
            {
                return "";
            }
            return tempdt["fullname"].ToString();
        }
    }
    /// <summary>
    /// 参数页面类
    /// </summary>
    [Serializable]
    public class LineTravelerPageParams : PageBaseParams
    {
        public string DbName { get; set; }

        public string TypeId { get; set; }

        public int ID { get; set; }
    }
}

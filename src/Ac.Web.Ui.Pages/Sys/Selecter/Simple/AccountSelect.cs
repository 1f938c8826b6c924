/*
 * Account picker page that builds a tree of parent accounts, a currency option string and a paged
 * grid of accounts. When opened from project setup, it also fills a grid of already chosen
 * accounts. All account filtering lives in the static GetDataList, which is shared by the GetList
 * web method and by AccountSelectDataSource, whose DoQuery calls it with the stored parameters.
 * Tree and list both treat TypeId "99999" as the all-accounts node, which GetTreeData places under
 * a synthetic root with TypeId "00000".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Galbenia.Web.Script;
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Galbenia.Web.Extensions;
using Ac.Web.Core;
using SqlSugar;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    [NeedLogin]
    public class AccountSelect : PageController<Models.Ac_Bas_Account_Dto>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetSelectorDataSource(QuerySchemeType.AccountSelect);//财务用

            // The root value "00000" matches the synthetic root row that GetTreeData inserts.
            Context["dataTableTree"] = new DbTreeDataSource(GetTreeData(), "FullName", "TypeId", "ParId", "00000");

            var bll = new Ac.Web.Core.Selecter.BaseInfoQueryService();
            Context["dataPTypeUnit"] = bll.GetPTypeUnitlistStr();

            var cList = bll.GetCurrencylist();//取数据库对应帐套可用的币种
            // Removes only the first currency flagged sysrow. The break also stops the loop right
            // after the list changes.
            for (int i = 0; i < cList.Count; i++)
            {
                if (cList[i].sysrow) { cList.Remove(cList[i]); break; }
            }
            // Pseudo-entry 9999 is put first as the all-currencies choice, so the list is never
            // empty.
            cList.Insert(0, new Models.Ac_Bas_Currency_Dto() { cid = 9999, fullname = "所有币种" });
            string strCurrency = string.Empty;
            // Builds comma-separated id=name pairs: entries 9999 and 3 give "9999=所有币种,3="
            // followed by that currency's name. The leading comma is then cut.
            foreach (var p in cList)
            {
                strCurrency += "," + p.cid + "=" + p.fullname;
            }
            if (!strCurrency.IsNullOrEmpty()) { strCurrency = strCurrency.Substring(1); }

            var queryParams = pageParams ?? new Models.Ac_Bas_Account_Dto();
            // An empty TypeId falls back to the all-accounts node.
            queryParams.TypeId = queryParams.TypeId.IsNullOrEmpty() ? "99999" : queryParams.TypeId;
            Context["Text"] = queryParams.FullName;
            Context["dataCurrency"] = strCurrency;
            // A Sid of 0 makes GetDataList use the login user's Sid.
            queryParams.Sid = 0;
            Context["GridDataSource"] = new AccountSelectDataSource(queryParams);//查询条件器

            // This applies only for source ProjectSetEdit, compared case-insensitively. Values is
            // split on commas and entries that are not whole numbers are dropped, so "12, x,34"
            // gives "12,34". If none parse, "0" keeps the IN list non-empty.
            if (string.Equals(queryParams.Source, "ProjectSetEdit", StringComparison.OrdinalIgnoreCase) && !queryParams.Values.IsNullOrEmpty())
            {
                string ids = string.Join(",", queryParams.Values.Split(',')
                    .Select(v => { long id; return long.TryParse(v.Trim(), out id) ? id.ToString() : null; })
                    .Where(v => v != null));
                Context["GridRightDataSource"] = DbManger.Ado.GetDataTable(string.Format("SELECT Id,TypeId,SonNum,FullName,UserCode FROM Ac_Bas_Account WHERE Id in ({0})", ids.Length == 0 ? "0" : ids));
            }
            else
            {
                Context["GridRightDataSource"] = null;
            }
        }

        /// <summary>
        /// 获取符合条件
        /// </summary>
        [WebMethod]
        public ObjResult<List<Models.Ac_Bas_Account_Dto>> GetList(Models.Ac_Bas_Account_Dto par)
        {
            return new ObjResult<List<Models.Ac_Bas_Account_Dto>>(GetDataList(par).OrderBy(p => p.UserCode).ToList());
        }

        public static List<Models.Ac_Bas_Account_Dto> GetDataList(Models.Ac_Bas_Account_Dto par)
        {
            Expressionable<Models.Ac_Bas_Account_Db> where = new Expressionable<Models.Ac_Bas_Account_Db>();
            // A Sid of 0 means the login user's Sid.
            var sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            where.And(p => p.Sid == sid);
            where.And(p => p.IsStop == false);
            // There are three modes. Any check flag or name text starts a search over leaf
            // accounts (SonNum 0). The search is limited to TypeId's direct children unless TypeId
            // is 99999, requires every set flag, and matches the text in name, code or PyCode.
            // Without flags or text, 99999 lists level-1 accounts whose TypeId is 10 characters
            // long, and any other TypeId lists its direct children.
            if (par.CheckBtype || par.CheckDepartment || par.CheckPtype || par.CheckStock || par.CheckEmployee || par.CheckProject || par.CheckBrand || par.CheckStype || par.ValidQty || !par.FullName.IsNullOrEmpty())
            {
                where.AndIF(par.TypeId != "99999", p => p.ParId == par.TypeId);
                where.AndIF(par.CheckBtype, p => p.CheckBtype);
                where.AndIF(par.CheckDepartment, p => p.CheckDepartment);
                where.AndIF(par.CheckPtype, p => p.CheckPtype);
                where.AndIF(par.CheckEmployee, p => p.CheckEmployee);
                where.AndIF(par.CheckProject, p => p.CheckProject);
                where.AndIF(par.CheckBrand, p => p.CheckBrand);
                where.AndIF(par.CheckStype, p => p.CheckStype);
                where.AndIF(par.ValidQty, p => p.ValidQty);
                where.AndIF(par.CheckStock, p => p.CheckStock);
                if (!par.FullName.IsNullOrEmpty())
                {
                    where.And(p => p.FullName.Contains(par.FullName) || p.UserCode.Contains(par.FullName) || p.PyCode.Contains(par.FullName));
                }
                where.And(p => p.SonNum == 0);
            }
            else if (par.TypeId == "99999")
            {
                where.And(p => p.Leveal == 1 && p.TypeId.Length == 10);
            }
            else//不为全部时即为最后级
            {
                where.And(p => p.ParId == par.TypeId);
            }

            // For source 7000, accounts already linked to a cashier account of the same Sid are
            // left out. When Values holds the cashier account being edited, that record's own link
            // is not counted, so its account stays selectable.
            var list = DbManger.Queryable<Models.Ac_Bas_Account_Db>().Where(where.ToExpression())
                //现金管理中现金账户设置，区分现金账户和银行账户
                .WhereIF(!par.Source.IsNullOrEmpty() && par.Source== "7000", @" id not in (select aid from Ac_Bas_Cashier_Account where Sid = @sid " + (!par.Values.IsNullOrEmpty() ? "and id != @id" : string.Empty) + " )", new { id = par.Values, sid = sid })
                .ToList().OrderBy(s => s.UserCode).MappingList<Models.Ac_Bas_Account_Dto>();

            if (list.Count == 0)
            {
                return list;
            }

            string empty = string.Empty;
            // Content joins the names of the set flags with 、: CheckBtype and CheckProject give
            // "往来单位、项目". Substring(1) drops the leading separator, and no flags give an empty
            // string.
            list.ForEach(p =>
            {
                string content = (p.CheckBtype ? "、往来单位" : empty) + (p.CheckDepartment ? "、部门" : empty) + (p.CheckEmployee ? "、职员" : empty)
                    + (p.CheckStock ? "、仓库" : empty) + (p.CheckBrand ? "、品牌" : empty) + (p.CheckStype ? "、分支机构" : empty)
                    + (p.CheckProject ? "、项目" : empty) + (p.CheckPtype ? "、商品" : empty);
                p.Content = content.Length > 1 ? content.Substring(1) : empty;
            });

            return list;
        }

        private DataTable GetTreeData()
        {
            // Only accounts that have children become tree nodes.
            var list = DbManger.Queryable<Models.Ac_Bas_Account_Db>().Where(p => p.Sid == LoginUserInfo.Sid && p.SonNum > 0)
                        .OrderBy(p => p.Type)
                        .Select<AtypeTree>(p => new AtypeTree { FullName = p.FullName, TypeId = p.TypeId, ParId = p.ParId }).ToList();

            // SingleOrDefault expects at most one row with that name, which is renamed for
            // display.
            var model = list.SingleOrDefault(p => p.FullName == "所有者权益");
            if (model != null)
            {
                model.FullName = "权益类";
            }

            // An empty result returns an empty table without the synthetic rows.
            if (list.Count == 0)
            {
                return new DataTable();
            }
            DataTable dt = list.ToDataTable<AtypeTree>();
            var newDr = dt.NewRow();
            newDr["FullName"] = "全部";
            newDr["TypeId"] = "99999";
            newDr["ParId"] = "00000";
            // Both rows are inserted at index 0, so the root ends up first and the all-accounts
            // row second, with its ParId pointing at the root.
            dt.Rows.InsertAt(newDr, 0);

            var newRoot = dt.NewRow();
            newRoot["FullName"] = "根节点";
            newRoot["TypeId"] = "00000";
            newRoot["ParId"] = "-1";

            dt.Rows.InsertAt(newRoot, 0);

            return dt;
        }

        [Serializable]
        public class AccountSelectDataSource : DbPagerDataSource<Models.Ac_Bas_Account_Dto>
        {
            public AccountSelectDataSource(Models.Ac_Bas_Account_Dto par)
            {
                queryParams = par;
            }

            /// <summary>
            /// The results arrive ordered by UserCode from GetDataList.
            /// </summary>
            protected override DataTable DoQuery()
            {
                return GetDataList(queryParams).ToDataTable<Models.Ac_Bas_Account_Dto>();
            }
        }

        [Serializable]
        public class AtypeTree
        {
            /// <summary>
            /// The property names must match the column names passed to DbTreeDataSource.
            /// </summary>
            public string TypeId { get; set; }
            public string ParId { get; set; }
            public string FullName { get; set; }
        }
    }
}

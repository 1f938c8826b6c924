/*
 * Serves the edit page for one account item and lets the user step to the previous, next, first or
 * last item of the list it was opened from. Initialize fills the page Context from the request
 * parameters and the base class's field-enable rules. Then, depending on FromPage (list, line or
 * query), it re-runs that pager's data source, finds the current AID and stores the neighbour ids
 * plus a CSS class for each of the four navigation buttons. GetAcEntry repeats the same lookup for
 * an AJAX call and returns the record's fields read from the table row, so the page can switch
 * records in place.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList
{
    /// <summary>
    /// Access requires a login and the SeePage power item, checked through Ac_ItemsLimitValidator.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(Ac_ItemsLimitValidator), Ac_ItemsPagePowerItem.SeePage)]
    public class Ac_FixedAssetsEdit : Ac_itemListPage<Ac_itemsEditPageParams>
    {
        /// <summary>
        /// Builds the template Context for the first page load. Navigation ids start at -1 and stay
        /// there if FromPage is not list, line or query, or if the current AID is not in the source
        /// table. In either case all four buttons end up disabled.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The form values come from the request's page parameters, not from the database;
            // GetAcEntry is the path that reads them from the data source row.
            var data = new HashObject();
            data["usercode"] = pageParams.UserCode;
            data["fullname"] = pageParams.FullName;
            data["name"] = pageParams.Name;
            data["pycode"] = pageParams.PyCode;

            data["comment"] = pageParams.Comment;
            data["type"] = pageParams.Type;
            Context["Aid"] = pageParams.Aid;
            Context["edittype"] = pageParams.Type;
            Context["obj"] = data;
            Context["parid"] = pageParams.ParId;
            Context["sysrow"] = pageParams.Sysrow;
            string title = pageParams.TypeName;
            Context["typename"] = title;
            // Fills stypeenabled, atypeenabled and the two column widths; it needs pageParams
            // already set.
            SetControlVisible();
            // The title starts empty and only gets the edit suffix below when Aid is positive, so
            // a new item (Aid 0 or less) has no title text from this method.
            Context["title"] = "";
            // -1 means no such row; the Can* flags below treat any value not greater than 0 as
            // unavailable.
            var preAid = -1;
            var nextAid = -1;
            var firstAid = -1;
            var lastAid = -1;
            if (pageParams.FromPage == "list")
            {
                // The pager data source registered under PageId holds the list the user came from.
                // GetQuery(false) re-runs it, and DefaultView.ToTable copies the rows in the
                // view's current sort and filter order, so row positions match what the list
                // showed.
                Ac_itemsListDataSource listdatasource = this.GetPagerDataSource(pageParams.PageId) as Ac_itemsListDataSource;
                DataTable dt = listdatasource.GetQuery(false).DefaultView.ToTable();
                //将过滤表达式拼接起来,得到前一个和后一个的数据人员aid
                DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
                // An AID that is no longer in the result, for example because it was filtered out,
                // leaves all four ids at -1.
                if (rows.Length != 0)
                {
                    // The position of the first matching row is where the data source looks for
                    // the previous and next ids; first and last depend only on the table.
                    int rowindex = dt.Rows.IndexOf(rows[0]);
                    preAid = listdatasource.GetPreID(dt.Rows, rowindex);
                    nextAid = listdatasource.GetNextID(dt.Rows, rowindex);
                    firstAid = listdatasource.GetFirstID(dt.Rows);
                    lastAid = listdatasource.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                // Same lookup as the list branch, against the data source type used by the line
                // page.
                Ac_itemsListLineDataSource listdatasource = this.GetPagerDataSource(pageParams.PageId) as Ac_itemsListLineDataSource;
                DataTable dt = listdatasource.GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
                if (rows.Length != 0)
                {
                    int rowindex = dt.Rows.IndexOf(rows[0]);
                    preAid = listdatasource.GetPreID(dt.Rows, rowindex);
                    nextAid = listdatasource.GetNextID(dt.Rows, rowindex);
                    firstAid = listdatasource.GetFirstID(dt.Rows);
                    lastAid = listdatasource.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "query")
            {
                // Same lookup again, against the query page's data source; unlike GetAcEntry, a
                // missing AID here is not an error.
                Ac_itemsListQueryDataSource listdatasource = this.GetPagerDataSource(pageParams.PageId) as Ac_itemsListQueryDataSource;
                DataTable dt = listdatasource.GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
                if (rows.Length != 0)
                {
                    int rowindex = dt.Rows.IndexOf(rows[0]);
                    preAid = listdatasource.GetPreID(dt.Rows, rowindex);
                    nextAid = listdatasource.GetNextID(dt.Rows, rowindex);
                    firstAid = listdatasource.GetFirstID(dt.Rows);
                    lastAid = listdatasource.GetLastID(dt.Rows);
                }
            }
            if (pageParams.Aid > 0)
            {
                // Edit mode is inferred from a positive Aid.
                Context["title"] = "--修改";
            }
            Context["modify"] = pageParams.Modify;
            Context["frompage"] = pageParams.FromPage;
            Context["preaid"] = preAid;
            Context["nextaid"] = nextAid;
            Context["firstaid"] = firstAid;
            Context["lastaid"] = lastAid;
            // Example: Aid 15 with preAid 12 and firstAid 10 gives an empty class, so the button
            // is enabled. On the first row Aid 10 equals firstAid, so the button gets
            // gobtn-disabled even if preAid were positive. Next, First and Last follow the same
            // rule against lastAid or firstAid.
            Context["CanGoPre"] = (preAid > 0 && pageParams.Aid != firstAid) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = (nextAid > 0 && pageParams.Aid != lastAid) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = (firstAid > 0 && pageParams.Aid != firstAid) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = (lastAid > 0 && pageParams.Aid != lastAid) ? "" : "gobtn-disabled";
        }
        /// <summary>
        /// 获取拼音码
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPinyinCode(string v)
        {
            // Exposes StringUtils.GetPinyinCode to the page script with its second argument fixed
            // to true.
            return StringUtils.GetPinyinCode(v, true);
        }
        /// <summary>
        /// 根据版本 设置界面字段是否启用
        /// </summary>
        // 设置不同版本不同界面
        private void SetControlVisible()
        {
            // Writes hpanelenabled, stypeenabled, atypeenabled and version into Context; the
            // checks below read two of those keys back.
            GetControlEnable(Context, pageParams);

            // The keys hold booleans, so ToString gives True or False, which bool.Parse accepts.
            // When stype is disabled and atype is enabled, the widths are 100 and 140.
            if (!bool.Parse(Context["stypeenabled"].ToString()) && bool.Parse(Context["atypeenabled"].ToString()))
            {
                Context["stypewidth"] = 100;
                Context["atypewidth"] = 140;
            }
            else if (bool.Parse(Context["stypeenabled"].ToString()) && !bool.Parse(Context["atypeenabled"].ToString()))
            {
                // When only atype is disabled, stype gets the wide 337 width and atype drops to
                // 100.
                Context["stypewidth"] = 337;
                Context["atypewidth"] = 100;
            }
            else
            {
                // Covers both enabled. GetControlEnable clears at most one of the two flags, so
                // from it both disabled cannot reach this branch.
                Context["stypewidth"] = 110;
                Context["atypewidth"] = 140;
            }
        }

        /// <summary>
        /// 根据来源页面获取当前数据，以及单据的上一个 下一个
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetAcEntry(Ac_itemsEditPageParams pageParams)
        {
            // Result bag for the page script. Navigation keys are always filled; record fields are
            // filled only when the AID is found.
            IHashObject cm = new HashObject();

            var preAid = -1;
            var nextAid = -1;
            var firstAid = -1;
            var lastAid = -1;
            // Each branch repeats Initialize's lookup, then copies the found row's columns into
            // cm. The branches differ in the data source type. Only the list branch copies parid,
            // and only the query branch throws when the AID is missing.
            if (pageParams.FromPage == "list")
            {
                Ac_itemsListDataSource listdatasource = this.GetPagerDataSource(pageParams.PageId) as Ac_itemsListDataSource;
                DataTable dt = listdatasource.GetQuery(false).DefaultView.ToTable();
                //将过滤表达式拼接起来,得到前一个和后一个的数据人员aid
                DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
                if (rows.Length != 0)
                {
                    int rowindex = dt.Rows.IndexOf(rows[0]);
                    preAid = listdatasource.GetPreID(dt.Rows, rowindex);
                    nextAid = listdatasource.GetNextID(dt.Rows, rowindex);
                    firstAid = listdatasource.GetFirstID(dt.Rows);
                    lastAid = listdatasource.GetLastID(dt.Rows);
                    cm["usercode"] = rows[0]["usercode"];
                    cm["fullname"] = rows[0]["fullName"];
                    cm["comment"] = rows[0]["comment"];
                    // type is echoed from the request rather than read from the row.
                    cm["type"] = pageParams.Type;
                    cm["name"] = rows[0]["Name"];
                    cm["pycode"] = rows[0]["PyCode"];

                    cm["parid"] = rows[0]["parid"];
                    cm["Aid"] = rows[0]["Aid"];
                    cm["sysrow"] = rows[0]["sysrow"];
                    cm["deleted"] = rows[0]["deleted"];
                    cm["feerate"] = rows[0]["feerate"];
                    // The row's TypeName picks the category title: C, L, G, E, A and H each map to
                    // a title. Any other code leaves the title empty, and it still gets the edit
                    // suffix when Aid is positive.
                    string typename = rows[0]["TypeName"].ToString();
                    string title = "";
                    if (typename == "C")
                    {
                        title = "资产项";
                    }
                    else if (typename == "L")
                    {
                        title = "负债项";
                    }
                    else if (typename == "G")
                    {
                        title = "其他收入";
                    }
                    else if (typename == "E")
                    {
                        title = "费用类型";
                    }
                    else if (typename == "A")
                    {
                        title = "所有者权益";
                    }
                    else if (typename == "H")
                    {
                        title = "成本类";
                    }
                    // Example: TypeName C with Aid 42 gives 资产项--修改 as the title.
                    if (pageParams.Aid > 0)
                    {
                        title += "--修改";
                    }
                    cm["title"] = title;
                    cm["typename"] = typename;
                }
            }
            else if (pageParams.FromPage == "line")
            {
                Ac_itemsListLineDataSource listdatasource = this.GetPagerDataSource(pageParams.PageId) as Ac_itemsListLineDataSource;
                DataTable dt = listdatasource.GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
                if (rows.Length != 0)
                {
                    int rowindex = dt.Rows.IndexOf(rows[0]);
                    preAid = listdatasource.GetPreID(dt.Rows, rowindex);
                    nextAid = listdatasource.GetNextID(dt.Rows, rowindex);
                    firstAid = listdatasource.GetFirstID(dt.Rows);
                    lastAid = listdatasource.GetLastID(dt.Rows);
                    cm["usercode"] = rows[0]["usercode"];
                    cm["fullname"] = rows[0]["fullName"];
                    cm["comment"] = rows[0]["comment"];
                    cm["type"] = pageParams.Type;
                    cm["name"] = rows[0]["Name"];
                    cm["pycode"] = rows[0]["PyCode"];
                    cm["Aid"] = rows[0]["Aid"];
                    cm["sysrow"] = rows[0]["sysrow"];
                    cm["deleted"] = rows[0]["deleted"];
                    cm["feerate"] = rows[0]["feerate"];
                    // Same title mapping as the list branch; parid is not copied in this branch.
                    string typename = rows[0]["TypeName"].ToString();
                    string title = "";
                    if (typename == "C")
                    {
                        title = "资产项";
                    }
                    else if (typename == "L")
                    {
                        title = "负债项";
                    }
                    else if (typename == "G")
                    {
                        title = "其他收入";
                    }
                    else if (typename == "E")
                    {
                        title = "费用类型";
                    }
                    else if (typename == "A")
                    {
                        title = "所有者权益";
                    }
                    else if (typename == "H")
                    {
                        title = "成本类";
                    }
                    if (pageParams.Aid > 0)
                    {
                        title += "--修改";
                    }
                    cm["title"] = title;
                    cm["typename"] = typename;
                }
            }
            else if (pageParams.FromPage == "query")
            {
                Ac_itemsListQueryDataSource listdatasource = this.GetPagerDataSource(pageParams.PageId) as Ac_itemsListQueryDataSource;
                DataTable dt = listdatasource.GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
                if (rows.Length != 0)
                {
                    int rowindex = dt.Rows.IndexOf(rows[0]);
                    preAid = listdatasource.GetPreID(dt.Rows, rowindex);
                    nextAid = listdatasource.GetNextID(dt.Rows, rowindex);
                    firstAid = listdatasource.GetFirstID(dt.Rows);
                    lastAid = listdatasource.GetLastID(dt.Rows);
                    cm["usercode"] = rows[0]["usercode"];
                    cm["fullname"] = rows[0]["fullName"];
                    cm["comment"] = rows[0]["comment"];
                    cm["type"] = pageParams.Type;
                    cm["name"] = rows[0]["Name"];
                    cm["pycode"] = rows[0]["PyCode"];
                    cm["Aid"] = rows[0]["Aid"];
                    cm["sysrow"] = rows[0]["sysrow"];
                    cm["deleted"] = rows[0]["deleted"];
                    cm["feerate"] = rows[0]["feerate"];
                    // Same title mapping as the other two branches.
                    string typename = rows[0]["TypeName"].ToString();
                    string title = "";
                    if (typename == "C")
                    {
                        title = "资产项";
                    }
                    else if (typename == "L")
                    {
                        title = "负债项";
                    }
                    else if (typename == "G")
                    {
                        title = "其他收入";
                    }
                    else if (typename == "E")
                    {
                        title = "费用类型";
                    }
                    else if (typename == "A")
                    {
                        title = "所有者权益";
                    }
                    else if (typename == "H")
                    {
                        title = "成本类";
                    }
                    if (pageParams.Aid > 0)
                    {
                        title += "--修改";
                    }
                    cm["title"] = title;
                    cm["typename"] = typename;
                }
                else
                {
                    // A missing AID from the query source reaches the caller as an error whose
                    // message asks for a refresh. The list and line sources instead return only
                    // the -1 navigation keys.
                    throw new Exception("该项目不存在或已被删除，请刷新后重试！");
                }
            }
            cm["modify"] = pageParams.Modify;
            cm["frompage"] = pageParams.FromPage;
            cm["preaid"] = preAid;
            cm["nextaid"] = nextAid;
            cm["firstaid"] = firstAid;
            cm["lastaid"] = lastAid;
            // Same enable rule as Initialize, so the button state after an AJAX move matches a
            // fresh page load.
            cm["CanGoPre"] = (preAid > 0 && pageParams.Aid != firstAid) ? "" : "gobtn-disabled";
            cm["CanGoNext"] = (nextAid > 0 && pageParams.Aid != lastAid) ? "" : "gobtn-disabled";
            cm["CanGoFirst"] = (firstAid > 0 && pageParams.Aid != firstAid) ? "" : "gobtn-disabled";
            cm["CanGoLast"] = (lastAid > 0 && pageParams.Aid != lastAid) ? "" : "gobtn-disabled";
            return cm;
        }

    }
}

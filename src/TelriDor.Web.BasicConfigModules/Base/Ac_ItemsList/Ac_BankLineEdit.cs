/*
 * Prepares the edit page for one account item and answers an Ajax request that loads a
 * neighbouring item into that page. Initialize copies the page parameters into Context for the
 * template and sets field widths through SetControlVisible. It then picks the pager data source
 * for the list the user came from ("list", "line" or "query"), finds the current AID among its
 * rows and works out the previous, next, first and last AIDs for the navigation buttons.
 * GetAcEntry repeats that lookup for a requested AID, fills a fresh HashObject from the matched
 * row, builds a title from TypeName and returns it. Both methods use -1 for "no neighbour found"
 * and the class "gobtn-disabled" for a button that is switched off.
 */
#region

#region

using System;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences;
using TelriDor.Web.Core.Operator.Power;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

#endregion

#endregion

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList
{
    /// <summary>
    /// The page is declared as needing a login and as checked by Ac_ItemsLimitValidator against the
    /// SeePage power item.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(Ac_ItemsLimitValidator), Ac_ItemsPagePowerItem.SeePage)]
    public class Ac_BankLineEdit : Ac_itemListPage<Ac_itemsEditPageParams>
    {
        /// <summary>
        /// Fills Context from pageParams with the form values, display flags and navigation state
        /// that the edit template reads.
        /// </summary>
        public override void Initialize()
        {
            // The base runs first, so whatever it sets up is in place before Context is filled.
            base.Initialize();

            // The form's field values are grouped under lowercase keys in one object, stored in
            // Context as "obj".
            IHashObject obj = new HashObject()
            {
                {"usercode", pageParams.UserCode},
                {"fullname", pageParams.FullName},
                {"createbank", pageParams.CreateBank},
                {"banktype", pageParams.BankType},
                {"isbank", pageParams.IsBank},
                {"comment", pageParams.Comment},
                {"name", pageParams.Name},
                {"pycode", pageParams.PyCode},
                {"feerate", pageParams.FeeRate},
                {"type", pageParams.Type}
            };

            Context["Aid"] = pageParams.Aid;
            Context["edittype"] = pageParams.Type;
            Context["obj"] = obj;

            Context["parid"] = pageParams.ParId;

            // TypeName must not be null, because ToLower is called on it below.
            var typename = pageParams.TypeName;
            Context["sysrow"] = pageParams.Sysrow;

            Context["typename"] = typename;
            // The transfer flag is true only for a TypeName of "b" or "B".
            Context["transfer"] = typename.ToLower() == "b";

            // The title has no type prefix here, unlike the one GetAcEntry builds. It is left
            // empty for a new item and set to "--修改" only when Aid is positive.
            Context["title"] = "";

            // This only sets the enabled flags and widths, so it does not depend on the navigation
            // lookup that follows.
            SetControlVisible();

            // These stay -1 when FromPage matches none of the three sources or the current AID is
            // not in the rows. That -1 later disables every navigation button.
            int preaid = -1, nextaid = -1, firstaid = -1, lastaid = -1;
            // The three branches differ only in the data source class. The "as" cast gives null if
            // the stored pager source is of another type, and the GetQuery call then throws.
            if (pageParams.FromPage == "list")
            {
                var ds = GetPagerDataSource(pageParams.PageId) as Ac_itemsListDataSource;
                // DefaultView.ToTable copies the rows in the view's current sort and filter order,
                // so the neighbours follow the order the list showed.
                var pagerdata = ds.GetQuery(false).DefaultView.ToTable();
                for (int i = 0; i < pagerdata.Rows.Count; i++)
                {
                    DataRow dr = pagerdata.Rows[i];
                    // Both sides are compared as text, so a numeric AID column value of 42 matches
                    // an Aid of 42.
                    if (dr["AID"].ToString() == Context["Aid"].ToString())
                    {
                        // Only the first matching row is used, and the loop stops there.
                        preaid = ds.GetPreID(pagerdata.Rows, i);
                        nextaid = ds.GetNextID(pagerdata.Rows, i);

                        firstaid = ds.GetFirstID(pagerdata.Rows);
                        lastaid = ds.GetLastID(pagerdata.Rows);
                        break;
                    }
                }
            }
            else if (pageParams.FromPage == "line")
            {
                var ds = GetPagerDataSource(pageParams.PageId) as Ac_itemsListLineDataSource;
                var pagerdata = ds.GetQuery(false).DefaultView.ToTable();
                for (int i = 0; i < pagerdata.Rows.Count; i++)
                {
                    DataRow dr = pagerdata.Rows[i];
                    if (dr["AID"].ToString() == Context["Aid"].ToString())
                    {
                        preaid = ds.GetPreID(pagerdata.Rows, i);
                        nextaid = ds.GetNextID(pagerdata.Rows, i);

                        firstaid = ds.GetFirstID(pagerdata.Rows);
                        lastaid = ds.GetLastID(pagerdata.Rows);
                        break;
                    }
                }
            }
            else if (pageParams.FromPage == "query")
            {
                var ds = GetPagerDataSource(pageParams.PageId) as Ac_itemsListQueryDataSource;
                var pagerdata = ds.GetQuery(false).DefaultView.ToTable();
                for (int i = 0; i < pagerdata.Rows.Count; i++)
                {
                    DataRow dr = pagerdata.Rows[i];
                    if (dr["AID"].ToString() == Context["Aid"].ToString())
                    {
                        preaid = ds.GetPreID(pagerdata.Rows, i);
                        nextaid = ds.GetNextID(pagerdata.Rows, i);

                        firstaid = ds.GetFirstID(pagerdata.Rows);
                        lastaid = ds.GetLastID(pagerdata.Rows);
                        break;
                    }
                }
            }

            if (pageParams.Aid > 0)
            {
                Context["title"] = "--修改";
            }

            Context["modify"] = pageParams.Modify;
            Context["frompage"] = pageParams.FromPage;

            Context["preaid"] = preaid;
            Context["nextaid"] = nextaid;
            Context["firstaid"] = firstaid;
            Context["lastaid"] = lastaid;


            // A button is enabled only when its target is positive and differs from the current
            // item. For example, if the current Aid 5 equals firstaid, CanGoPre and CanGoFirst
            // both get "gobtn-disabled", even if preaid is positive.
            Context["CanGoPre"] = (preaid > 0) && (pageParams.Aid != firstaid) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = (nextaid > 0) && (pageParams.Aid != lastaid) ? "" : "gobtn-disabled";

            Context["CanGoFirst"] = (firstaid > 0) && (pageParams.Aid != firstaid) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = (lastaid > 0) && (pageParams.Aid != lastaid) ? "" : "gobtn-disabled";
        }

        /// <summary>
        /// Sizes the two type fields from their enabled flags, giving the wider field to the one
        /// that is enabled.
        /// </summary>
        private void SetControlVisible()
        {
            // GetControlEnable must leave "stypeenabled" and "atypeenabled" in Context as text
            // that bool.Parse accepts. A missing key or other text throws in the tests below.
            GetControlEnable(Context, pageParams);
            if (!bool.Parse(Context["stypeenabled"].ToString()) && bool.Parse(Context["atypeenabled"].ToString()))
            {
                // Only the atype field is enabled, so it gets 309 and the stype field gets 161.
                Context["stypewidth"] = 161;
                Context["atypewidth"] = 309;
            }
            else if (bool.Parse(Context["stypeenabled"].ToString()) && !bool.Parse(Context["atypeenabled"].ToString()))
            {
                // Only the stype field is enabled, so the widths are swapped.
                Context["stypewidth"] = 309;
                Context["atypewidth"] = 161;
            }
            else
            {
                // When both fields are enabled or both are disabled, they share the width almost
                // equally.
                Context["stypewidth"] = 154;
                Context["atypewidth"] = 155;
            }
        }


        /// <summary>
        /// This Ajax endpoint takes its own pageParams argument, which hides the page field of the
        /// same name. It returns the row data and navigation state for the requested Aid.
        /// </summary>
        [WebMethod]
        public IHashObject GetAcEntry(Ac_itemsEditPageParams pageParams)
        {
            var context = new HashObject();
            int preaid = -1, nextaid = -1, firstaid = -1, lastaid = -1;
            if (pageParams.FromPage == "list")
            {
                var ds = GetPagerDataSource(pageParams.PageId) as Ac_itemsListDataSource;
                var pagerdata = ds.GetQuery(false).DefaultView.ToTable();
                // The filter compares AID with a quoted literal, for example AID='8'. Only the
                // first match is used, and IndexOf gives its position for the neighbour lookup.
                DataRow[] dr = pagerdata.Select("AID='" + pageParams.Aid + "'");
                // When no row matches, only the keys set after the branches are returned, all four
                // positions stay -1 and every button is disabled.
                if (dr.Length > 0)
                {
                    int index = pagerdata.Rows.IndexOf(dr[0]);
                    preaid = ds.GetPreID(pagerdata.Rows, index);
                    nextaid = ds.GetNextID(pagerdata.Rows, index);

                    firstaid = ds.GetFirstID(pagerdata.Rows);
                    lastaid = ds.GetLastID(pagerdata.Rows);

                    context["usercode"] = dr[0]["usercode"];
                    context["fullname"] = dr[0]["fullName"];
                    context["comment"] = dr[0]["comment"];
                    // The edit type comes from the request, not from the row.
                    context["type"] = pageParams.Type;

                    context["name"] = dr[0]["Name"];
                    context["pycode"] = dr[0]["PyCode"];
                    // Only this branch returns parid. The "line" and "query" branches return
                    // sysrow instead.
                    context["parid"] = dr[0]["parid"];
                    context["Aid"] = dr[0]["Aid"];
                    context["deleted"] = dr[0]["deleted"];
                    context["feerate"] = dr[0]["feerate"];
                    var typename = dr[0]["TypeName"].ToString();
                    string title = "";
                    // An unknown TypeName leaves the prefix empty, so the title can be just "--修改"
                    // or blank.
                    if (typename == "C")
                        title += "资产项";
                    else if (typename == "L")
                        title += "负债项";
                    else if (typename == "G")
                        title += "其他收入";
                    else if (typename == "E")
                        title += "费用类型";
                    else if (typename == "A")
                        title += "所有者权益";
                    else if (typename == "H")
                        title += "成本类";
                    // The "--修改" suffix marks an existing item, the same rule Initialize uses.
                    if (pageParams.Aid > 0)
                    {
                        title += "--修改";
                    }

                    context["title"] = title;
                    context["typename"] = typename;
                }
            }
            else if (pageParams.FromPage == "line")
            {
                var ds = GetPagerDataSource(pageParams.PageId) as Ac_itemsListLineDataSource;
                var pagerdata = ds.GetQuery(false).DefaultView.ToTable();
                DataRow[] dr = pagerdata.Select("AID='" + pageParams.Aid + "'");
                if (dr.Length > 0)
                {
                    int index = pagerdata.Rows.IndexOf(dr[0]);
                    preaid = ds.GetPreID(pagerdata.Rows, index);
                    nextaid = ds.GetNextID(pagerdata.Rows, index);

                    firstaid = ds.GetFirstID(pagerdata.Rows);
                    lastaid = ds.GetLastID(pagerdata.Rows);

                    context["usercode"] = dr[0]["usercode"];
                    context["fullname"] = dr[0]["fullName"];
                    context["comment"] = dr[0]["comment"];
                    context["type"] = pageParams.Type;

                    context["name"] = dr[0]["Name"];
                    context["pycode"] = dr[0]["PyCode"];
                    context["Aid"] = dr[0]["Aid"];
                    context["sysrow"] = dr[0]["sysrow"];
                    context["deleted"] = dr[0]["deleted"];
                    context["feerate"] = dr[0]["feerate"];

                    var typename = dr[0]["TypeName"].ToString();
                    string title = "";
                    if (typename == "C")
                        title += "资产项";
                    else if (typename == "L")
                        title += "负债项";
                    else if (typename == "G")
                        title += "其他收入";
                    else if (typename == "E")
                        title += "费用类型";
                    else if (typename == "A")
                        title += "所有者权益";
                    else if (typename == "H")
                        title += "成本类";
                    if (pageParams.Aid > 0)
                    {
                        title += "--修改";
                    }

                    context["title"] = title;
                    context["typename"] = typename;
                }
            }
            else if (pageParams.FromPage == "query")
            {
                var ds = GetPagerDataSource(pageParams.PageId) as Ac_itemsListQueryDataSource;
                var pagerdata = ds.GetQuery(false).DefaultView.ToTable();
                DataRow[] dr = pagerdata.Select("AID='" + pageParams.Aid + "'");
                if (dr.Length > 0)
                {
                    int index = pagerdata.Rows.IndexOf(dr[0]);
                    preaid = ds.GetPreID(pagerdata.Rows, index);
                    nextaid = ds.GetNextID(pagerdata.Rows, index);

                    firstaid = ds.GetFirstID(pagerdata.Rows);
                    lastaid = ds.GetLastID(pagerdata.Rows);

                    context["usercode"] = dr[0]["usercode"];
                    context["fullname"] = dr[0]["fullName"];
                    context["comment"] = dr[0]["comment"];
                    context["type"] = pageParams.Type;

                    context["name"] = dr[0]["Name"];
                    context["pycode"] = dr[0]["PyCode"];
                    context["Aid"] = dr[0]["Aid"];
                    context["sysrow"] = dr[0]["sysrow"];
                    context["deleted"] = dr[0]["deleted"];
                    context["feerate"] = dr[0]["feerate"];

                    var typename = dr[0]["TypeName"].ToString();
                    string title = "";
                    if (typename == "C")
                        title += "资产项";
                    else if (typename == "L")
                        title += "负债项";
                    else if (typename == "G")
                        title += "其他收入";
                    else if (typename == "E")
                        title += "费用类型";
                    else if (typename == "A")
                        title += "所有者权益";
                    else if (typename == "H")
                        title += "成本类";
                    if (pageParams.Aid > 0)
                    {
                        title += "--修改";
                    }

                    context["title"] = title;
                    context["typename"] = typename;
                }
            }
            // These are set on every path, even when no row was found, so the client always gets
            // the mode and source page back.
            context["modify"] = pageParams.Modify;
            context["frompage"] = pageParams.FromPage;

            context["preaid"] = preaid;
            context["nextaid"] = nextaid;
            context["firstaid"] = firstaid;
            context["lastaid"] = lastaid;
            // Same enabling rule as in Initialize, applied to the neighbours of the requested Aid.
            context["CanGoPre"] = (preaid > 0) && (pageParams.Aid != firstaid) ? "" : "gobtn-disabled";
            context["CanGoNext"] = (nextaid > 0) && (pageParams.Aid != lastaid) ? "" : "gobtn-disabled";

            context["CanGoFirst"] = (firstaid > 0) && (pageParams.Aid != firstaid) ? "" : "gobtn-disabled";
            context["CanGoLast"] = (lastaid > 0) && (pageParams.Aid != lastaid) ? "" : "gobtn-disabled";
            return context;
        }
    }
}

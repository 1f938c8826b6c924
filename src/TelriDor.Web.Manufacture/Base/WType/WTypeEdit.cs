/*
 * Backs the workshop edit page. Initialize puts the workshop record into the template context, or
 * an empty object for other types, together with custom controls, print/export permissions, a
 * title and first/previous/next/last navigation ids. The Ajax methods save edits, read code
 * values, fetch user-defined fields and load another record. Navigation ids are read from the
 * pager data source registered under the page id, so the list or line page that opened the editor
 * must already have filled it. GetWorkShopEntry repeats that navigation logic for a new WID, after
 * refreshing the page parameters from the request.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.WType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace TelriDor.Web.Manufacture.Base.WType
{
    /// <summary>
    /// Whether the page may be opened is decided by WtypeLimitValidator, which returns the workshop
    /// base view permission.
    /// </summary>
    [AuthorityProvider(typeof(WtypeLimitValidator))]
    public class WTypeEdit : ParamsPagerController<WorkshopEditPageParams>
    {
        /// <summary>
        /// Set once in the constructor through Resolve and shared by Initialize and every Ajax
        /// method.
        /// </summary>
        public IWorkshopAppService Service { get; }

        public override void Initialize()
        {
            base.Initialize();
            HashObject obj = null;
            // Types 2, 3, 5 and 6 load the stored workshop by WID; any other type gets an empty
            // HashObject, so the template sees no field values.
            if (base.pageParams.Type == 2 || base.pageParams.Type == 3 || base.pageParams.Type == 5 || base.pageParams.Type == 6)
            {
                obj = (HashObject)Service.GetWorkshop(base.pageParams.WID);
            }
            else
            {
                obj = new HashObject();
            }
            //向模板中设置变量
            if (base.pageParams.Type == 6)
            {
                // For type 6 the parent id from the page parameters replaces whatever parid the
                // loaded record had.
                obj["parid"] = base.pageParams.ParID;
            }
            base.Context["Source"] = obj;
            base.Context["CustomItems"] = CustomDesignHelper.GetCustomControls("410");
            base.Context["type"] = base.pageParams.Type;
            base.Context["parid"] = base.pageParams.ParID;
            //添加打印按钮、导出按钮的权限
            base.Context["isPrint"] = LimitSetting.LIMIT_WORKSHOP_BASE_PRINT;
            base.Context["isExport"] = LimitSetting.LIMIT_WORKSHOP_BASE_EXPORT;
            //Edit页面的title
            base.Context["title"] = "";
            // Only types 3 and 5 get the "modify" suffix; every other type keeps the empty title.
            if (base.pageParams.Type == 3 || base.pageParams.Type == 5)
            {
                base.Context["title"] = "--修改";
            }
            //向模板中设置变量，在浏览修改已保存的资料时出现左右按钮
            int prewid = -1;
            int nextwid = -1;
            int firstwid = -1;
            int lastwid = -1;
            if (base.pageParams.FromPage == "list")
            {
                WorkshopDataProvider dp = base.GetPagerDataSource(base.pageParams.PageId) as WorkshopDataProvider;
                // The query result is copied through its DefaultView, so the rows follow the
                // view's sort and filter order, which is the order the user browsed in. The WID's
                // index in that order drives previous and next.
                DataTable dt = dp.GetQuery().DefaultView.ToTable();
                // Only the first matching row is used. If there is none, every navigation button
                // ends up disabled.
                DataRow[] rows = dt.Select("WID='" + base.pageParams.WID + "'");
                if (rows.Length > 0)
                {
                    int index = dt.Rows.IndexOf(rows[0]);
                    prewid = dp.GetPreID(dt.Rows, index);
                    nextwid = dp.GetNextID(dt.Rows, index);
                    firstwid = dp.GetFirstID(dt.Rows);
                    lastwid = dp.GetLastID(dt.Rows);
                }
            }
            else if (base.pageParams.FromPage == "line")
            {
                WorkshopDataProvider dp = base.GetPagerDataSource(base.pageParams.PageId) as WorkshopDataProvider;
                DataTable dt = dp.GetQuery().DefaultView.ToTable();
                DataRow[] rows = dt.Select("WID='" + base.pageParams.WID + "'");
                if (rows.Length > 0)
                {
                    int index = dt.Rows.IndexOf(rows[0]);
                    prewid = dp.GetPreID(dt.Rows, index);
                    nextwid = dp.GetNextID(dt.Rows, index);
                    firstwid = dp.GetFirstID(dt.Rows);
                    lastwid = dp.GetLastID(dt.Rows);
                }
            }
            base.Context["prewid"] = prewid;
            base.Context["nextwid"] = nextwid;
            base.Context["firstwid"] = firstwid;
            base.Context["lastwid"] = lastwid;
            // A button is enabled (empty class) only when its target id is positive and the
            // current WID is not already at that end. Example: firstwid 7 and current WID 7 give
            // "gobtn-disabled" for both CanGoPre and CanGoFirst, even if prewid is positive.
            base.Context["CanGoPre"] = prewid > 0 && base.pageParams.WID != firstwid ? "" : "gobtn-disabled";
            base.Context["CanGoNext"] = nextwid > 0 && base.pageParams.WID != lastwid ? "" : "gobtn-disabled";
            base.Context["CanGoFirst"] = firstwid > 0 && base.pageParams.WID != firstwid ? "" : "gobtn-disabled";
            base.Context["CanGoLast"] = lastwid > 0 && base.pageParams.WID != lastwid ? "" : "gobtn-disabled";
        }
        public WTypeEdit()
        {
            Service = Resolve<IWorkshopAppService>();
        }

        [Galbenia.Web.Ajax.WebMethod]
        public WorkshopEditResponse EditSave(WorkshopEditRequest request)
        {
            // Saving is left entirely to the service; the response goes back to the client
            // unchanged.
            return Service.EditSave(request);
        }
      
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            // Returns the non-deleted values of one code type, ordered by ShowOrder. The database
            // context is disposed once the filled table has been returned.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@codeTypeID", codeTypeID);
                string query = "select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder";
                return db.QueryDataTable(query, param);
            }
        }

        [Galbenia.Web.Ajax.WebMethod]
        public Bas_WorkShop_UserDefine_Entity GetWorkshopUserDefine(int wid)
        {

            // Reads the user-defined fields of one workshop through the service.
            return Service.GetWorkshopUserDefine(wid);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public HashObject GetWorkShopEntry(WorkshopEditPageParams pageParams)
        {
            HashObject obj = Service.GetWorkshop(pageParams.WID) as HashObject;
            int prewid = -1;
            int nextwid = -1;
            int firstwid = -1;
            int lastwid = -1;
            // Copies the request's non-null public properties into the controller's page
            // parameters before the pager data source is looked up below.
            this.SetPageParams(ObjectToMap(pageParams));
            if (pageParams.FromPage == "list")
            {
                WorkshopDataProvider dp = base.GetPagerDataSource(pageParams.PageId) as WorkshopDataProvider;
                DataTable dt = dp.GetQuery().DefaultView.ToTable();
                DataRow[] rows = dt.Select("WID='" + pageParams.WID + "'");
                if (rows.Length > 0)
                {
                    int index = dt.Rows.IndexOf(rows[0]);
                    prewid = dp.GetPreID(dt.Rows, index);
                    nextwid = dp.GetNextID(dt.Rows, index);
                    firstwid = dp.GetFirstID(dt.Rows);
                    lastwid = dp.GetLastID(dt.Rows);
                }
                else
                {
                    // Unlike Initialize, a WID missing from the pager rows raises an error telling
                    // the user that the workshop no longer exists and asking them to refresh.
                    throw new Exception("该车间不存在或已被删除，请刷新后重试！");
                }
            }
            else if (pageParams.FromPage == "line")
            {
                WorkshopDataProvider dp = base.GetPagerDataSource(pageParams.PageId) as WorkshopDataProvider;
                DataTable dt = dp.GetQuery().DefaultView.ToTable();
                DataRow[] rows = dt.Select("WID='" + pageParams.WID + "'");
                if (rows.Length > 0)
                {
                    int index = dt.Rows.IndexOf(rows[0]);
                    prewid = dp.GetPreID(dt.Rows, index);
                    nextwid = dp.GetNextID(dt.Rows, index);
                    firstwid = dp.GetFirstID(dt.Rows);
                    lastwid = dp.GetLastID(dt.Rows);
                }
                else
                {
                    throw new Exception("该车间不存在或已被删除，请刷新后重试！");
                }
            }
            // The navigation values go onto the returned record, so the client can update its
            // buttons without reloading the page.
            obj["prewid"] = prewid;
            obj["nextwid"] = nextwid;
            obj["firstwid"] = firstwid;
            obj["lastwid"] = lastwid;
            obj["CanGoPre"] = prewid > 0 && pageParams.WID != firstwid ? "" : "gobtn-disabled";
            obj["CanGoNext"] = nextwid > 0 && pageParams.WID != lastwid ? "" : "gobtn-disabled";
            obj["CanGoFirst"] = firstwid > 0 && pageParams.WID != firstwid ? "" : "gobtn-disabled";
            obj["CanGoLast"] = lastwid > 0 && pageParams.WID != lastwid ? "" : "gobtn-disabled";
            return obj;
        }

        /// <summary>
        /// Uses reflection to read every public instance property with a public getter. A property
        /// whose value is null is left out entirely, so a null FromPage produces no "FromPage" key
        /// at all. obj must not be null, because GetType is called on it.
        /// </summary>
        public static IDictionary<string, object> ObjectToMap(object obj)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            Type type = obj.GetType();
            foreach (PropertyInfo pp in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                MethodInfo mi = pp.GetGetMethod();
                if (mi != null && mi.IsPublic)
                {
                    var value = mi.Invoke(obj, new object[] { });
                    if (value != null)
                    {
                        dic.Add(pp.Name, value);
                    }
                }
            }
            return dic;
        }
    }

}

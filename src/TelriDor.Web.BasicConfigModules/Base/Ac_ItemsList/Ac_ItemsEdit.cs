/*
 * Backs the pages that edit, list, query and line-list these account items. Each page class fills
 * the shared Context for its view in Initialize. The edit page finds the current record's place in
 * the source list's cached data source, via PageId, to drive first, previous, next and last
 * buttons. GetAcEntry repeats that lookup when the client moves to another record. The list page's
 * web methods each open their own database context for lookups and stored-procedure checks. The
 * session data source can be cleared with RemoveDataSource.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList
{
	/// <summary>科汁类别编辑</summary>
	[NeedLogin]
	[AuthorityProvider(typeof(Ac_ItemsLimitValidator), Ac_ItemsPagePowerItem.SeePage)]
	public class Ac_ItemsEdit : Ac_itemListPage<Ac_itemsEditPageParams>
	{
		/// <summary>
		/// Builds the edit form from values already carried in pageParams, so no database read
		/// happens here; only the navigation lookup below touches the cached list data.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
            // The form's field values are grouped in one hash under Context["obj"], while ids and
            // flags go into Context as separate keys.
            IHashObject obj = new HashObject();
			obj["usercode"] = pageParams.UserCode;
			obj["fullname"] = pageParams.FullName;
			obj["comment"] = pageParams.Comment;
			obj["type"] = pageParams.Type;
			obj["name"] = pageParams.Name;
			obj["pycode"] = pageParams.PyCode;
            obj["banktype"] = pageParams.BankType;
            obj["isbank"] = pageParams.IsBank;
            obj["createbank"] = pageParams.CreateBank;
            Context["Aid"] = pageParams.Aid;
			Context["edittype"] = pageParams.Type;
			Context["obj"] = obj;
			Context["parid"] = pageParams.ParId;
			Context["sysrow"] = pageParams.Sysrow;
			Context["deleted"] = pageParams.Deleted;
			// Maps the one-letter TypeName to a fixed heading; any letter not in the chain leaves
			// both titles empty.
			string typename = pageParams.TypeName;
			string title = "";
			string edittitle = "";
			if (typename == "C")
			{
				title = "资产项";
			}
			else if (typename == "L")
			{
				title = "负债项";
			}
			else if(typename == "G")
			{
				title = "其他收入";
			}
			else if(typename == "E")
			{
				title = "费用类型";
			}
            else if (typename == "A")
            {
                title = "所有者权益";
            }else if(typename == "H")
            {
                title = "成本类";
            }
            else if (typename == "B")
            {
                title = "资金类";
            }
            edittitle = title;
			// An Aid above zero means an existing record, so the edit heading gets the modify
			// suffix; zero or less keeps the plain heading for a new item.
			if (pageParams.Aid > 0)
			{
				edittitle = edittitle + "--修改";
			}
			Context["title"] = title;
			Context["edittitle"] = edittitle;
			Context["typename"] = typename;
            // Must run after the Context keys above are set, since it reads and writes Context
            // through GetControlEnable.
            SetControlVisible();
			// -1 is the "no neighbour" value kept when FromPage matches no branch or the Aid is
			// not in the cached rows, which disables every navigation button below.
			int preaid = -1;
			int nextaid = -1;
			int firstaid = -1;
			int lastaid = -1;
			// FromPage chooses which cached data source type the PageId is cast to; the three
			// branches differ only in that type.
			if (pageParams.FromPage == "list")
			{
				Ac_itemsListDataSource _source = GetPagerDataSource(pageParams.PageId) as Ac_itemsListDataSource;
				// The DefaultView copy keeps the grid's current sort and filter, so neighbours
				// follow the order the user saw.
				DataTable dt = _source.GetQuery(false).DefaultView.ToTable();
				// Matches on the AID column as text; only the first match sets the index.
				DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
				if (rows.Length > 0)
				{
					int index = dt.Rows.IndexOf(rows[0]);
					preaid = _source.GetPreID(dt.Rows, index);
					nextaid = _source.GetNextID(dt.Rows, index);
					firstaid = _source.GetFirstID(dt.Rows);
					lastaid = _source.GetLastID(dt.Rows);
				}
			}
			else if(pageParams.FromPage == "line")
			{
				Ac_itemsListLineDataSource _source = GetPagerDataSource(pageParams.PageId) as Ac_itemsListLineDataSource;
				DataTable dt = _source.GetQuery(false).DefaultView.ToTable();
				DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
				if (rows.Length > 0)
				{
					int index = dt.Rows.IndexOf(rows[0]);
					preaid = _source.GetPreID(dt.Rows, index);
					nextaid = _source.GetNextID(dt.Rows, index);
					firstaid = _source.GetFirstID(dt.Rows);
					lastaid = _source.GetLastID(dt.Rows);
				}
			}
			else if (pageParams.FromPage == "query")
			{
				Ac_itemsListQueryDataSource _source = GetPagerDataSource(pageParams.PageId) as Ac_itemsListQueryDataSource;
				DataTable dt = _source.GetQuery(false).DefaultView.ToTable();
				DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
				if (rows.Length > 0)
				{
					int index = dt.Rows.IndexOf(rows[0]);
					preaid = _source.GetPreID(dt.Rows, index);
					nextaid = _source.GetNextID(dt.Rows, index);
					firstaid = _source.GetFirstID(dt.Rows);
					lastaid = _source.GetLastID(dt.Rows);
				}
			}
			Context["modify"] = pageParams.Modify;
			Context["frompage"] = pageParams.FromPage;
			Context["preaid"] = preaid;
			Context["nextaid"] = nextaid;
			Context["firstaid"] = firstaid;
			Context["lastaid"] = lastaid;

			// An empty string leaves the button active, and "gobtn-disabled" is the style class
			// that greys it out. For example, with Aid 5 and firstaid 5, CanGoPre and CanGoFirst
			// are disabled even when preaid is positive.
			Context["CanGoPre"] = preaid > 0 && pageParams.Aid != firstaid ? "" : "gobtn-disabled";
			Context["CanGoNext"] = nextaid > 0 && pageParams.Aid != lastaid ? "" : "gobtn-disabled";
			Context["CanGoFirst"] = firstaid > 0 && pageParams.Aid != firstaid ? "" : "gobtn-disabled";
			Context["CanGoLast"] = lastaid > 0 && pageParams.Aid != lastaid ? "" : "gobtn-disabled";

        }
        //科汁 银行 公共选项互斥
        private void SetControlVisible()
        {
            // GetControlEnable has to leave "stypeenabled" and "atypeenabled" in Context as text
            // that Boolean.Parse accepts, or the checks below throw.
            GetControlEnable(Context, pageParams);
            // When only one of the two selectors is enabled, that one gets the wide 264 width and
            // the other 132. When both or neither are enabled, each gets 132.
            if (!Boolean.Parse(Context["stypeenabled"].ToString()) && Boolean.Parse(Context["atypeenabled"].ToString()))
            {
                Context["stypewidth"] = 132;
                Context["atypewidth"] = 264;
            }
            else if (Boolean.Parse(Context["stypeenabled"].ToString()) && !Boolean.Parse(Context["atypeenabled"].ToString()))
            {
                Context["stypewidth"] = 264;
                Context["atypewidth"] = 132;
            }
            else
            {
                Context["stypewidth"] = 132;
                Context["atypewidth"] = 132;
            }

        }

		/// <summary>
		/// Client-side counterpart of Initialize for moving between records. It reads the field
		/// values from the cached row rather than from pageParams, and returns them with the
		/// neighbour ids and button classes in one hash.
		/// </summary>
		[WebMethod]
		public IHashObject GetAcEntry(Ac_itemsEditPageParams pageParams)
		{
			// Collects the record fields and navigation values returned to the caller.
			IHashObject obj = new HashObject();
			int preaid = -1;
			int nextaid = -1;
			int firstaid = -1;
			int lastaid = -1;
			if (pageParams.FromPage == "list")
			{
				Ac_itemsListDataSource _source = GetPagerDataSource(pageParams.PageId) as Ac_itemsListDataSource;
				DataTable dt = _source.GetQuery(false).DefaultView.ToTable();
				DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
				if (rows.Length > 0)
				{
					int index = dt.Rows.IndexOf(rows[0]);
					preaid = _source.GetPreID(dt.Rows, index);
					nextaid = _source.GetNextID(dt.Rows, index);
					firstaid = _source.GetFirstID(dt.Rows);
					lastaid = _source.GetLastID(dt.Rows);

					// Column names are given in mixed case; DataRow lookup by name falls back to a
					// case-insensitive match, so these resolve against the lower-case "AID" used
					// in the filter.
					obj["usercode"] = rows[0]["usercode"];
					obj["fullname"] = rows[0]["fullName"];
					obj["comment"] = rows[0]["comment"];
					obj["type"] = pageParams.Type;
					obj["name"] = rows[0]["Name"];
					obj["pycode"] = rows[0]["PyCode"];
					obj["parid"] = rows[0]["parid"];
					obj["Aid"] = rows[0]["Aid"];
					obj["sysrow"] = rows[0]["sysrow"];
					obj["deleted"] = rows[0]["deleted"];
					obj["feerate"] = rows[0]["feerate"];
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
					}else if(typename=="H")
					{
						title = "成本类";
					}
					// "title" is stored before the modify suffix is added, so only "edittitle"
					// carries it.
					obj["title"] = title;
					if (pageParams.Aid > 0)
					{
						title = title + "--修改";
					}

					obj["edittitle"] = title;
					obj["typename"] = typename;
				}
				else
				{
					// A record missing from the cached list, for example one deleted since the
					// list loaded, ends the call with this exception instead of returning empty
					// fields.
					throw new Exception("该项目不存在或已被删除，请刷新后重试！");
				}
			}
			else if (pageParams.FromPage == "line")
			{
				Ac_itemsListLineDataSource lineSource = GetPagerDataSource(pageParams.PageId) as Ac_itemsListLineDataSource;
				DataTable dt = lineSource.GetQuery(false).DefaultView.ToTable();
				DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
				if (rows.Length > 0)
				{
					int index = dt.Rows.IndexOf(rows[0]);
					preaid = lineSource.GetPreID(dt.Rows, index);
					nextaid = lineSource.GetNextID(dt.Rows, index);
					firstaid = lineSource.GetFirstID(dt.Rows);
					lastaid = lineSource.GetLastID(dt.Rows);

					obj["usercode"] = rows[0]["usercode"];
					obj["fullname"] = rows[0]["fullName"];
					obj["comment"] = rows[0]["comment"];
					obj["type"] = pageParams.Type;
					obj["name"] = rows[0]["Name"];
					obj["pycode"] = rows[0]["PyCode"];
					obj["Aid"] = rows[0]["Aid"];
					obj["sysrow"] = rows[0]["sysrow"];
					obj["deleted"] = rows[0]["deleted"];
					obj["feerate"] = rows[0]["feerate"];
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
					}else if(typename == "H")
					{
						title = "成本类";
					}
					obj["title"] = title;
					if (pageParams.Aid > 0)
					{
						title = title + "--修改";
					}

					obj["edittitle"] = title;
					obj["typename"] = typename;
				}
				else
				{
					throw new Exception("该项目不存在或已被删除，请刷新后重试！");
				}
			}
			else if (pageParams.FromPage == "query")
			{
				Ac_itemsListQueryDataSource dataSource = GetPagerDataSource(pageParams.PageId) as Ac_itemsListQueryDataSource;
				DataTable dt = dataSource.GetQuery(false).DefaultView.ToTable();
				DataRow[] rows = dt.Select("AID='" + pageParams.Aid + "'");
				if (rows.Length > 0)
				{
					int index = dt.Rows.IndexOf(rows[0]);
					preaid = dataSource.GetPreID(dt.Rows, index);
					nextaid = dataSource.GetNextID(dt.Rows, index);
					firstaid = dataSource.GetFirstID(dt.Rows);
					lastaid = dataSource.GetLastID(dt.Rows);

					obj["usercode"] = rows[0]["usercode"];
					obj["fullname"] = rows[0]["fullName"];
					obj["comment"] = rows[0]["comment"];
					obj["type"] = pageParams.Type;
					obj["name"] = rows[0]["Name"];
					obj["pycode"] = rows[0]["PyCode"];
					obj["Aid"] = rows[0]["Aid"];
					obj["sysrow"] = rows[0]["sysrow"];
					obj["deleted"] = rows[0]["deleted"];
					obj["feerate"] = rows[0]["feerate"];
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
					}else if(typename=="H")
					{
						title = "成本类";
					}
					obj["title"] = title;
					if (pageParams.Aid > 0)
					{
						title = title + "--修改";
					}

					obj["edittitle"] = title;
					obj["typename"] = typename;

				}
				else
				{
					throw new Exception("该项目不存在或已被删除，请刷新后重试！");
				}
			}
			// Reached for every FromPage value. An unknown one returns only these keys, with all
			// ids at -1 and all four buttons disabled.
			obj["modify"] = pageParams.Modify;
			obj["frompage"] = pageParams.FromPage;
			obj["preaid"] = preaid;
			obj["nextaid"] = nextaid;
			obj["firstaid"] = firstaid;
			obj["lastaid"] = lastaid;
			obj["CanGoPre"] = preaid > 0 && pageParams.Aid != firstaid ? "" : "gobtn-disabled";
			obj["CanGoNext"] = nextaid > 0 && pageParams.Aid != lastaid ? "" : "gobtn-disabled";
			obj["CanGoFirst"] = firstaid > 0 && pageParams.Aid != firstaid ? "" : "gobtn-disabled";
			obj["CanGoLast"] = lastaid > 0 && pageParams.Aid != lastaid ? "" : "gobtn-disabled";
			return obj;
        }
	}

    /// <summary>科汁类别列表</summary>
    [NeedLogin]
    [AuthorityProvider(typeof(Ac_ItemsLimitValidator), Ac_ItemsPagePowerItem.SeePage)]
    public class Ac_ItemsList : Ac_itemListPage<Ac_itemsListPageParams>
    {
        /// <summary>
        /// Sets up the main list page: permission flags, page name, the list data source, the
        /// category path and the category tree.
        /// </summary>
        public override void Initialize()
        {   
            base.Initialize();
            // Each flag copies a fixed LimitSetting constant into Context for the view to read.
            Context["isAdd"] = LimitSetting.LIMIT_FIXED_ALL_ADD;
            Context["isModify"] = LimitSetting.LIMIT_FIXED_ALL_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_FIXED_ALL_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_FIXED_ALL_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_FIXED_ALL_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_FIXED_ALL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_FIXED_ALL_EXPORT;
            Context["isImport"] = LimitSetting.LIMIT_FIXED_ALL_IMPORT;
            GetPageName(pageParams);
			// A new list data source is built on every page load; the edit page later finds it
			// again by PageId.
			Context["list"] = new Ac_itemsListDataSource(pageParams,0);
           // Reads Context["nparid"], so a value must already be in Context before this line or
           // ToString throws.
           Context["typeIdPath"] = BaseUtils.GetPathstring(Context["nparid"].ToString());
           // The tree is built from Ac_Items data, with "fullname" as the label, "typeid" as the
           // node id and "parid" as the parent link.
           Context["tre1"] = new DbTreeDataSource(BaseUtils.GetTreeViewData("", "Ac_Items", 0), "fullname", "typeid", "parid", "root");
           Context["IsShowTree"] = BaseUtils.GetTreeIsShow("Ac_Items");
           GetItemListVisible(Context);
        }

        /// <summary>
        /// The base result is computed and then discarded, so the config id is always
        /// "Ac_ItemsList_0" whatever the entity holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configId = base.InitConfigId(entity);
            configId = "Ac_ItemsList";
            return string.Format("{0}_{1}", configId, 0);
        }
        /// <summary>
        /// Session keys are the page id followed by "AcList". The default empty pageid therefore
        /// removes the plain "AcList" entry.
        /// </summary>
        [WebMethod]
        public void RemoveDataSource(string pageid = "")
        {
            if (Session[pageid + "AcList"] != null)
            {
                Session.Remove(pageid + "AcList");
            }
        }
        /// <summary>
        /// Returns the TypeName of the row with the highest AId for that TypeId, or an empty string
        /// when no row matches.
        /// </summary>
        [WebMethod]
        public string GetTypNameByParID(string typeid,int type)
        {
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@typeid", typeid);
                IHashObject result = dbContext.SelectFirstRow("SELECT TypeName FROM Ac_Items WHERE TypeId=@typeid ORDER BY AId DESC", pars);
                if (result != null)
                {
                    return result.GetValue("typename", "");
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>增行增类 检查权限</summary>
        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid,string typeName,int type)
        {
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@parid", parid);
                    pars.Add("@baseType", typeName);
                    pars.Add("@Type", type);
                    // The current operator comes from the session, not from the client, so the
                    // check runs for the logged-in user.
                    pars.Add("@OperatorID", SessionManager.EID);
                    dbContext.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", pars);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }

        }
        /// <summary>增行增类 检查接口表</summary>
        [WebMethod]
        public string DoAllowCategory(int Aid)
        {            
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@AId", Aid);
                    dbContext.ExecuteReturnValueProcedure("Web_QueryItem_CategoryCondition",pars);
                    return "";

                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }
        /// <summary>
        /// 获取科汁类别路径名称
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            return BaseUtils.GetPathstring(typeid);
        }   
        /// <summary>
        /// Returns the highest UserCode among the children of the given parent, or an empty string
        /// when it has none.
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // UserCode is compared as text, so "9" ranks above "10" and would be returned as the
            // maximum.
            string sql = "select top 1 UserCode from Ac_Items where ParId=@partypeId order by UserCode desc";
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@partypeId", partypeId);
            string maxusercode = "";
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxusercode = dbContext.ExecuteScalar<string>(sql,pars);
            }
            if (maxusercode != null)
            {
                return maxusercode;
            }
            return "";
        }
    }
    
    /// <summary>科汁类别查询</summary>
    [NeedLogin]
    [AuthorityProvider(typeof(Ac_ItemsLimitValidator), Ac_ItemsPagePowerItem.SeePage)]
    public class Ac_ItemsListQuery : Ac_itemListPage<Ac_itemsListPageParams>
    {
		/// <summary>
		/// Query page: only the modify and delete flags are set, and the query data source is built
		/// from the page parameters.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			Context["isModify"] = LimitSetting.LIMIT_FIXED_ALL_MODIFY;
			Context["isDelete"] = LimitSetting.LIMIT_FIXED_ALL_DELETE;
			GetPageName(pageParams);
			Context["list"] = new Ac_itemsListQueryDataSource(pageParams);
            GetItemListVisible(Context);
		}
    }


    /// <summary>科汁行列表</summary>
    [NeedLogin]
    [AuthorityProvider(typeof(Ac_ItemsLimitValidator), Ac_ItemsPagePowerItem.SeePage)]
    public class Ac_ItemsListLine : Ac_itemListPage<Ac_itemsListPageParams>
    {
        /// <summary>
        /// Line-list page: sets the modify, delete, print and export flags, the path display flag
        /// and the line data source.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["isModify"] = LimitSetting.LIMIT_FIXED_ALL_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_FIXED_ALL_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_FIXED_ALL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_FIXED_ALL_EXPORT;
            Context["showpath"] = pageParams.ShowPath;
            GetListPageName(pageParams);         
            Context["list"] = new Ac_itemsListLineDataSource(pageParams);            
            GetItemListVisible(Context);
        }

        /// <summary>
        /// As on the list page, the base config id is discarded and the result is always
        /// "Ac_ItemsListLine_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configId = base.InitConfigId(entity);
            configId = "Ac_ItemsListLine";
            return string.Format("{0}_{1}", configId, 0);
        }

    }
}

/*
 * Drives an edit page for a single item record and its previous/next/first/last navigation.
 * NewACItemDataParam carries both the list filters and the single-item fields.
 * NewACItemDataProvider runs the stored procedure Web_Bas_QueryACItem with those filters and scans
 * result rows for neighbouring AID values. NewACItemEdit.Initialize copies the parameters into
 * Context. When a PageId is given, it looks up the cached provider, finds the row for Aid, and
 * derives the navigation ids and button states. GetAcEntry repeats that lookup and also returns
 * the row's field values, and Save hands the item to the app service and then may push change
 * messages.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Base.NewACItem;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model;

namespace TelriDor.Web.BasicConfigModules.Base.NewACItem
{

    /// <summary>
    /// Holds both the filters that the provider's Query sends to the stored procedure and the
    /// single-item values that NewACItemEdit puts into Context.
    /// </summary>
    [Serializable]
    public class NewACItemDataParam : PageBaseParams
    {
        public string ParId { get; set; }
        public int Deleted { get; set; }
        /// <summary>
        /// 是否显示捷径
        /// </summary>
        public bool ShowPath { get; set; }
        /// <summary>
        /// 账户类型      
        /// </summary>
        public int Itemtype { get; set; }

        public bool IsLine { get; set; }

        /// <summary>
        /// 需要查询的项目档案ids
        /// </summary>
        public string ObjIds { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Edit type: the values 3 and 5 add the modify suffix to the page title, and the value is
        /// passed on as Context["edittype"], obj["type"] and GetAcEntry's "type".
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Key of the cached pager data source; when it is null or empty, no lookup happens, all
        /// four navigation ids stay -1 and every navigation button gets "gobtn-disabled".
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        public string UserCode = "";
        public string FullName = "";
        /// <summary>
        /// 系统档案
        /// </summary>
        public int Sysrow { get; set; }
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// Initialize calls ToLower on this value, so it must be non-null when the page is
        /// initialised.
        /// </summary>
        public string TypeName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 横向间的接口id
        /// </summary>
        public int ObjectId { get; set; }
        public string Objfullname { get; set; }
        public decimal FeeRate { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;

        /// <summary>
        /// 页面上下文的键名.
        /// </summary>
        public enum EnumField { finance, ShowStopTitle, showpath, replacetext, itemtype, feerate, caption, isAdd, isModify, isStop, isDelete, isPrint, isImport, isExport, typename, title, parid, tre1, isClassify, accountlimit }
    }


    /// <summary>
    /// Pager data source that keeps query results in memory; it uses the session's connection
    /// string and passes firstSkipQuery to the base class.
    /// </summary>
    [Serializable]
    public class NewACItemDataProvider : MemoryDataProviderBase<NewACItemDataParam>
    {
        public NewACItemDataProvider(NewACItemDataParam argument, bool firstSkipQuery = false) : base(ConnectionUtils.GetSessionConnectionString, argument, firstSkipQuery) { }

        /// <summary>
        /// Maps each filter in queryParams to a stored procedure parameter, with the operator id
        /// taken from the current session. It runs Web_Bas_QueryACItem with a 120 second timeout
        /// and disposes the db context before returning the table.
        /// </summary>
        protected override System.Data.DataTable Query()
        {

            var pa = new SqlDbParameters();
            pa.Add("@parid", queryParams.ParId);
            pa.Add("@deleted", queryParams.Deleted);
            pa.Add("@isline", queryParams.IsLine);
            pa.Add("@usercode", queryParams.UserCode);
            pa.Add("@fullname", queryParams.FullName);
            pa.Add("@Comment", queryParams.Comment);
            pa.Add("@itemtype", queryParams.Itemtype);
            pa.Add("@objids", queryParams.ObjIds);
            pa.Add("@ShowPath", queryParams.ShowPath);
            pa.Add("@operatorid", SessionManager.EID);
            DataTable dt;
            using (var fact = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = fact.QueryDataTable("Web_Bas_QueryACItem", pa, commandTimeout: 120, commandType: System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// Replaces the whole parameter object, so the next Query uses every value of the new
        /// argument.
        /// </summary>
        public override void SetQueryParams(NewACItemDataParam argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// Scans forward from the row after now and returns the first AID that is neither empty nor
        /// DBNull (DBNull.ToString() gives ""), or -1 if none is found. Example: AIDs [5, "", 9]
        /// with now=0 skip row 1 and return 9. int.Parse throws on non-numeric AID text.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {

            for (; now < rows.Count - 1; now++)
            {
                if (!String.IsNullOrEmpty(rows[now + 1]["AID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["AID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Mirror of GetNextID going backwards. With AIDs [5, "", 9] and now=2 it skips row 1 and
        /// returns 5, and with now=0 the loop never runs and -1 is returned.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {

            for (; now > 0; now--)
            {
                if (!String.IsNullOrEmpty(rows[now - 1]["AID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["AID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first non-empty AID from the top, or -1 for an empty table or one where
        /// every AID is blank.
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            for (int now = 0; now <= rows.Count - 1; now++)
            {
                if (!String.IsNullOrEmpty(rows[now]["AID"].ToString()))
                {
                    return int.Parse(rows[now]["AID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the last non-empty AID scanning from the bottom, or -1 when there is none.
        /// </summary>
        public int GetLastID(DataRowCollection rows)
        {
            for (int now = rows.Count - 1; now >= 0; now--)
            {
                if (!String.IsNullOrEmpty(rows[now]["AID"].ToString()))
                {
                    return int.Parse(rows[now]["AID"].ToString());
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Controller for the item edit page, with Ajax methods for saving and for fetching another
    /// record while navigating.
    /// </summary>
    public class NewACItemEdit : ParamsPagerController<NewACItemDataParam>
    {
        protected IAc_ItemsAppService Ac_ItemsAppService { get; }

        public NewACItemEdit()
        {
            // Resolved once per controller instance and shared by Save and the other methods.
            Ac_ItemsAppService = Resolve<IAc_ItemsAppService>();
        }
        public override void Initialize()
        {

            base.Initialize();

            // Bundles the form field values into one hash that the page reads from Context["obj"].
            IHashObject obj = new HashObject();
            obj["usercode"] = pageParams.UserCode;
            obj["fullname"] = pageParams.FullName;
            obj["comment"] = pageParams.Comment;
            obj["type"] = pageParams.Type;
            obj["name"] = pageParams.Name;
            obj["feerate"] = pageParams.FeeRate;
            obj["pycode"] = pageParams.PyCode;
            obj["objectid"] = pageParams.ObjectId;
            obj["objfullname"] = pageParams.Objfullname;

            string addType = "";
            int preaid = -1;
            int nextaid = -1;
            int firstaid = -1;
            int lastaid = -1;

            // Maps Itemtype to a label: 1 expense, 2 income, 3 account, and any other value
            // production type. The label plus "档案" becomes the title.
            switch (pageParams.Itemtype)
            {
                case 1:
                    addType = "费用";
                    break;

                case 2:
                    addType = "收入";
                    break;

                case 3:
                    addType = "账户";
                    break;

                default:
                    addType = "生产类型";
                    break;
            }

            string title = addType + "档案";

            // Example: Itemtype 2 with Type 3 gives the title "收入档案--修改".
            if (pageParams.Type == 3 || pageParams.Type == 5)
                title += "--修改";

            Context["finance"] = UserConfigSetting.Finance;
            Context["title"] = title;
            Context["itemname"] = addType;
            Context["Aid"] = pageParams.Aid;
            Context["edittype"] = pageParams.Type;
            Context["obj"] = obj;
            Context["parid"] = pageParams.ParId;
            Context["sysrow"] = pageParams.Sysrow;
            Context["deleted"] = pageParams.Deleted;
            var TypeName = pageParams.TypeName; ;
            Context["typename"] = TypeName;
            // true only when TypeName is "b" in any letter case.
            Context["transfer"] = (TypeName.ToLower() == "b");
            Context["accountlimit"] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;

            if (!string.IsNullOrEmpty(pageParams.PageId))
            {
                // Fetches the provider registered under PageId. The "as" cast requires it to be a
                // NewACItemDataProvider.
                var queryArgument = this.GetPagerDataSource(pageParams.PageId) as NewACItemDataProvider;

                // DefaultView.ToTable copies the rows in the view's current sort and filter order,
                // so navigation follows the order shown in the list.
                var data = queryArgument.GetQuery(false).DefaultView.ToTable();
                if (data != null)
                {
                    // AID is matched as a string in a DataTable filter expression, and only the
                    // first matching row is used.
                    DataRow[] rows = data.Select("AID='" + pageParams.Aid + "'");
                    if (rows.Length > 0)
                    {
                        // The position in the copied table is the starting point for the previous
                        // and next scans.
                        int index = data.Rows.IndexOf(rows[0]);
                        preaid = queryArgument.GetPreID(data.Rows, index);
                        nextaid = queryArgument.GetNextID(data.Rows, index);
                        firstaid = queryArgument.GetFirstID(data.Rows);
                        lastaid = queryArgument.GetLastID(data.Rows);
                    }
                }
            }
            Context["preaid"] = preaid;
            Context["nextaid"] = nextaid;
            Context["firstaid"] = firstaid;
            Context["lastaid"] = lastaid;

            // An empty string enables a button and "gobtn-disabled" disables it. Example: AIDs [5,
            // "", 9] with Aid 9 give pre=5, next=-1, first=5, last=9, so Previous and First are
            // enabled and Next and Last are disabled.
            Context["CanGoPre"] = preaid > 0 ? (pageParams.Aid != firstaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            Context["CanGoNext"] = nextaid > 0 ? (pageParams.Aid != lastaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            Context["CanGoFirst"] = firstaid > 0 ? (pageParams.Aid != firstaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            Context["CanGoLast"] = lastaid > 0 ? (pageParams.Aid != lastaid ? "" : "gobtn-disabled") : "gobtn-disabled";

        }

        /// <summary>
        /// Persists through the app service and returns its output unchanged; push messages are
        /// sent only when the all-channel setting is on.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public SaveAcItemsOutput Save(SaveAcItemsInput dto)
        {
            SaveAcItemsOutput result = Ac_ItemsAppService.SaveAcItems(dto);

            if (UserConfigSetting.isallchannel)
            {
                var sendPostMessage = new TelriDor.PushMessageSDK.SendPostMessage();
                // A positive incoming AId marks an existing item and sends "update". Otherwise a
                // positive AId in the result marks a newly added item and sends "add". When both
                // are not positive, nothing is sent.
                if (dto.AId > 0)
                {
                    sendPostMessage.QQDSendMessage(dto.AId, "finance", "update", 0, 0, 0);
                }
                else if (result.AId > 0)
                {
                    sendPostMessage.QQDSendMessage(result.AId, "finance", "add", 0, 0, 0);
                    // Asks the service for the type ids of the parent Parid with IsStart 0, and
                    // only the first id returned gets an "update" message.
                    List<StartOrStopEntity> parentTypes = new List<StartOrStopEntity>() {
                    new StartOrStopEntity(){
                        Typeid = dto.Parid,
                        IsStart=0
                    }};
                    List<int> ids = Ac_ItemsAppService.GetAcItemstypeId(parentTypes, false);
                    if (ids.Count > 0)
                    {
                        sendPostMessage.QQDSendMessage(ids[0], "finance", "update", 0, 0, 0);
                    }
                }

            }
            return result;

        }

        /// <summary>
        /// 获取新增项目档案
        /// </summary>
        /// <param name="pageParams">参数</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public IHashObject GetAcEntry(NewACItemDataParam pageParams)
        {
            // When PageId is empty, only the navigation keys are returned, all with -1 and
            // disabled states, and no field values.
            IHashObject result = new HashObject();
            int preaid = -1;
            int nextaid = -1;
            int firstaid = -1;
            int lastaid = -1;
            if (!string.IsNullOrEmpty(pageParams.PageId))
            {
                var queryArgument = this.GetPagerDataSource(pageParams.PageId) as NewACItemDataProvider;

                var data = queryArgument.GetQuery(false).DefaultView.ToTable();
                // Unlike Initialize, the table is not checked for null. A missing Aid raises an
                // exception telling the user the item does not exist or was deleted and to
                // refresh.
                DataRow[] rows = data.Select("AID='" + pageParams.Aid + "'");
                if (rows.Length > 0)
                {
                    int index = data.Rows.IndexOf(rows[0]);
                    preaid = queryArgument.GetPreID(data.Rows, index);
                    nextaid = queryArgument.GetNextID(data.Rows, index);
                    firstaid = queryArgument.GetFirstID(data.Rows);
                    lastaid = queryArgument.GetLastID(data.Rows);
                    result["usercode"] = rows[0]["usercode"];
                    result["fullname"] = rows[0]["fullName"];
                    result["comment"] = rows[0]["comment"];
                    // "type" echoes the request, and every other field comes from the found row.
                    result["type"] = pageParams.Type;
                    result["name"] = rows[0]["Name"];
                    result["pycode"] = rows[0]["PyCode"];
                    result["parid"] = rows[0]["parid"];
                    result["Aid"] = rows[0]["Aid"];
                    result["sysrow"] = rows[0]["sysrow"];
                    result["deleted"] = rows[0]["deleted"];
                    result["objectid"] = rows[0]["objectid"];
                    result["objfullname"] = rows[0]["objfullname"];
                    result["feerate"] = rows[0]["feerate"];
                    var TypeName = rows[0]["TypeName"].ToString();
                    result["typename"] = TypeName;

                }
                else
                    throw new Exception("该项目不存在或已被删除，请刷新后重试！");
            }
            result["preaid"] = preaid;
            result["nextaid"] = nextaid;
            result["firstaid"] = firstaid;
            result["lastaid"] = lastaid;
            // Same enable rules as in Initialize, applied to the freshly looked-up ids.
            result["CanGoPre"] = preaid > 0 ? (pageParams.Aid != firstaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            result["CanGoNext"] = nextaid > 0 ? (pageParams.Aid != lastaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            result["CanGoFirst"] = firstaid > 0 ? (pageParams.Aid != firstaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            result["CanGoLast"] = lastaid > 0 ? (pageParams.Aid != lastaid ? "" : "gobtn-disabled") : "gobtn-disabled";
            return result;
        }
    }
}

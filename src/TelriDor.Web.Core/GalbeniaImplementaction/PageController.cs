/*
 * Abstract base for script pages. Initialize checks the login, runs the limit check (which can
 * redirect), calls the base initialization, sets up the configuration, and then publishes cache
 * versions and the online-user tip to the client. Build reads the page XML from a reader, lets
 * subclasses rework it through RehandlingXml, adds elements from the injector and from
 * user-defined grid settings, and returns the result as a UTF-8 stream. Typed query parameters,
 * the authority provider attribute and the internal config id are worked out on first access and
 * kept in fields. The non-generic PageController fixes the parameter type to FxHashBaseParams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Web.SessionState;
using Galbenia.Common;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.UserDefine;
using TelriDor.Web.Core.UserParam;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Caches;
using TelriDor.Web.Caches.ClientCaches;
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public abstract class PageController<P> : Page, IDynamicGspxConfig, IPageController where P : IPageParams
    {
        #region 页面参数

        /// <summary>
        /// Converted from the request query string by ConvertToType on first read and stored in
        /// param. If the conversion returns null, the next read tries the conversion again.
        /// </summary>
        protected P pageParams
        {
            get
            {
                if (param == null)
                {
                    param = base.pageParams.ConvertToType<P>(base.Request.QueryString);
                }
                return param;
            }
        }

        /// <summary>
        /// Returns the typed parameters through the interface, using the same lazy conversion.
        /// </summary>
        public IPageParams Params
        {
            get { return this.pageParams; }
        }

        private P param;

        #endregion

        #region 授权控制器

        private AuthorityProviderAttribute _autoorityProvider;

        /// <summary>
        /// Reads the attribute from the concrete subclass type, not from PageController. A null
        /// result is not cached, so the lookup runs again on every access.
        /// </summary>
        public AuthorityProviderAttribute AuthorityProvider
        {
            get
            {
                if (_autoorityProvider == null)
                {
                    var type = this.GetType();
                    _autoorityProvider = AttributeExtensions.GetCacheCustomAttribute<AuthorityProviderAttribute>(type);
                }
                
                return _autoorityProvider;
            }
        }

        #endregion

        #region 页面配置

        public IPageControllerConfiguration Configuration { get; protected set; }

        #endregion

        /// <summary>
        /// Every page gets its own configuration object and a DefaultCheckUserLogin bound to
        /// itself. LimitManager comes from the container, and LimitManagerInvoke skips the limit
        /// check when it is null.
        /// </summary>
        public PageController() : base() {
            this.Configuration = new PageControllerConfiguration();
            CheckLogin = new DefaultCheckUserLogin(this);

            LimitManager = Resolve<ILimitValidatorManager>();
        }

        ~PageController()
        {
            this.Configuration = null;
            this.LimitManager = null;
            this.CheckLogin = null;
        }

        ScriptContext IPageController.Context
        {
            get { return base.Context; }
        }

        #region 登录校验

        public ICheckUserLogin CheckLogin { get; protected set; }

        /// <summary>
        /// Returns at once when the configuration does not require a login. A null CheckLogin
        /// counts as passing, while a failed Validation throws with a fixed session-expired
        /// message.
        /// </summary>
        private void LoginValidation()
        {
            if (!this.Configuration.IsNeedLogin)
                return;

            string err = "";

            if (this.CheckLogin != null && !this.CheckLogin.Validation(out err))
            {
                throw new Exception("会话已失效,请重新登录！");
            }
        }

        #endregion

        #region 权限限制

        public ILimitValidatorManager LimitManager { get; protected set; }

        /// <summary>
        /// Runs only when IsLimitValidator is set and a manager exists. On refusal the page
        /// redirects to NonAuthority.gspx under AppRootPath and ends. Otherwise the manager binds
        /// its limit data to the page.
        /// </summary>
        void LimitManagerInvoke()
        {
            if (!this.Configuration.IsLimitValidator)
                return;
            if (this.LimitManager == null)
                return;

            // NonAuthority means access is refused; the random number appended to the URL keeps
            // the browser from reusing a cached response.
            if (this.LimitManager.InvokePage(this) == LimitValidatorStatus.NonAuthority)
            {
                var rd = new Random();
                var url = System.Web.HttpUtility.UrlEncode(this.Request.Url.ToString());
                this.Redirect($"{Configuration.AppRootPath}NonAuthority.gspx?requestUrl={url}{rd.Next(1000000)}", true);
                this.End();
            }
            else
            {
                this.LimitManager.BindContext_Limit(this);
            }
        }

        #endregion

        #region 绑定需要刷新的缓存

        /// <summary>
        /// Asks the client cache version manager which of six cache keys have changed for this
        /// session's user, and publishes the answer to the client as __loginUpdateCache. A null
        /// answer is replaced by an empty HashObject, so the client receives an object rather than
        /// null.
        /// </summary>
        public void CacheVersions()
        {
            var userClientCache = Resolve<IUserClientCacheVersionManager>();
            var keys = new string[]
            {
                ClientCacheKeyItems.基础数据版本.ToString(),
                ClientCacheKeyItems.打印模板版本.ToString(),
                ClientCacheKeyItems.角色消息版本.ToString(),
                ClientCacheKeyItems.角色权限版本.ToString(),
                ClientCacheKeyItems.全部插件版本.ToString(),
                ClientCacheKeyItems.套打类型数量.ToString()
            };
            var dt = userClientCache.GetClientChangeItems(keys, this.Session, toUserIdentifier(this.Session));
            if (null == dt)
                dt = new HashObject();
            var cacheData = dt;
            this.AddClientContext("__loginUpdateCache", cacheData, true);
        }

        /// <summary>
        /// A null session and a session with no LoginUserInfo both map to the identifier (0, 0, 0).
        /// Otherwise the company, account and user ids are passed in that order.
        /// </summary>
        private UserIdentifier toUserIdentifier(HttpSessionState session)
        {
            if (session == null)
                return new UserIdentifier(0L, 0, 0);

            var userInfo = session[TelriDorSessionSettings.SessionUserInfo] as LoginUserInfo;
            if (userInfo == null)
                return new UserIdentifier(0L, 0, 0);

            return new UserIdentifier(userInfo.CompanyID, userInfo.AccountID, userInfo.UserID);
        }

        /// <summary>
        /// Publishes Context["OnlineUserTip"] to the client, and uses an empty string when the
        /// entry is missing or reading it throws.
        /// </summary>
        void BindClientTip()
        {
            try
            {
                //在登录控制器中进行赋值，确保页面控制器中不会被调用
                var tips = (this.Context["OnlineUserTip"] ?? "").ToString();

                this.AddClientContext("OnlineUserTip", tips, true);
            }
            catch //异常忽略
            {
                this.AddClientContext("OnlineUserTip", "", true);
            }
        }
        #endregion

        /// <summary>
        /// The order matters. Login is checked before limits, so an expired session throws before
        /// any redirect can happen, and both checks finish before base.Initialize. The
        /// configuration gets the context before the cache versions and the tip are added.
        /// </summary>
        public override void Initialize()
        {
            LoginValidation();
            LimitManagerInvoke();
            base.Initialize();

            this.Configuration.Initialize(this.Context);
            CacheVersions();
            BindClientTip();
        }

        #region 测试
        [Galbenia.Web.Ajax.WebMethod]
        /// <summary>
        /// ajax 检查是否有案例使用
        /// 【GalbeniaApplication.cs】中的【BuildManager】函数用到它
        /// </summary>
        /// <returns></returns>
        public int Check() { return 1; }

        /// <summary>
        /// Uses the given connection string when it contains non-whitespace text, and otherwise
        /// falls back to the factory's default Create.
        /// </summary>
        protected IDbContext CreateSessionDbContext(string connectionString = "")
        {
            if (!string.IsNullOrWhiteSpace(connectionString))
            {
                return Resolve<IDbContextFactory>().CreateDbContext(connectionString);
            }
            else
            {
                return Resolve<IDbContextFactory>().Create();
            }
        }
        #endregion

        #region 方法
        //获取页面xml
        private string getPageXml(XmlTextReader reader)
        {
            // The first Read moves onto the first node. Each ReadOuterXml call returns a node with
            // its subtree and moves past it, until EOF is reached, so the result is those nodes'
            // markup joined together.
            StringBuilder sb = new StringBuilder();
            reader.Read();
            while (!reader.EOF)
            {
                string content = reader.ReadOuterXml();
                sb.Append(content);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 扩展页面XML
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        protected virtual XDocument RehandlingXml(string xml)
        {
            // The default just parses the string. An override may return a changed document, and a
            // null return makes Build send the original XML unchanged.
            return XDocument.Parse(xml.ToString());
        }

        //拼接自定义用户表格
        private void baseInfoExpandElement(XDocument rootDoc, IList<XElement> configModels)
        {
            // Collects the FxGrid, Grid, VisualGrid and TreeGrid elements in the root's namespace,
            // merges them with Union so each element appears once, and keeps only those that have
            // a ConfigID.
            var fxgridNodes = rootDoc.Root.Descendants(rootDoc.Root.Name.Namespace + "FxGrid").ToList();
            var gridNodes = rootDoc.Root.Descendants(rootDoc.Root.Name.Namespace + "Grid").ToList();
            var visualgridNodes = rootDoc.Root.Descendants(rootDoc.Root.Name.Namespace + "VisualGrid").ToList();
            var treegridNodes = rootDoc.Root.Descendants(rootDoc.Root.Name.Namespace + "TreeGrid").ToList();
            var itemList = fxgridNodes.Union(gridNodes.Union(visualgridNodes)).Union(treegridNodes)?.Where(node => node.Attribute("ConfigID") != null)?.ToList();
            // Each KeyId joins InternalID, the grid's ID and its ConfigID with underscores. With
            // InternalID abc, ID g1 and ConfigID 7, the KeyId is abc_g1_7.
            if (null != itemList && itemList.Count > 0)
            {
                //拼KeyId
                var keyIdItems = itemList.Select(item => new KeyModel() { ConfigId = item.Attribute("ConfigID").Value, KeyId = this.InternalID + "_" + item.Attribute("ID").Value.ToEmptyTrim() + "_" + item.Attribute("ConfigID").Value.ToEmptyTrim() })?.ToList();
                var baseInfoExpand = new BaseInfoExpandConfig();
                baseInfoExpand.XElementListByUserDefine(itemList, keyIdItems);
                foreach (var configModelXElement in baseInfoExpand.ConfigModelXElement)
                {
                    // Each group of generated elements is appended to the first element in
                    // configModels whose ConfigID equals the group's key.
                    XElement pageXElement = configModels.Where(item => item.Attribute("ConfigID").Value == configModelXElement.Key.ToString()).FirstOrDefault();
                    configModelXElement.Value.ForEach(item => { pageXElement.Add(item); });
                }

            }
        }
        #endregion
        /// <summary>
        /// The XML declaration is written by hand. Every xmlns="" that XDocument writes for
        /// elements without a namespace is then removed from the text before it is encoded as
        /// UTF-8.
        /// </summary>
        public System.IO.Stream Build(XmlTextReader reader)
        {
            var pageXml = getPageXml(reader);
            var doc = RehandlingXml(pageXml.ToString());
            if (doc == null)
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(pageXml.ToString()));
            }
            else
            {
                // This list is taken before Injection runs, so ConfigID elements added by the
                // injector cannot receive user-defined additions.
                var itemList = doc.Descendants().Where(node => node.Attribute("ConfigID") != null)?.ToList();
                // Uses NullPageDynamicXml when the container resolves no IPageDynamicXml.
                var pageConfig = Resolve<IPageDynamicXml>() ?? new NullPageDynamicXml();
                pageConfig.Injection(this, doc);
                baseInfoExpandElement(doc, itemList);
                var docuString = new StringBuilder();
                docuString.Append(@"<?xml version=""1.0"" encoding=""utf-8"" ?>");
                docuString.AppendLine(doc.ToString());
                var html = docuString.ToString().Replace("xmlns=\"\"", "");
                return new System.IO.MemoryStream(Encoding.UTF8.GetBytes(html));
            }
        }
        /// <summary>
        /// Base pages return false, and a subclass can override this to return true.
        /// </summary>
        public virtual bool NeedCache(string controllerName)
        {
            return false;
        }

        private string internalId = null;
        /// <summary>
        /// Worked out once and kept in internalId. When a config id creator is set, the page's
        /// controller builds the id from the controller name and the postfix, or the creator itself
        /// builds it when there is no controller. A null or empty result falls back to a hash of
        /// the controller name on the web, or to "test" otherwise.
        /// </summary>
        internal string InternalID
        {
            get
		{
		    if (internalId != null)
		        return internalId;

		    if (Galbenia.Web.Script.Settings.IConfigIdCreator != null)
		    {
		        Controller controller = this.Context.PageInfo.Controller;
		        var entity = new ConfigIdCreatorEntity();
		        entity.ControlerName = this.Context.PageInfo.ControllerName;
		        entity.PageParams = this.Context.GetPostfix();
		        if (controller != null)
		        {
		            entity.Controller = controller;
		            internalId = controller.InitConfigId(entity);
		        }
		        else
		            internalId = Galbenia.Web.Script.Settings.IConfigIdCreator.GenerateID(entity);
		    }

		    if (string.IsNullOrEmpty(internalId))
		    {
		        internalId = this.Context.IsWeb ? StringUtils.GetHashCode(this.Context.PageInfo.ControllerName) : "test";
		    }

		    return internalId;
		}
	}

        #region Class PageConfigIDEntity
/// <summary>
/// Pages that implement IPageIdentity supply their own mapping. Otherwise each ConfigID maps to
/// itself, a null or empty list gives an empty dictionary, and a duplicate ConfigID makes
/// Dictionary.Add throw.
/// </summary>
private IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
{
    var pageBase = this as IPageIdentity;

    IList<string> configIDs = new List<string>();
    if (pageBase == null)
    {
        if (pageConfigID == null || pageConfigID.Count == 0)
        {
            return new Dictionary<string, string>();
        }

        IDictionary<string, string> result = new Dictionary<string, string>();

        foreach (var item in pageConfigID)
        {
            result.Add(item.ConfigID, item.ConfigID);
            configIDs.Add(item.ConfigID);
        }

        return result;
    }
    else
    {
        return pageBase.GetPageConfigID(pageConfigID);
    }
}
        #endregion
    }

    /// <summary>
    /// Non-generic base for pages whose parameters are FxHashBaseParams.
    /// </summary>
    public abstract class PageController : PageController<FxHashBaseParams>
    {
        protected PageController() : base() { }
    }
}

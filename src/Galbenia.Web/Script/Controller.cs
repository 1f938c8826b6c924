using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Dependency;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The class behind a page: Initialize fills Context with what the page shows; a redirect or
    /// End stops the page from being rendered.
    /// </summary>
    public abstract class Controller : IDisposable
    {
        private ScriptContext context;
        private readonly List<object> resolvedObjects = new List<object>();
        private ParamsConverter objectConverter;
        private PageParams rawPageParams;

        /// <summary>
        /// The page request's context; a controller called by an Ajax request gets one over the
        /// current request.
        /// </summary>
        public ScriptContext Context
        {
            get
            {
                if (this.context == null && HttpContextHelper.Current != null)
                    this.context = new ScriptContext(null) { HttpContext = HttpContextHelper.Current };
                return this.context;
            }
        }

        public void SetContext(ScriptContext context)
        {
            this.context = context;
        }

        public HttpContext HttpContext
        {
            get { return this.Context?.HttpContext == null ? HttpContext.Current : new HttpContext(this.Context.HttpContext); }
        }

        public HttpRequest Request
        {
            get { return this.HttpContext?.Request; }
        }

        public HttpResponse Response
        {
            get { return this.HttpContext?.Response; }
        }

        public HttpSessionState Session
        {
            get { return this.HttpContext?.Session; }
        }

        public HttpServerUtility Server
        {
            get { return this.HttpContext?.Server; }
        }

        /// <summary>
        /// The parameters the page was opened with.
        /// </summary>
        protected PageParams pageParams
        {
            get
            {
                if (this.rawPageParams == null)
                {
                    string paramsStr = this.Context?.Request == null ? null : InternalUtils.GetPageParams(this.Context.Request);
                    this.rawPageParams = string.IsNullOrEmpty(paramsStr)
                        ? new PageParams()
                        : new PageParams((IDictionary<string, object>)JavaScriptSerializer.CreateInstance().DeserializeObject(paramsStr));
                }
                return this.rawPageParams;
            }
        }

        protected ParamsConverter ObjectConverter
        {
            get { return this.objectConverter; }
        }

        public void SetObjectConverter(ParamsConverter converter)
        {
            this.objectConverter = converter;
        }

        public void SetPageParams(IDictionary<string, object> values)
        {
            this.rawPageParams = new PageParams(values);
        }

        public virtual void Initialize()
        {
        }

        public string RedirectUrl { get; private set; }

        public bool IsEnded { get; private set; }

        /// <summary>
        /// The page is not rendered; the browser goes to url instead.
        /// </summary>
        public void Redirect(string url)
        {
            this.Redirect(url, false);
        }

        public void Redirect(string url, bool endResponse)
        {
            this.RedirectUrl = url;
            if (endResponse)
                this.IsEnded = true;
        }

        /// <summary>
        /// Nothing more is rendered for this request.
        /// </summary>
        public void End()
        {
            this.IsEnded = true;
        }

        /// <summary>
        /// A service registered in the IoC container, or the default when none is.
        /// </summary>
        protected T Resolve<T>()
        {
            T obj = App.GetServiceDefault<T>();
            if (obj != null)
                this.resolvedObjects.Add(obj);
            return obj;
        }

        /// <summary>
        /// A service registered in the IoC container, built with the given constructor arguments
        /// (an anonymous object: its property names are the parameter names).
        /// </summary>
        protected T Resolve<T>(object argumentsAsAnonymousType)
        {
            T obj = IocManager.Instance.Resolve<T>(argumentsAsAnonymousType);
            if (obj != null)
                this.resolvedObjects.Add(obj);
            return obj;
        }

        /// <summary>
        /// Resolves a service that is released when the returned wrapper is disposed.
        /// </summary>
        protected IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>()
        {
            return IocManager.Instance.ResolveAsDisposable<T>();
        }

        /// <summary>
        /// The IoC container the page resolves its services from.
        /// </summary>
        public IIocManager IocResolver
        {
            get { return IocManager.Instance; }
        }

        /// <summary>
        /// Releases the services the page resolved through Resolve once the request is done.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var obj in this.resolvedObjects)
                IocManager.Instance?.Release(obj);
            this.resolvedObjects.Clear();
        }

        /// <summary>
        /// The id under which this page's control configuration is kept (the registered
        /// IConfigIdCreator's).
        /// </summary>
        public virtual string InitConfigId(ConfigIdCreatorEntity entity)
        {
            return Settings.IConfigIdCreator?.GenerateID(entity);
        }

        /// <summary>
        /// The id of this page (its controller's name), under which what is kept per page is found.
        /// </summary>
        public string PagerID
        {
            get { return this.Context?.PageInfo?.ControllerName; }
        }

        /// <summary>
        /// The data source a grid of this user's page keeps under pagerId, or null.
        /// </summary>
        public IPagerDataSource GetPagerDataSource(string pagerId)
        {
            return Settings.CacheProvider?.Get(this.Context?.Session?.Id, pagerId) as IPagerDataSource;
        }

        /// <summary>
        /// Puts a value in the page's context; with isClientContext it is sent to the browser too.
        /// </summary>
        public void AddClientContext(string key, object value, bool isClientContext = true)
        {
            this.Context[key] = value;
            if (isClientContext)
                this.Context.ClientContext[key] = value;
        }
    }
}

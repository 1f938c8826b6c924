/*
 * Base controller for bill pages that need a login. The constructor allows user params, works out
 * the bill type from IBillPages, binds a resolved IBillPageConfiguration to it and resolves the
 * default settings. Initialize then runs those settings, publishes the bill type to the client
 * context under "billtype", and binds the settings to the page before the base initialization
 * runs.
 */
using Galbenia.Dependency;
using Galbenia.Web.Common;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    [NeedLogin]
    public abstract class BillBaseController<P> : ParamsPagerController<P> where P : IPageParams, new()
    {
        protected IBillPageConfiguration PageConfiguration { get; set; }

        protected IBillPageContextDefaultSettings DefaultSettings { get; set; }

        public BillBaseController() : base()
        {
            // 允许参数
            this.Configuration.PageAllowUserParams = true;
            var billTypes = this.GetBillTypes();

            //初始化一个页面配置
            this.PageConfiguration = this.Resolve<IBillPageConfiguration>();

            this.PageConfiguration.Bind(billTypes, null);




            this.DefaultSettings = this.Resolve<IBillPageContextDefaultSettings>();


        }
        protected virtual int GetBillTypes()
        {
            var controller = this as IBillPages;
            if (controller == null)
            {
                // A controller that does not implement IBillPages gets -1 cast to BillType, which
                // is then turned back into an int.
                return ((BillType)(-1)).ToInt();
            }
            return controller.BillTypes.ToInt();
        }

        public override void Initialize()
        {
            this.DefaultSettings.Initialize();
            this.AddClientContext("billtype", this.PageConfiguration.BillTypes, true);
            this.DefaultSettings?.DataBind(this);

            base.Initialize();

            this.Required();
        }

        void Required()
        {



        }


    }
}

/*
 * Serves the production template pages: a list page that deletes, copies and drafts templates, an
 * edit page that loads and saves one template, and three pages with no server logic of their own.
 * Both working pages resolve their two app services in the constructor, so the services exist
 * before Initialize or any web method runs. Most web methods hand back a message string for both
 * success and failure rather than letting an exception reach the caller. Delete runs raw SQL
 * inside one transaction, and copying is done by a stored procedure that reports refusals through
 * an output parameter.
 */
using System;
using System.Data;
using System.Transactions;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Produce;
using TelriDor.Web.BasicConfigModules.Application.Services.Produce;
using TelriDor.Web.BasicConfigModules.Base.Produce.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Produce.PageRefrences;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.BasicConfig;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Produce
{
    /// <summary>
    /// List page for production templates, with delete, copy and draft creation calls.
    /// </summary>
    [NeedLogin]
    public class ProduceModel : IocResolveBasicConfigPage<ProduceModelPageAction, ProduceModelPageParams>
    {
        public IProduceModelBillAppService ProduceModelBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public ProduceModel()
        {
            // Resolved once per page instance in the constructor; every web method on this page
            // relies on these properties being set.
            ProduceModelBillAppService = Resolve<IProduceModelBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The data source is built from the current page parameters, so list filtering follows
            // whatever pageParams held at initialization.
            Context["ProduceModelDataSource"] = new ProduceModelDataSource(pageParams);
        }

        /// <summary>
        /// Failures are logged and turned into a message string, so the caller always gets text
        /// back and never an exception.
        /// </summary>
        [WebMethod]
        public string CreateDraft(ProduceModelCreateDraftInput input)
        {
            try
            {
                return ProduceModelBillAppService.AutoCreateDraftFromReport(input);
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "生产模板生成草稿异常！";
            }
        }

        /// <summary>
        /// Uses the registered ILogger when there is one, otherwise the framework's shared log.
        /// </summary>
        protected ILogger Log
        {
            get
            {
                // The check comes first so that resolving never fails when no logger is
                // registered.
                if (IocResolver.IsRegistered<ILogger>())
                {
                    return IocResolver.Resolve<ILogger>();
                }
                return TelriDor.Web.FrameWorks.IocInstance.Log;
            }
        }

        [WebMethod]
        public string Delete(int ProduceModelID)
        {
            // The connection is opened outside the try, so an error while creating it escapes the
            // method instead of producing the failure text.
            using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@ProduceModelID", ProduceModelID);
                    // Header and detail rows are removed in one transaction, so a failure on
                    // either leaves both in place after the rollback.
                    con.BeginTransaction();
                    // The header row is deleted before the detail rows; one parameter set serves
                    // both statements because both filter on the same ID.
                    con.Execute("DELETE FROM Mo_ProduceModel WHERE ProduceModelID = @ProduceModelID",
                        param, transaction: con.Transaction, commandType: CommandType.Text);
                    con.Execute("DELETE FROM Mo_ProduceModelDetail WHERE ProduceModelID = @ProduceModelID",
                        param, transaction: con.Transaction, commandType: CommandType.Text);
                    // Only after both deletes succeed is the pair committed; a missing ID deletes
                    // nothing and still reports success.
                    con.Commit();
                    return "删除成功！";
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    // Logging happens before the rollback so the original error is recorded even
                    // if rollback itself fails.
                    con.Rollback();
                    return "删除数据失败！";
                }
            }
        }

        [WebMethod]
        public string ProduceModelCopy(int ProduceModelID, string ProduceModelName)
        {
            try
            {
                // Unlike Delete, the connection is opened inside the try, so a connection failure
                // also ends in the fixed failure text.
                using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@ProduceModelID", ProduceModelID, System.Data.DbType.Int32);
                    param.Add("@ProduceModelName", ProduceModelName);
                    // The procedure reports a refusal through @MSG; any non-empty text is passed
                    // back to the caller as the result.
                    param.Add("@MSG", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    con.ExecuteNonQueryProcedure("Gp_CopyProduceModel", param);
                    string msg = param.Get<string>("@MSG");
                    // An empty @MSG means the procedure accepted the copy; any text, for example a
                    // name clash message, is returned as the result instead of the success text.
                    if (msg.Length > 0)
                    {
                        return msg;
                    }
                }
                return "复制模板成功！";
            }
            catch
            {
                // Every exception ends here with fixed text and is not logged, unlike CreateDraft
                // and Delete.
                return "复制模板失败";
            }
        }
    }

    /// <summary>
    /// Edit page for one production template; ProduceModelID &gt; 0 loads an existing bill,
    /// anything else opens with no bill.
    /// </summary>
    [NeedLogin]
    public class ProduceModelBill : IocResolveBasicConfigPage<ProduceModelBillPageAction, ProduceModelBillPageParams>
    {
        public IProduceModelBillAppService ProduceModelBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public ProduceModelBill()
        {
            // Same resolution as the list page, so both pages talk to the same kinds of services.
            ProduceModelBillAppService = Resolve<IProduceModelBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Without page parameters the page starts blank instead of failing on the ID check.
            if (pageParams == null)
            {
                Context["Bill"] = null;
                return;
            }
            // Only a positive ID loads a bill; 0 or a negative value opens the page empty, as for
            // a new template.
            if (pageParams.ProduceModelID > 0)
            {
                Context["Bill"] = ProduceModelBillAppService.LoadBill(pageParams.ProduceModelID);
            }
            else
            {
                Context["Bill"] = null;
            }
        }

        [WebMethod]
        public string Save(ProduceModelBillInput inputBill)
        {
            // No try/catch here, so any exception from the service reaches the caller instead of
            // becoming a message.
            return ProduceModelBillAppService.Save(inputBill);
        }

        [WebMethod]
        public string AutoCreateDraft(ProduceModelCreateDraftInput input)
        {
            try
            {
                // This calls AutoCreateDraft, while the list page's CreateDraft calls
                // AutoCreateDraftFromReport with the same input type.
                return ProduceModelBillAppService.AutoCreateDraft(input);
            }
            catch
            {
                // Any exception becomes this fixed text, and unlike the list page's CreateDraft
                // the error is not logged.
                return "生产模板生成草稿异常！";
            }
        }
    }

    /// <summary>
    /// Requires login but adds nothing beyond the base page behaviour.
    /// </summary>
    [NeedLogin]
    public class ProduceModelCopy : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

    /// <summary>
    /// Requires login; server side it only runs the base initialization.
    /// </summary>
    [NeedLogin]
    public class ProduceModelCreateDraft : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

    /// <summary>
    /// Requires login; server side it only runs the base initialization.
    /// </summary>
    [NeedLogin]
    public class ProduceModelCreateDraftFromReport : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}

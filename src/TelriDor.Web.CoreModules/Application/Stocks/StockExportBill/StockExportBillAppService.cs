/*
 * Serves save and post requests for stock export bills by forwarding each one to
 * StockIndexBillApp.Handle. Handle receives the input, the null-value handler, the logger, the
 * domain Save or Pass method and a label for messages (保存 or 过账). This class does no mapping or
 * preparation itself. The domain service and the calculator come in through the constructor, while
 * ValueHandler and Logger are settable properties.
 */
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Galbenia.AutoMappers;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Castle.Core;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Stocks.StockExportBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.StockExportBill;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Serial;

using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockExportBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class StockExportBillAppService : IStockExportBillAppService, ITransientDependency
    {

        public IStockExportBillDomainService StockExportBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Left null unless something sets it; it is passed straight into Handle.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Defaults to IocInstance.Log when nothing else is assigned.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Both dependencies are injected here, whereas the stock check service resolves its own.
        /// </summary>
        public StockExportBillAppService(IStockExportBillDomainService stockExportBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            StockExportBillDomainService = stockExportBillDomainService;
            PublicAppCaculator = publicAppCaculator;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public BillResultOutput Save(StockExportBillInput input) => StockIndexBillApp.Handle<StockExportBillEntity>(input, ValueHandler, Logger, StockExportBillDomainService.Save, "保存");

        /// <summary>
        /// 审核数据: saved and posted
        /// </summary>
        public BillResultOutput Pass(StockExportBillInput input) => StockIndexBillApp.Handle<StockExportBillEntity>(input, ValueHandler, Logger, StockExportBillDomainService.Pass, "过账");
    }
}

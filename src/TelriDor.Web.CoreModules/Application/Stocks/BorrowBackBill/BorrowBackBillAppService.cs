/*
 * Saves and posts borrow-return bills. The domain service and calculator come in through the
 * constructor, while ValueHandler and Logger are settable, with Logger defaulting to
 * IocInstance.Log. Save and Pass each pass the input, ValueHandler, Logger, a domain method group
 * and an action label to StockIndexBillApp.Handle with BorrowBackBillEntity as the entity type.
 * The two differ only in which domain method and label they pass, so any change to validation,
 * mapping or error handling belongs in Handle.
 */
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;
using TelriDor.Web.Models.Serial;
using AutoMapper;
using TelriDor.Web.BillPublicService.Serial;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill
{
    /// <summary>
    /// The interceptor runs parameter validation on calls; save and post run as StockIndexBillApp does.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class BorrowBackBillAppService : IBorrowBackBillAppService, ITransientDependency
    {
        public IBorrowBackBillDomainService BorrowBackBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// ValueHandler may stay null; it is passed to Handle unchanged in either case.
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        public BorrowBackBillAppService(IBorrowBackBillDomainService borrowBackBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            BorrowBackBillDomainService = borrowBackBillDomainService;
            PublicAppCaculator = publicAppCaculator;
        }

        /// <summary>
        /// The default logger is read from IocInstance when the object is created, and setting this
        /// property replaces it.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 保存数据
        /// </summary>
        public BillResultOutput Save(BorrowBackBillInput input) => StockIndexBillApp.Handle<BorrowBackBillEntity>(input, ValueHandler, Logger, BorrowBackBillDomainService.Save, "保存");

        /// <summary>
        /// 审核数据: saved and posted
        /// </summary>
        public BillResultOutput Pass(BorrowBackBillInput input) => StockIndexBillApp.Handle<BorrowBackBillEntity>(input, ValueHandler, Logger, BorrowBackBillDomainService.Pass, "过账");
    }
}

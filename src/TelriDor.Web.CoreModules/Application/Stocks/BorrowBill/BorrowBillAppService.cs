/*
 * Saves and posts borrow bills. The constructor receives the domain service and calculator, while
 * ValueHandler may be set later and Logger starts as IocInstance.Log. Save and Pass both hand the
 * input, ValueHandler, Logger, a domain method group and a label to StockIndexBillApp.Handle, with
 * BorrowBillEntity as the target entity. Only the domain method, Save or Pass, and the label
 * differ, so behaviour shared by both actions lives in Handle.
 */
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;
using TelriDor.Web.Models.Serial;
using AutoMapper;
using TelriDor.Web.BillPublicService.Serial;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBill
{
    /// <summary>
    /// The interceptor validates parameters before any method runs; save and post run as
    /// StockIndexBillApp does.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class BorrowBillAppService : IBorrowBillAppService, ITransientDependency
    {
        public IBorrowBillDomainService BorrowBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Left null unless it is set after construction; Handle receives it as it is.
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        public BorrowBillAppService(IBorrowBillDomainService borrowBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            BorrowBillDomainService = borrowBillDomainService;
            PublicAppCaculator = publicAppCaculator;
        }

        /// <summary>
        /// IocInstance.Log is read once when the object is created, and assigning this property
        /// overrides it.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 保存数据
        /// </summary>
        public BillResultOutput Save(BorrowBillInput input) => StockIndexBillApp.Handle<BorrowBillEntity>(input, ValueHandler, Logger, BorrowBillDomainService.Save, "保存");

        /// <summary>
        /// 审核数据: saved and posted
        /// </summary>
        public BillResultOutput Pass(BorrowBillInput input) => StockIndexBillApp.Handle<BorrowBillEntity>(input, ValueHandler, Logger, BorrowBillDomainService.Pass, "过账");
    }
}

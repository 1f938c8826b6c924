/*
 * Gathers what the sales return bill service works with: the domain service and the shared
 * calculator come in through the constructor and are read-only afterwards. The logger starts as
 * the container-wide log, and the null-value handler is left for outside code to set.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.WtBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Domain;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Sale.WtBackBill
{
    public class WtBackBillAppService : IWtBackBillAppService, ITransientDependency
    {
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 服务
        /// </summary>
        public IWtBackBillDomainService WtBackBillDomainService { get; }

        /// <summary>
        /// 计算器
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// The constructor does not set this, so it is null until assigned from outside this class.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }




        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="wtBackBillDomainService">注入服务</param>
        /// <param name="publicAppCaculator"></param>
        public WtBackBillAppService(
            IWtBackBillDomainService wtBackBillDomainService,
            IPublicAppCaculator publicAppCaculator)
        {
            // Get-only properties like this one can only be assigned here.
            WtBackBillDomainService = wtBackBillDomainService;

            PublicAppCaculator = publicAppCaculator;
        }
    }
}

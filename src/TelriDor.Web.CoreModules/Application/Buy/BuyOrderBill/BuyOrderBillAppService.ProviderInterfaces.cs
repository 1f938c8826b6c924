#region 命名空间

using System.ComponentModel.DataAnnotations;
using AutoMapper;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Linq.Expressions;
    #endregion
namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单管理
    /// </summary>
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService, ISaveBillCoreAppProvider<BuyOrderBillInput>, IBillAuditingAppService<BuyOrderBillInput>, IGenBillAppProvider<BuyOrderBillDto>, ILicenseIdentifier
    {
    }
}

#region 命名空间

using System.ComponentModel.DataAnnotations;
using AutoMapper;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.IAppService.Billing;
using TelriDor.IAppService.Reimburse;
using TelriDor.IAppService.Stock;
using TelriDor.Web.BillCustomAttr.Attributes;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Application.Account.CompanyAccount.PullMoney.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.GoodsFlowCard.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Reimburse.SalaryItem.Dto;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyPackageOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyRefundOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.CommonModules.CommonDataGrid.Dtos;
using TelriDor.Web.CoreModules.Application.CommonModules.DynamicEquation;
using TelriDor.Web.CoreModules.Application.CommonModules.DynamicEquation.Dtos;
using TelriDor.Web.CoreModules.Application.OverallBillManage.MerchandiseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Retailing.RetailCheckoutBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyRefundOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRefundOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Fetch.RetailFetchGoodsBill.Dtos;
using TelriDor.Web.CoreModules.Core.OrderManage.BillOrderManage.Dtos;
using TelriDor.Web.CoreModules.Core.OverallBillManage.MerchandiseBill.Domain;
using TelriDor.Web.CoreModules.Core.Reimburse.PullMoney.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.Core.Billings.UserDefine;
using TelriDor.Web.Core.Billings.WorkTask.Dtos;
using TelriDor.Web.DataBaseAccessCore;
using TelriDor.Web.FrameWorks.Paging;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Billing;
using TelriDor.Web.Models.Dtos;
using TelriDor.Web.Models.Entitys;
using TelriDor.Web.Models.Enum;
using TelriDor.Web.Models.ErrorHanding;
using TelriDor.Web.Models.PublicEntity.Enum;
using TelriDor.Web.Models.PublicEntity.Filter;
using TelriDor.Web.Models.Utils;
using TelriDor.Web.Sbs.DataBase;
using StackExchange.Redis;
using Sugar.Enties;
using TelriDor.Web.CoreModules.Core.Common.Management.AccountAssistant.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.OverallBillManage.RetailBill.Dtos;
using TelriDor.Web.CoreModules.Core.Rdo.RetailCheckoutBill.Dtos;
using TelriDor.Web.CoreModules.Application.AppOrderApi.BuyOrderApi.Dtos;
using System.Linq.Expressions;
    #endregion
namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单管理
    /// </summary>
    [IocServiceNamed("BUYORDER_VCHTYPE")]  //订单
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService, ISaveBillCoreAppProvider<BuyOrderBillInput>, IBillAuditingAppService<BuyOrderBillInput>, IGenBillAppProvider<BuyOrderBillDto>, ILicenseIdentifier
    {
    }
}

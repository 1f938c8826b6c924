using System.Transactions;
using AutoMapper;
using JalviTec.ORM;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.MessageBox;
using TelriDor.Web.Models.User;
using TelriDor.Web.FrameWorks.Helpers;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules.Application.Application.Expense.ExpenseDistributionBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Expense.ExpenseDistributionBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Common.Services;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Audit.Dtos;
using Galbenia.Web.Ajax;
using TelriDor.Repository.Sys;
using TelriDor.Web.CoreModules.Application.Common.Audit.Dtos.Mapping;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.BillPublicService.Dtos;
using JalviTec.Core.Utility;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Input.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Output.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Input;
using TelriDor.Web.CoreModules.Application.Common.Output;
using TelriDor.Web.CoreModules.Application.Common.ProcessingCenter.Dtos;
using TelriDor.Web.CoreModules.Application.Common.ProcessingCenter;
using TelriDor.Web.CoreModules.Application.Common.Input.Dtos.Mapping;
using TelriDor.Web.CoreModules.Application.Application.BasicConfig.CashFlow.Services;
using TelriDor.Web.CoreModules.Application.Application.BasicConfig.CashFlow.Dtos;
using TelriDor.Web.CoreModules.Application.Application.BasicConfig.CashFlow.Dtos.Mapping;
using Galbenia.Dependency;
using Castle.Core;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.ExpenseDistributionBill
{
    /// <summary>
    /// The interceptor validates parameters before any method runs. The class has no members, so
    /// only the interface contract applies.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ExpenseDistributionBillAppService : IExpenseDistributionBillAppService, ITransientDependency
    {
    }
}

/*
 * Declares the expense distribution bill application service with an empty class body,
 * implementing IExpenseDistributionBillAppService, marked with ITransientDependency, and bound
 * through Castle's Interceptor attribute to ParameterValidationInterceptor.
 */
using System.Transactions;
using AutoMapper;
using JalviTec.ORM;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using Castle.Core;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.ExpenseDistributionBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ExpenseDistributionBillAppService : IExpenseDistributionBillAppService, ITransientDependency
    {
    }
}

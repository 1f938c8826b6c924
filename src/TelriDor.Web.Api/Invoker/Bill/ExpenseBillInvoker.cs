/*
 * Routes API calls for expense bills to IExpenseBillAppService by lowercased method name. The
 * save, pass and redword paths convert the body straight into a DTO, as the other bill invokers
 * do. The savebill path takes a longer route: it reads the body as a HashObject and runs
 * ICommonCalculation.Numerical on it. It then re-serializes it into an ExpenseBillInput and lets
 * IApiExpenseBillService.PackageParameter prepare it before saving. Its result goes through
 * PackResultInfo into an ApiBillResultOutput instead of being returned raw. Unmatched names return
 * the ApiCode.NULL response.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.Api.OtherParameterTask.ExpenseBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class ExpenseBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.EXPENSE_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            // Reads the method name from the apiParameter argument.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "savebill":
                    apiResponse = SaveBill();
                    break;
                case "save":
                    apiResponse = Save();
                    break;
                case "pass":
                    apiResponse = Pass();
                    break;
                case "redword":
                    apiResponse = RedWord();
                    break;
            }

            return apiResponse;
        }

        private ApiResponse Save()
        {
            IExpenseBillAppService service = IocManager.Resolve<IExpenseBillAppService>(new { Config });
            ExpenseBillInput Dto = this.ConvertEntity<ExpenseBillInput>(ApiParameter.Body);
            // ImportType is always overwritten, whatever the caller sent.
            Dto.ImportType = (int)ImportSourceEnum.接口调入;
            // A non-positive id, for example 0, becomes -1 before the service sees it.
            if (Dto.BillNumberID <= 0)
            {
                Dto.BillNumberID = -1;
            }
            BillResultOutput result = service.Save(Dto);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse Pass()
        {
            IExpenseBillAppService service = IocManager.Resolve<IExpenseBillAppService>(new { Config });
            ExpenseBillInput Dto = this.ConvertEntity<ExpenseBillInput>(ApiParameter.Body);
            Dto.ImportType = (int)ImportSourceEnum.接口调入;
            if (Dto.BillNumberID <= 0)
            {
                Dto.BillNumberID = -1;
            }
            // Same preparation as Save; only the service call differs.
            BillResultOutput result = service.Pass(Dto);

            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse RedWord()
        {
            IExpenseBillAppService service = IocManager.Resolve<IExpenseBillAppService>(new { Config });
            BillAuditRedWordDto bar = this.ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // Uses only Bill and SkipConfirm from the body; there is no ImportType or id handling
            // here.
            BillResultOutput result = service.RedWord(bar.Bill, bar.SkipConfirm);

            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }

        private ApiResponse SaveBill()
        {
            IExpenseBillAppService service = IocManager.Resolve<IExpenseBillAppService>(new { Config });

            #region 保存数据前处理
            // The body is kept as an untyped hash so that preprocessing can run before it is bound
            // to ExpenseBillInput.
            HashObject Dto = this.ConvertEntity<HashObject>(ApiParameter.Body);
            #region 预处理
            ICommonCalculation BillCommonImports = IocManager.Resolve<ICommonCalculation>();
            // Must run before the conversion below, because that conversion reads Dto.
            BillCommonImports.Numerical(Dto);
            #endregion

            // Goes through a JSON string round trip; unlike Save and Pass, this path never sets
            // ImportType.
            ExpenseBillInput BillInput = this.ConvertEntity<ExpenseBillInput>(Dto.ToJsonString());
            if (BillInput.BillNumberID <= 0)
            {
                BillInput.BillNumberID = -1;
            }
            #region 计算数量小数位
            IApiExpenseBillService srv = IocManager.Resolve<IApiExpenseBillService>();
            // Runs after id normalization and before Save, so the service receives the packaged
            // input.
            srv.PackageParameter(BillInput);
            #endregion
            #endregion

            //保存操作
            BillResultOutput result = service.Save(BillInput);

            #region 保存或提交单据明细后返回处理
            // Turns the service result into the API output shape, so this path returns
            // ApiBillResultOutput rather than BillResultOutput.
            ApiBillResultOutput ApiResult = BillCommonImports.PackResultInfo(result, 1);
            #endregion

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", ApiResult);
        }
    }
}

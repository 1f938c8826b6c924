/*
 * Routes a sale-back bill API call to ISaleBackBillAppService and offers two save routes. The save
 * and pass routes convert the body straight into SaleBackBillInput and default ImportType and
 * BillNumberID, and redword sends Bill and SkipConfirm from a BillAuditRedWordDto. The savebill
 * route first reads the body as a HashObject and runs ICommonCalculation.Numerical on it. It then
 * rebuilds the input from the model's JSON, hands it to IApiSaleBackBillService.PackageParameter,
 * saves it, and returns the result reshaped by PackResultInfo.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using CoreModules.Application.Sale.SaleBackBill.Dtos;
    using CoreModules.Application.Sale.SaleBackBill;
    using TelriDor.Web.Api.Dto;
    using Models;
    using OtherParameterTask;
    using OtherParameterTask.SaleBackbill;
    using Galbenia.Web.Script;
    public class SaleBackBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SALEBACK_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            // savebill and save are separate cases; unknown names return the ApiCode.NULL
            // response.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "savebill":
                    apiResponse = this.SaveBill();
                    break;
                case "save":
                    apiResponse = this.Save();
                    break;
                case "pass":
                    apiResponse = this.Pass();
                    break;
                case "redword":
                    apiResponse = this.RedWord();
                    break;
                default:
                    break;
            }
            return apiResponse;
        }

        ApiResponse Save()
        {
            var m_BillApp = IocManager.Resolve<ISaleBackBillAppService>(new { config = Config });    
            SaleBackBillInput input = ConvertEntity<SaleBackBillInput>(ApiParameter.Body);
            // ImportType is only filled when it is zero or below: 0 becomes 1000, and a sent 3
            // stays 3.
            if (input.ImportType <= 0)
            {
                input.ImportType = 1000;
            }
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            var result = m_BillApp.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse Pass()
        {
            var m_BillApp = IocManager.Resolve<ISaleBackBillAppService>(new { config = Config });
            SaleBackBillInput input = ConvertEntity<SaleBackBillInput>(ApiParameter.Body);
            if (input.ImportType <= 0)
            {
                input.ImportType = 1000;
            }
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            var result = m_BillApp.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
        ApiResponse RedWord()
        {
            var m_BillApp = IocManager.Resolve<ISaleBackBillAppService>(new { config = Config });
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            var result = m_BillApp.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }


        ApiResponse SaveBill()
        {
            var m_BillApp = IocManager.Resolve<ISaleBackBillAppService>(new { config = Config });
            HashObject model = ConvertEntity<HashObject>(ApiParameter.Body);
            var computer = IocManager.Resolve<ICommonCalculation>();
            computer.Numerical(model);
            // The input is built from the model after Numerical has run on it, so the service sees
            // the model as it stands after that step rather than the raw body.
            var input = ConvertEntity<SaleBackBillInput>(model.ToJsonString());
            // This path defaults only BillNumberID; ImportType is not defaulted here, unlike in
            // Save.
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            IocManager.Resolve<IApiSaleBackBillService>().PackageParameter(input);
            // Save runs only after PackageParameter, and its result goes through PackResultInfo on
            // the computer resolved above before it is returned.
            var res1 = m_BillApp.Save(input);
            ApiBillResultOutput res = computer.PackResultInfo(res1, 1);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", res);
        }
    }
}

/*
 * Exposes the self-made product receipt bill through the open API with save, pass and
 * savepackreceivebill methods. Unlike the other bill invokers, it does not resolve an app service
 * with Config. Save wraps the input in a DefaultBillObjectMapper tagged with the receipt bill type
 * and hands it to ISelfMadeBillManager, and pass hands such a mapper to IPassVchManager.SavePass.
 * The task-based path first builds the bill from a task through IApiSelfMadeReceiveBill, then
 * saves it the same way as save.
 */
using TelriDor.Web.Api.Dto;
using System;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using Manufacture = TelriDor.Web.Manufacture;
using StandardInRq = TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill;
using TelriDor.Web.Models;
using TelriDor;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Bill
{

    /// <summary>
    /// 自制品入库单调用
    /// </summary>
    public class SelfMadeReceiveBillInvoker : BillInvoker
    {

        protected override BillType BillTypes()
        {
            return BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
        }


        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // The lowercased method name picks the handler; there is no redword case here, so
            // "redword" returns this ApiCode.NULL response.
            ApiResponse response = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = SaveBill();
                    break;
                case "pass":
                    response = PassBill();
                    break;
                case "savepackreceivebill":
                    response = SavePackReceiveBill();
                    break;
            }
            return response;
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <returns></returns>
        private ApiResponse PassBill()
        {
            var passManager = IocManager.Resolve<IPassVchManager>();
              var input = ConvertEntity<Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto>(this.ApiParameter.Body);
             // Pass overwrites ImportType with 1000 but leaves BillNumberID as sent, then saves
             // and passes through a single SavePass call.
             input.ImportType = 1000;
            BillObjectMapper<TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto> mapper = new DefaultBillObjectMapper<TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto>(input, BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            var output = passManager.SavePass(mapper);

            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", output);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        private ApiResponse SaveBill()
        {
            var app = IocManager.Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();
            var input = ConvertEntity<Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto>(this.ApiParameter.Body);
            input.ImportType = 1000;
            // Non-positive ids such as 0 become -1 before the mapper is built; positive ids are
            // kept.
            if (input.BillNumberID 
                
                
                
                
                
                
                
                
                
                
                
                
                <= 0)
            {
                input.BillNumberID = -1;
            }


            // The mapper pairs the DTO with SELFMADE_RECEIVEBILL_VCHTYPE, and the manager's Save
            // receives the mapper rather than the bare DTO.
            BillObjectMapper<TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto> mapper = new DefaultBillObjectMapper<TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto>(input, BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            var output = app.Save(mapper);



            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", output);
        }

        /// <summary>
        /// 根据任务单生成自制品入库单
        /// </summary>
        /// <returns></returns>
        private ApiResponse SavePackReceiveBill()
        {
            var apiBuildBill = IocManager.Resolve<StandardInRq.IApiSelfMadeReceiveBill>();
            var app = IocManager.Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();

            var input = ConvertEntity<StandardInRq.Dto.SelfMadeReceiveinput>(this.ApiParameter.Body);
            // The request only identifies the task; the bill to save is built from it here.
            var unMatchbill = apiBuildBill.GetTaskBill(input);
            // An empty product or detail list stops here with ApiCode.SUCCESS but a failure
            // message as data, and nothing is saved; the message says only production tasks
            // without processes can be handled.
            if (unMatchbill.Products.Count == 0 || unMatchbill.Details.Count == 0)
            {
                return new ApiResponse(ApiCode.SUCCESS, "单据保存调用失败！", "产成品或明细数据错误，目前只能处理无工序的生产任务单，请检查数据！请求参数如下");
            }
            // The generated bill gets the same treatment as a directly saved one: ImportType
            // becomes 1000, and a non-positive number id becomes -1.
            unMatchbill.ImportType = 1000;
            if (unMatchbill.BillNumberID <= 0)
            {
                unMatchbill.BillNumberID = -1;
            }

            BillObjectMapper<TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto> mapper = new DefaultBillObjectMapper<TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save.SelfMadeReceiveBillIndex_SaveDto>(unMatchbill, BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            var output = app.Save(mapper);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", output);      
        }

    }
}

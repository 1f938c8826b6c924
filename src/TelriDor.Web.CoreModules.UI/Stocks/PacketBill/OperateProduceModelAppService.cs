/*
 * Turns a validated template input into an entity and saves it through the domain service, always
 * returning a BillResultOutput instead of letting errors escape. Input that fails its own
 * validation is returned at once. Otherwise ValueHandler (when set) processes the input,
 * AutoMapper maps it with a per-call configuration, and the domain service does the save. Domain
 * failures and unexpected exceptions are both converted into result objects.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Castle.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class OperateProduceModelAppService : BillBaseAppService, IOperateProduceModelAppService
    {
        /// <summary>
        /// 转换
        /// </summary>
        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// OperateProduceModel领域层逻辑
        /// </summary>
        public IOperateProduceModelDomainService OperateProduceModelDomainService { get; private set; }

        public OperateProduceModelAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            OperateProduceModelDomainService = IocManager.Resolve<IOperateProduceModelDomainService>();
            mapper = Configuration.Maper;
        }

        public BillResultOutput Save(OperateProduceModelInput input)
        {
            // An input that already carries validation errors is returned as its own result, and
            // no mapping or saving takes place.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                //解析返回数据
                if (ValueHandler != null)
                {
                    // The handler processes the input before mapping, so the mapper receives the
                    // values it has handled.
                    ValueHandler.HandleObject(input);
                }

                // 转换对象并保存
                OperateProduceModelEntity entity = mapper.Map<OperateProduceModelEntity>(input, config =>
                {
                    // Both the header map and the detail map are registered for this call. Without
                    // the detail map, the detail rows could not be converted to
                    // OperateProduceModelDetai1Entity.
                    config.CreateMap<OperateProduceModelInput, OperateProduceModelEntity>();
                    config.CreateMap<OperateProduceModelDetail, OperateProduceModelDetai1Entity>();
                });

                BillHandleResult result = OperateProduceModelDomainService.Save(entity);

                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    return BillResultOutput.Failed("模板保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a prepared handle result, so that
                // result is passed on as a normal output instead of being logged.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errorid = Logger.Error("模板保存异常，billcode：", ex);
                // The error id from Logger.Error is appended only when it is non-empty, so the
                // user can quote it; otherwise only the generic failure text is shown.
                return BillResultOutput.Exception("模板保存失败！" + (!string.IsNullOrEmpty(errorid) ? "异常ID：" + errorid : string.Empty));
            }
        }

        private void RegisterServices()
        {
            OperateProduceModelDomainService = IocManager.Resolve<IOperateProduceModelDomainService>();
        }

        public System.Data.DataTable GetLastOrNextBillInfo(long billNumberID, int flag, object pageparam)
        {
            return OperateProduceModelDomainService.GetLastOrNextBillInfo(billNumberID, flag, pageparam);
        }
    }
}

/*
 * Wraps the fixed-assets SDK interface resolved in the constructor and exposes bill creation and
 * deletion through it. Each method first checks that the interface was resolved and, if not,
 * returns the base class's not-registered result. Otherwise it hands its parameter and the
 * matching interface method to InvokeApiRequest and returns that result. The resolved interface is
 * the only shared state, and calls need no particular order.
 */
using S3.Sdk.ForAc.Interface;
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Response;
using System.Collections.Generic;

namespace Ac.Business.TypeS.S3Service
{
    /// <summary>
    /// S3报表服务
    /// </summary>
    public class S3BillService : S3BaseService
    {
        /// <summary>
        /// 资产服务接口
        /// </summary>
        private readonly IFixedAssetsService billService;

        /// <summary>
        /// 构造方法
        /// </summary>
        public S3BillService()
        {
            // Register returns null if resolving fails, so the field may be null.
            this.billService = this.Register<IFixedAssetsService>();
        }

        /// <summary>
        /// 生成应付增加单
        /// </summary>
        public SdkResult<long> CreatePayAddBill(PayAddBillIndexParams par)
        {
            // The check must come first, because forming the delegate from a null billService
            // would throw.
            if (this.billService == null) { return this.GetNotRegisterResult<IFixedAssetsService, long>(); }
            // The second type argument, long, sets the payload type of the returned SdkResult.
            return this.InvokeApiRequest<PayAddBillIndexParams, long>(this.billService.CreatePayAddBill, par);
        }

        /// <summary>
        /// 生成付款单
        /// </summary>
        public SdkResult<long> CreatePaymentBill(PaymentBillIndexParams par)
        {
            // Same guard as the other creation methods.
            if (this.billService == null) { return this.GetNotRegisterResult<IFixedAssetsService, long>(); }
            return this.InvokeApiRequest<PaymentBillIndexParams, long>(this.billService.CreatePaymentBill, par);
        }

        /// <summary>
        /// 生成应收增加单
        /// </summary>
        public SdkResult<long> CreateGatherAddBill(GatheringAddBillIndexParams par)
        {
            if (this.billService == null) { return this.GetNotRegisterResult<IFixedAssetsService, long>(); }
            return this.InvokeApiRequest<GatheringAddBillIndexParams, long>(this.billService.CreateGatherAddBill, par);
        }

        /// <summary>
        /// 生成收款单
        /// </summary>
        public SdkResult<long> CreateGatheringBill(GatheringBillIndexParams par)
        {
            if (this.billService == null) { return this.GetNotRegisterResult<IFixedAssetsService, long>(); }
            return this.InvokeApiRequest<GatheringBillIndexParams, long>(this.billService.CreateGatheringBill, par);
        }

        /// <summary>
        /// 删除业务单据
        /// </summary>
        public SdkResult<DeletedBillResponse> DeleteBills(List<BillBaseParams> par)
        {
            // The not-registered result is typed to DeletedBillResponse to match this method's
            // return type.
            if (this.billService == null) { return this.GetNotRegisterResult<IFixedAssetsService, DeletedBillResponse>(); }
            // The whole list is sent as a single request parameter rather than one call per bill.
            return this.InvokeApiRequest<List<BillBaseParams>, DeletedBillResponse>(this.billService.DeleteBills, par);
        }
    }
}

using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.GenBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch
{
    /// <summary>
    /// 自制派工 提供程序
    /// </summary>
    public interface ISelfMadeDispatchAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeDispatchBillIndex_SaveDto>, ILoadBillAppProvider<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeDispatchBillIndex_SaveDto>
    {
        /// <summary>
        /// 自制生产通过任务单来生成自制生产单的单据
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <param name="productdetailids"></param>
        /// <param name="relativeproductrowids"></param>
        /// <returns></returns>
        SelfMadeDispatchBillIndex_LoadBillDto TaskGenDispatchBill(string billnumberids, string productdetailids, string relativeproductrowids);

        /// <summary>
        /// 自制生产任务单里导单用（任务单里导自制生产单的数据）
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <param name="productdetailids"></param>
        /// <param name="relativeproductrowids"></param>
        /// <returns></returns>
        SelfMadeDispatchBillIndex_LoadBillDto LoadTaskBill(string billnumberids, string productdetailids, string relativeproductrowids);

        /// <summary>
        /// 获取单据编号 供HTML端js获取单据编号
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity code);

        /// <summary>
        /// 由自制生产单生成自制领料发料单
        /// </summary>
        /// <param name="DispatchToPQSendParams"></param>
        /// <returns></returns>
        List<GenBillOutputPro> GenerateSelfMadePQSendBill(SelfMadeDispatchToSelfMadePQSendParams DispatchToPQSendParams);
    }
}

using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject
{
    /// <summary>
    /// 自制不良返工单应用服务接口
    /// </summary>
    public interface ISelfMadeQCRejectAppService : ISaveBillAppProvider<SelfMadeQCRejectInput>, IBillBaseAppService
    {
        /// <summary>
        /// 读取自制不良返工单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        SelfMadeQCRejectBillOutput LoadBill(long billNumberID, BillType billtype);

        /// <summary>
        /// 从自制品检单里面 生成自制返工返修单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        SelfMadeQCRejectBillOutput QCGenSelfMadeQCRejectBill(LoadSelfMadeQCBillInputDto input);

        /// <summary>
        /// 检验自制品检单，生成自制不良返工通知单
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        List<GenBillOutputPro> BatchSelfMadeQCRejectBillGenerateSave(GenSelfMadeQCRejectBillInput dtos);
    }
}

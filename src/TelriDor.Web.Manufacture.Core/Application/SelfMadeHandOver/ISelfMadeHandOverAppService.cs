using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Models;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver
{
    /// <summary>
    /// 自制生产入库 提供程序
    /// </summary>
    public interface ISelfMadeHandOverAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeHandOverBillIndex_SaveDto>, ILoadBillAppProvider<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeHandOverBillIndex_SaveDto>
    {
        /// <summary>
        /// 通过自制生产单来加载自制生产入库单的方法
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        SelfMadeHandOverBillIndex_LoadBillDto LoadDispatchBill(long billnumberid, BillType billType, int handovertype,string procedureFlowIds);

        /// <summary>
        /// 获取单据编号 供HTML端js获取单据编号
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity code);

        /// <summary>
        /// 从自制生产单里面 生成自制生产入库单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="DetailIDs"></param>
        /// <param name="HandOverType"></param>
        /// <param name="billcode">自制生产入库单据号</param>
        /// <returns></returns>
        SelfMadeHandOverBillIndex_LoadBillDto GenSelfMadeHandOverBillByDispatch(long billnumberID, string DetailIDs, int HandOverType, string billcode);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using Galbenia.Dependency;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 自制入库单应用层接口
    /// </summary>
    public partial interface ISelfMadeReceiveAppService
    {
        #region 单据
        /// <summary>
        /// 保存单据来源为草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task CreateBill(CreateBillInput input);

        /// <summary>
        /// 审核下推数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task AuditBill(AuditBillInput input);

        /// <summary>
        /// 保存单据 头 明细 表 更新数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task UpdateAuditBill(AuditBillInput input);

        /// <summary>
        /// 下推审核前检查,如果下推数据大于单据数据,返回提示
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<string> BeforeAuditing(CreateBillInput input);
        #endregion

        #region 加载单据

        /// <summary>
        /// 根据自制调拨单加载 单据
        /// </summary>
        /// <param name="input">输入</param>
        /// <returns></returns>
        Task<ILoadBillAppProvider> LoadBillBySelfMadeDispatchBillAsync(LoadBillInputDto input);

        /// <summary>
        /// 根据普通计件任务单加载 单据
        /// </summary>
        /// <param name="input">输入</param>
        /// <returns></returns>
        Task<ILoadBillAppProvider> LoadBillBySelfMadeTaskBillAsync(LoadBillInputDto input);

        /// <summary>
        /// 自制领料单 产成品转换
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<List<GenSelfMadeReceiveBill_Product_Output>> GenSelfMadeReceiveBill_Product(GenSelfMadeReceive_input input);

        /// <summary>
        /// 自制领料单 材料转换
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<List<GenSelfMadeReceiveBill_Material_Output>> GenSelfMadeReceiveBill_Material(GenSelfMadeReceive_input input);

        #endregion

        #region 下推接口
        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        void TaskAuditBill(SelfMadeReceiveBillTask_SaveDto input,LoadBillInputDto loaddto);
        #endregion
    }
}

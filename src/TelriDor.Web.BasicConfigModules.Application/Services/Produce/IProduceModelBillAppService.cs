using TelriDor.Web.BasicConfigModules.Application.Dto.Produce;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Produce
{
    /// <summary>
    /// 组装拆卸单的服务
    /// </summary>
    public interface IProduceModelBillAppService
    {
        /// <summary>
        /// 保存组装拆卸单
        /// </summary>
        /// <param name="inputBill"></param>
        /// <returns></returns>
        string Save(ProduceModelBillInput inputBill);

        /// <summary>
        /// 加载组装拆卸单
        /// </summary>
        /// <param name="produceModelID"></param>
        /// <returns></returns>
        ProduceModelBillOutput LoadBill(int produceModelID);

        /// <summary>
        /// 自动创建草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        string AutoCreateDraft(ProduceModelCreateDraftInput input);

        /// <summary>
        /// 自动创建草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        string AutoCreateDraftFromReport(ProduceModelCreateDraftInput input);

    }

}

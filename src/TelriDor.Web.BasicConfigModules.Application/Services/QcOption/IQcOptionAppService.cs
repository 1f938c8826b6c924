using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Application.Services.Common;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

namespace TelriDor.Web.BasicConfigModules.Application.Services.QcOption
{
    /// <summary>
    /// 商品质检方案服务接口
    /// </summary>
    public interface IQcOptionAppService : IApplicationService
    {

        #region 基本操作

        /// <summary>
        /// 商品质检方案删除
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ResultInfo DeleteAll(DeleteQcOptionInput data);

        /// <summary>
        /// 保存商品质检方案
        /// </summary>
        /// <param name="dto">数据传输对象</param>
        /// <returns>结果信息：命令返回结果</returns>
        ResultInfo SaveQcOption(QcOptionInput dto);

        /// <summary>
        /// 复制质检方案，跳过检查。直接覆盖数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        ResultInfo CopyQcOption(QcOptionCopyInput dto);

        #endregion

    }
}

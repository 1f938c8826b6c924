using Galbenia;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;

namespace TelriDor.Web.BasicConfigModules.Application.Services.QcOption
{
	/// <summary>
	/// Service contract for quality-check schemes: save, copy to other check points, and batch
	/// delete.
	/// </summary>
	public interface IQcOptionAppService
    {
        /// <summary>
        /// 保存监察项
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        TelriDor.ResultInfo SaveQcOption(QcOptionInput dto);

        /// <summary>
        /// 将方案复制到其它监察确认点上
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        TelriDor.ResultInfo CopyQcOption(QcOptionCopyInput dto);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        TelriDor.ResultInfo DeleteAll(DeleteQcOptionInput data);
    }
}

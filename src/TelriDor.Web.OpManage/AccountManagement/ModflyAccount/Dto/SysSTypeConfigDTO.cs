using Galbenia.AutoMappers;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// 紧急处理单启用转换类
    /// </summary>
    [CreateMapTo(typeof(AccountSettingDto))]
    public class SysSTypeConfigDTO
    {
        /// <summary>
        /// 紧急处理单启用
        /// </summary>
        public int isOpenBill { get; set; }
    }
}

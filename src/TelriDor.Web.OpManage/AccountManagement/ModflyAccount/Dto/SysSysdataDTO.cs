using Galbenia.AutoMappers;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// 是否限制录入科目只能为末级科目标识类
    /// </summary>
    [CreateMapTo(typeof(AccountSettingDto))]
    public class SysSysdataDTO
    {
        /// <summary>
        /// 是否限制录入科目只能为末级科目标识
        /// </summary>
        public int ifValidateAccount { get; set; }
    }
}

using Galbenia.AutoMappers;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// 长期付费模式，是否可以修改业务当期期间
    /// </summary>
    [CreateMapTo(typeof(AccountSettingDto))]
    public class SysUserConfigDto
    {
        /// <summary>
        /// 是否可以修改业务当期期间
        /// </summary>
        public string inicanmodify { get; set; } = "0";
    }
}

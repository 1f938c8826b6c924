/*
 * Carries the values a user submits when saving an account set; unlike AccountSetDto it has no Id
 * or database name and uses different property names.
 */
namespace TelriDor.Web.BasicConfigModules.AccountSet
{
    /// <summary>
    /// 账套设置界面 用于保存账套设置的数据
    /// </summary>
    public class AccountSetSaveDto
    {
       //账套产品类型
        public int ProdcutClassify { get; set; }
        /// <summary>
        /// 账套名称
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// 账套编号
        /// </summary>
        public string AccountCode { get; set; }

        public int AccountActive { get; set; }
       /// <summary>
       /// 账套是否可见
       /// </summary>
        public int AccountDisplay { get; set; }
    }
}

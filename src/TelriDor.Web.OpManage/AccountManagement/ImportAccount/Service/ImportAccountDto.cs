using System;

namespace TelriDor.Web.OpManage.AccountManagement.ImportAccount.Service
{
    [Serializable]
    public class ImportAccountDto
    {
        /// <summary>
        /// Always 0 when built by the import page.
        /// </summary>
        public long CompanyID { get; set; }
        /// <summary>
        /// 是否跳过判断
        /// </summary>
        public bool IsSkip { get; set; }
        /// <summary>
        /// 数据库
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 账套编号
        /// </summary>
        public string ANum { get; set; }
        /// <summary>
        /// 账套名称
        /// </summary>
        public string AName { get; set; }
        /// <summary>
        /// 云产品标识
        /// </summary>
        public string YunCID { get; set; }
    }
}

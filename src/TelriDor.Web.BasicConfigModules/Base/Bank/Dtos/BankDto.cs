using System;

namespace TelriDor.Web.BasicConfigModules.Base.Bank.Dtos
{
    /// <summary>
    /// Dto
    /// </summary>
    public class BankDto
    {
        /// <summary>
        /// 类型 添加 编辑
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 银行id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 银行代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 银行名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 电话号码
        /// 
        /// </summary>
        public string PhoneNum { get; set; }

        /// <summary>
        /// 联系人
        /// 
        /// </summary>
        public string ContactMan { get; set; }

        /// <summary>
        /// 银行地址
        /// 
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

    }
}

using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes
{
    /// <summary>
    /// 表达单据编码设置的选项
    /// </summary>
    [Serializable]
    public class BillCodeOptions
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 前缀
        /// </summary>
        public string Prefix { get; set; }
        /// <summary>
        /// 编码1
        /// </summary>
        public string Code1 { get; set; }
        /// <summary>
        /// 编码2
        /// </summary>
        public string Code2 { get; set; }
        /// <summary>
        /// 编码3
        /// </summary>
        public string Code3 { get; set; }
        /// <summary>
        /// 编码4
        /// </summary>
        public string Code4 { get; set; }
        /// <summary>
        /// 编码5
        /// </summary>
        public string Code5 { get; set; }
        /// <summary>
        /// 编码6
        /// </summary>
        public string Code6 { get; set; }
        /// <summary>
        /// 编码7
        /// </summary>
        public string Code7 { get; set; }
        /// <summary>
        /// 编码8
        /// </summary>
        public string Code8 { get; set; }
        /// <summary>
        /// 编码9
        /// </summary>
        public string Code9 { get; set; }
        /// <summary>
        /// 编码10
        /// </summary>
        public string Code10 { get; set; }
        /// <summary>
        /// 编码11
        /// </summary>
        public string Code11 { get; set; }
        /// <summary>
        /// 编码12
        /// </summary>
        public string Code12 { get; set; }
        /// <summary>
        /// 编码13
        /// </summary>
        public string Code13 { get; set; }
        /// <summary>
        /// 编码14
        /// </summary>
        public string Code14 { get; set; }
        /// <summary>
        /// 编码15
        /// </summary>
        public string Code15 { get; set; }
    }
}

using Ac.Model.Enum;
using System;

namespace Ac.Model.System.Config
{
    /// <summary>
    /// 系统支持单据类型
    /// </summary>
    [Serializable]
    public class SysBillTypeDto
    {
        /// <summary>
        /// The parameterless constructor lets serializers build the object before they set
        /// properties.
        /// </summary>
        public SysBillTypeDto()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billName"></param>
        public SysBillTypeDto(int billType, string billName)
        {
            this.BillType = billType;
            this.BillName = billName;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="billName">单据名称</param>
        /// <param name="billType">单据类型</param>
        public SysBillTypeDto(string billName, int billType)
        {
            this.BillName = billName;
            this.BillType = billType;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }
    }
}

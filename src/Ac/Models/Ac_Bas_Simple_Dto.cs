using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计公共简单基础资料，传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Simple_Dto  
    {
        /// <summary>
        /// ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set;}
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 别名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 首拼
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 停用
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

         /// <summary>
         /// 操作类型
         /// </summary>
        public int operationtype { get; set; }
        /// <summary>
        /// 原代码
        /// </summary>
        public string OldUserCode { get; set; }
    }
}

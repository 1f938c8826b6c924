using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计币别 传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Currency_Dto
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int cid { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string fullname { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal rate { get; set; }
        /// <summary>
        /// 本币
        /// </summary>
        public int basistype { get; set; }
        /// <summary>
        /// 首拼
        /// </summary>
        public string pycode { get; set; }
        /// <summary>
        /// 删除
        /// </summary>
        public bool deleted { get; set; }
        /// <summary>
        /// 禁止编辑
        /// </summary>
        public bool sysrow { get; set; }
    }

}

using System;

namespace Ac.Model.Accounting.IntelligentTransfer
{
    /// <summary>
    /// 期末结转模板,传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_End_Transfer_Index_Dto
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 模板编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 凭证字类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 停用
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 辅助结转
        /// </summary>
        public bool IsAxiliaryTransfer { get; set; }
        /// <summary>
        /// 本期已生成凭证的凭证号
        /// </summary>
        public string TypeNo { get; set; }
    }
}

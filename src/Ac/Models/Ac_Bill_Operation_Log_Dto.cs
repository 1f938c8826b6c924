/*
 * Transfer copy of Ac_Bill_Operation_Log_Db with the same fields plus an explicit Id. It carries
 * no SqlSugar table attribute.
 */
using System;

namespace Models
{
    /// <summary>
    /// 会计单据操作记录，传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bill_Operation_Log_Dto 
    {
        /// <summary>
        /// 实体类构造方法
        /// </summary>
        public Ac_Bill_Operation_Log_Dto()
        {
            // Same defaults as the entity: both snapshots start as empty strings, so a Dto built
            // without data reads as empty text instead of null.
            BeforeData = string.Empty;
            AfterData = string.Empty;
        }
        /// <summary>
        /// ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set;}
        /// <summary>
        /// 操作人
        /// </summary>
        public long EId { get; set; }
        /// <summary>
        /// 单据id
        /// </summary>
        public long BillId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public int OperationType { get; set; }
        /// <summary>
        /// 操作之前数据
        /// </summary>
        public string BeforeData { get; set; }
        /// <summary>
        /// 操作之后数据
        /// </summary>
        public string AfterData { get; set; }
    }
}

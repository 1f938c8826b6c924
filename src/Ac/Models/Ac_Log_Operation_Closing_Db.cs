/*
 * Maps rows of the closing operation log.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 操作日志_结账
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Log_Operation_Closing")]
    public class Ac_Log_Operation_Closing_Db
    {
        /// <summary>
        /// Not an identity, so the caller supplies Id.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public int CreatorId { get; set; }

        /// <summary>
        /// Stored as a byte, so values run from 0 to 255.
        /// </summary>
        public byte OperationType { get; set; }
    }
}

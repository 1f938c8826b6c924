/*
 * Holds the same four fields as Ac_Log_Operation_Closing_Db, with no table mapping.
 */
using System;

namespace Models
{
    /// <summary>
    /// 操作日志_结账
    /// </summary>
    [Serializable]
    public class Ac_Log_Operation_Closing_Dto
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public int CreatorId { get; set; }

        public byte OperationType { get; set; }
    }
}

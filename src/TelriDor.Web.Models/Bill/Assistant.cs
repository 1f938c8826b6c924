using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;

namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// 辅助单位
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class Assistant : IDto
    {
        /// <summary>
        /// PID groups the assistant units that belong to one owner record. Several Assistant rows
        /// can share a PID.
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 辅助单位 UID
        /// </summary>
        public long AssistantUid { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public string AssistantUnit { get; set; }

        /// <summary>
        /// 辅助单位 Rate
        /// </summary>
        public decimal AssistantUnitRate { get; set; }
    }
}

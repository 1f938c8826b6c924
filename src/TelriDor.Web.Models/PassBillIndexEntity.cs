/*
 * Extends the bill key with posting data. PostTime is set to the local time when the object is
 * created, and Poster, SID and IsAllModify are filled in afterwards.
 */
using System;

namespace TelriDor.Web.Models
{
    [Serializable]
    public class PassBillIndexEntity : BillIndexEntity
    {
        /// <summary>
        /// 扎帐用到的过账时间 复核，作废中不会用到
        /// </summary>
        public DateTime PostTime { get; set; } = DateTime.Now;

        public PassBillIndexEntity() { }

        /// <summary>
        /// Passes through to the base int constructor. Unlike the base class, it has no BillType
        /// overload.
        /// </summary>
        public PassBillIndexEntity(int billType, long billNumberID)
            : base(billType, billNumberID) { }

        /// <summary>
        /// 复核人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 复核人权限及之下的SID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 是否需要修改单据上的复核状态
        /// </summary>
        public bool IsAllModify { get; set; }
    }
}

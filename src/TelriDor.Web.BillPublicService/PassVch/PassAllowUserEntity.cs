using System;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// 解锁编辑使用
    /// </summary>
    [Serializable]
    public class PassAllowUserEntity : IEntity
    {
        /// <summary>
        /// 帐套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
    }
}

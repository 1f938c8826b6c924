using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 数据实体-Stype
    /// </summary>
    [Serializable]
    public class StypeEntity : IEntity
    {
        /// <summary>
        /// Gets or sets SID - ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Gets or sets SFullname
        /// </summary>
        public string SFullname { get; set; }
    }
}

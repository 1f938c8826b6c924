/*
 * Serializable entity that pairs a config module ID with a DetailPart code.
 */
using System;


namespace TelriDor.Web.Models
{
    [Serializable]
    public class ConfigMoudleEntity : IEntity
    {
        public string ConfigModuleID { get; set; }
        /// <summary>
        /// 1 右边grid 2 ：左边面板
        /// </summary>
        public int DetailPart { get; set; }

    }
}

/*
 * Holds rows of user limit settings, where each row carries up to twelve fixed slots and each slot
 * holds a limit id, a nullable limit value and a limit type name. The rows sit in a list on
 * LimitEntity.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class LimitEntity
    {
        public List<LimitDetail> LimitDetail { get; set; }

        /// <summary>
        /// The constructor always creates an empty list, so callers can add rows straight away
        /// without checking for null.
        /// </summary>
        public LimitEntity()
        {
            this.LimitDetail = new List<LimitDetail>();
        }
    }

    public class LimitDetail
    {
        /// <summary>
        /// The slots are separate numbered properties, not a collection, so each one is read and
        /// written by name, and a null id or value marks an unused slot. Supporting a thirteenth
        /// slot means adding three more properties.
        /// </summary>
        public int? LimitId1      { get; set; }
        public int? LimitValue1   { get; set; }
        public string BasLimitTypeName1 { get; set; }

        public int? LimitId2 { get; set; }
        public int? LimitValue2 { get; set; }
        public string BasLimitTypeName2 { get; set; }

        public int? LimitId3 { get; set; }
        public int? LimitValue3 { get; set; }
        public string BasLimitTypeName3 { get; set; }

        public int? LimitId4 { get; set; }
        public int? LimitValue4 { get; set; }
        public string BasLimitTypeName4 { get; set; }

        public int? LimitId5 { get; set; }
        public int? LimitValue5 { get; set; }
        public string BasLimitTypeName5 { get; set; }

        public int? LimitId6 { get; set; }
        public int? LimitValue6 { get; set; }
        public string BasLimitTypeName6 { get; set; }

        public int? LimitId7 { get; set; }
        public int? LimitValue7 { get; set; }
        public string BasLimitTypeName7 { get; set; }

        public int? LimitId8 { get; set; }
        public int? LimitValue8 { get; set; }
        public string BasLimitTypeName8 { get; set; }

        public int? LimitId9 { get; set; }
        public int? LimitValue9 { get; set; }
        public string BasLimitTypeName9 { get; set; }

        public int? LimitId10 { get; set; }
        public int? LimitValue10 { get; set; }
        public string BasLimitTypeName10 { get; set; }

        public int? LimitId11 { get; set; }
        public int? LimitValue11 { get; set; }
        public string BasLimitTypeName11 { get; set; }

        public int? LimitId12 { get; set; }
        public int? LimitValue12 { get; set; }
        public string BasLimitTypeName12 { get; set; }
    }
}

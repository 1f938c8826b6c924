/*
 * Holds five string settings that describe one group of base records. It has no logic of its own,
 * and every property starts as null.
 */
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;

namespace TelriDor.Web.CommonModules.BaseInfoExpand
{
    /// <summary>基础资料组实体类</summary>
    public class BaseInfoGroup
    {
        public string TableName { get; set; }
        public string PrimaryKey { get; set; }
        public string TypeName { get; set; }
        public string DataField { get; set; }
        public string LimitSetting { get; set; }
    }
}

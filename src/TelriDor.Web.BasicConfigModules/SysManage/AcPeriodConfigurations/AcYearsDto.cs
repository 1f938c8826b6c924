/*
 * Serializable request that names an accounting set by database name and company, plus a year as
 * text; isdelmaxyear starts as true, so a caller that omits it asks for removal.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    [Serializable]
    public class AcYearsDto
    {
        /// <summary>
        /// 年度
        /// </summary>
        public string year { get; set; }
        /// <summary>
        /// 是否删掉最大年度
        /// </summary>
        public bool isdelmaxyear { get; set; } = true;
        /// <summary>
        /// 账套的dbname
        /// </summary>
        public string dbname { get; set; }
        /// <summary>
        /// 账套的企业编码
        /// </summary>
        public long CompanyID { get; set; }
    }
}

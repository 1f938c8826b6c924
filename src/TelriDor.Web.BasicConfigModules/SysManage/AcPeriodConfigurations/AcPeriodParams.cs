/*
 * Serializable IPageParams carrier that tells a page which accounting set to open, by database
 * name and company, and which fiscal year to load; nothing here checks Type's value or fills in
 * the year.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    [Serializable]
    public class AcPeriodParams : IPageParams
    {
        /// <summary>
        /// 0 当前账套 1 历史账套
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 账套dbname
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 会计年份，为空时取当前年份
        /// </summary>
        public string Fyear { get; set; }
        /// <summary>
        /// 账套的企业编码
        /// </summary>
        public long CompanyID { get; set; }
    }
}

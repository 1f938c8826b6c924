/*
 * Serializable IDto for saving accounting-period settings. It carries the period grid's rows as
 * lists of Ac_Period_Model grouped under string keys, which nothing here interprets. It also holds
 * the set's last year and period, its year-system flags and the number of months per year. The
 * data dictionary stays null unless a caller assigns it, so code reading it must allow for that.
 */
using TelriDor;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    [Serializable]
    public class AcPeriodSaveDto:IDto
    {
        /// <summary>
        /// 账套企业id
        /// </summary>
        public  long  CompanyID { get; set; }
        /// <summary>
        /// 期间设置gridlist
        /// </summary>
        public Dictionary<string, IList<Ac_Period_Model>> data { get; set; }
        /// <summary>
        /// 账套最后一期的年份
        /// </summary>
        public int fyear { get; set; }
        /// <summary>
        /// 账套最后一期的月份
        /// </summary>
        public int fperiod { get; set; }
        /// <summary>
        /// 当前是在账套还是历史账套
        /// </summary>
        public int flag { get; set; }
        /// <summary>
        /// 账套的dbname
        /// </summary>
        public string dbname { get; set; }
        /// <summary>
        /// 账套的年制
        /// </summary>
        public int isnature { get; set; }
        /// <summary>
        /// 是否动态生成年制
        /// </summary>
        public int isdynamic { get; set; }
        /// <summary>
        /// 每年多少月
        /// </summary>
        public int naturecount { get; set; }
    }
}

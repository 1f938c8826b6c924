/*
 * Carries the opening-balance bill query filters between the page and
 * IniBillQueryReportDataProvider. IniBillQueryReport.Initialize fills BillType with -1 and STypeId
 * with the current SID before the provider is built. The provider's Query maps these string
 * filters onto procedure parameters, sending null text filters as empty strings.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.IniReports.IniBillReports
{
    [Serializable]
    public class IniBillQueryReportPageParam : PageBaseParams
    {
        /// <summary>
        /// Records the session operator when the object is created, although the data provider
        /// reads SessionManager.EID itself instead of this value.
        /// </summary>
        public IniBillQueryReportPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        /// <summary>
        ///单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public string STypeId
        {
            get;
            set;
        }
        /// <summary>
        /// 仓库
        /// </summary>
        public string DTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 经办人
        /// </summary>
        public string ETypeId
        {
            get;
            set;
        }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBTypeId
        {
            get;
            set;
        }

        public string BTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        public bool IfShowEmpty
        {
            get;
            set;
        }
        /// <summary>
        /// 期初标志
        /// </summary>
        public int IsIni
        {
            get;
            set;
        }
        /// <summary>
        /// 跨年期初标志
        /// </summary>
        public int Ifyearbill
        {
            get;
            set;
        }

        public bool Draft { get; set; }

    }
}

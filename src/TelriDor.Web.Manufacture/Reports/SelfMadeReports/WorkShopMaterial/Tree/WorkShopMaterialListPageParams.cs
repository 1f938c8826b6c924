/*
 * Holds the filter and option values for the workshop material tree report. The controller keeps
 * one instance in its pageParams and gives it to the data provider, whose Query sends most of
 * these properties as stored-procedure parameters. The operator is fixed to the session employee
 * when the object is built.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Tree
{
    [Serializable]
    public class WorkShopMaterialListPageParams : PageBaseParams
    {
        public WorkShopMaterialListPageParams()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// The controller sets this to false during Initialize.
        /// </summary>
        public bool IsPreLayer
        {
            get;
            set;
        }

        public string SID
        {
            get;
            set;
        }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WID { get; set; }

        public string PCID { get; set; }
        /// <summary>
        /// 往来单位全称
        /// </summary>
        public string PCFullName { get; set; }
        /// <summary>
        /// 停用项目
        /// </summary>
        public bool DisplayStop { get; set; }
        public string UserCode { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 项目全称
        /// </summary>
        public string PFullName { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string PID { get; set; }

        public string BrandID { get; set; }

        public string StockTypeID { get; set; }

        /// <summary>
        /// 显示零值项目
        /// </summary>
        public bool DisplayZero { get; set; }

        /// <summary>
        /// 仓库停用
        /// </summary>
        public bool ShowStockStop { get; set; }

        public string SearchDate { get; set; }

        public string EntryCode { get; set; }

        public string Standard { get; set; }

        public string Type { get; set; }

        public string ProducingArea { get; set; }

        public string QueryTrueStock { get; set; }

        public string ParId { get; set; }
     }
}

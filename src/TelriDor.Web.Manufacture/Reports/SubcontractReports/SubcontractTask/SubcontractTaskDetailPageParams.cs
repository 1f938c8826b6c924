using System;
using System.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.UI;


namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractTask
{
    /// <summary>
    /// 委外加工任务明细表查询条件实体类
    /// </summary>
    [Serializable]
    public class SubcontractTaskDetailPageParams:PageBaseParams
    {
        #region 属性
                             
        /// <summary>
        /// 开始日期
        /// </summary>
        public String StartDate
        {
            get;
            set;
        }

        /// <summary>
        /// 单据ID
        /// </summary>
		public String BillNumberID
		{
			get;
			set;
		}

        /// <summary>
        /// 结束日期
        /// </summary>
        public String EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 加工单号
        /// </summary>
        public String BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 计划开始日期
        /// </summary>
        public String PlanStartDate
        {
            get;
            set;
        }

        /// <summary>
        /// 计划结束日期
        /// </summary>
        public String PlanEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public String DealBID
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public String EID
        {
            get;
            set;
        }

        /// <summary>
        /// 产品型号ID
        /// </summary>
        public String PID
        {
            get;
            set;
        }

        /// <summary>
        /// 产品类别ID
        /// </summary>
        public String PCID
        {
            get;
            set;
        }

        /// <summary>
        /// 产品品牌ID
        /// </summary>
        public String BrandID
        {
            get;
            set;
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public String Explain
        {
            get;
            set;
        }

        /// <summary>
        /// 单据备注
        /// </summary>
        public String Comment
        {
            get;
            set;
        }

        /// <summary>
        /// 审核状态
        /// </summary>
        public String AuditState
        {
            get;
            set;
        }

        /// <summary>
        /// 中止状态
        /// </summary>
        public String AbortState
        {
            get;
            set;
        }

        /// <summary>
        /// 完成状态
        /// </summary>
        public String DoneState
        {
            get;
            set;
        }

        /// <summary>
        /// 委外类别
        /// </summary>
        public String SubcontractType
        {
            get;
            set;
        }

        /// <summary>
        /// 1 按单据明细显示 0按产品明细显示
        /// </summary>
        public int ShowType
        {
            get;
            set;
        }

        /// <summary>
        /// 0:查询委外计划 1查询委外加工任务 2查询委外用料计划 3查询委外投料任务 4子阶委外计划 5 子阶委外加工任务
        /// </summary>
        public int SubTask
        {
            get;
            set;
        }

        /// <summary>
        /// 重开状态
        /// </summary>
		public string RedoState { get; set; }

        /// <summary>
        /// 产品唯一身份ID
        /// </summary>
        public string RelativeProductRowID { get; set; }

        /// <summary>
        /// 检验状态
        /// </summary>
        public int BillQcState { get; set; }

        /// <summary>
        /// 委外发送状态
        /// </summary>
        public int PqSendState { get; set; }

        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

        #endregion
    }
}

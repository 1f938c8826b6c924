namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceive
{
    using TelriDor.Web.Core.Pages;
    using System;
    /// <summary>
    /// 条件，我的数据放这里.. .. ..
    /// </summary>
    [Serializable]
    public class SelfMadeReceiveDetailPageParams : PageBaseParams
    {

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 截至日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 仓库id
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string EID { get; set; }


        /// <summary>
        /// 货品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 是否包含草稿
        /// </summary>
        public int IsDraft { get; set; }

        /// <summary>
        /// 是否从菜单进入
        /// </summary>
        public bool IsMenu { get; set; }
        #region 业务类型
        /// <summary>
        /// 业务类型
        /// </summary>
        public int FinishType { get; set; }

        /// <summary>
        /// 回收站类别
        /// </summary>
        public int TrashType { get; set; }

        /// <summary>
        /// 工单类型
        /// </summary>
        public string SelfMadeType { get; set; } = "";
        #endregion
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; } = "";
        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

        /// <summary>
        /// 查询条件
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditState { get; set; }


    }
}

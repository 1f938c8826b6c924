using System;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
    /// <summary>
    /// Query parameters for the payables detail report. Serializable because the report framework
    /// persists them.
    /// </summary>
    [Serializable]
    public class ArApAccountPayableDetailPageParam : PageBaseParams
    {
        public ArApAccountPayableDetailPageParam()
        {
            // Defaults to the session user. The data provider still sends SessionManager.EID
            // directly and does not use this field.
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        /// <summary>
        /// btype.BId
        /// </summary>
        public string BId { get; set; }
        /// <summary>
        /// 对账方式
        /// </summary>
        public int? Option { get; set; }

        public string Eid { get; set; }

        /// <summary>
        /// 打开查询窗口时所选择的部门销售员
        /// </summary>
        public string Sid { get; set; }
        /// <summary>
        /// 打开查询窗口时所选择的往来单位分类
        /// </summary>
        public string Did { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string Cid { get; set; }
        /// <summary>
        /// 1表示所选单位, 2表示所有往来单位, 3表示所选部门往来单位, 4表示所选分类往来单位, 5表示所选销售员往来单位
        /// </summary>
        public int? Unit { get; set; }
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        ///截止日期
        /// </summary>
        public string EndDate { get; set; }

        public string UserCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 是否显示全部开支
        /// </summary>
        public bool? IsShowAll { get; set; }

        /// <summary>
        /// 是否包含期初往来单位
        /// </summary>
        public bool Includepre { get; set; }

        /// <summary>
        /// 往来单位是否可见
        /// </summary>
        public Nullable<int> DtypeIsVisible { get; set; }

        public bool ShowRedWord { get; set; }

        /// <summary>
        /// These are the seeds for the running balances in
        /// ArApAccountPayableDetailDataProvider.GetResultTable.
        /// </summary>
        public decimal Pretotal { get; set; }
        public decimal nPretotal { get; set; }
    }
}

using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Line
{
    [Serializable]
    public class WorkShopMaterialLinePageParams : PageBaseParams
    {
        /// <summary>
        /// Binds the operator to the session user, so the procedure filters by who is signed in.
        /// </summary>
        public WorkShopMaterialLinePageParams()
        {
            OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// 操作人ID
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 预计加载数量
        /// </summary>
        public bool IsPreLayer { get; set; }

        /// <summary>
        /// 料品类别
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>

        public string WID { get; set; }
        /// <summary>
        /// 部门类别
        /// </summary>

        public string PCID { get; set; }
        /// <summary>
        /// 显示路径
        /// </summary>

        public bool DisplayPath { get; set; }

        /// <summary>
        /// 仓库类别名称
        /// </summary>

        public string PCFullName
        {
            get;
            set;
        }
        public bool DisplayStop { get; set; }

        /// <summary>
        /// 自由项
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 料品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 料品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 料品编码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 料品编码
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 栈板码
        /// </summary>
        public string StockTypeID { get; set; }
        /// <summary>
        /// 显示库存量为0的记录
        /// </summary>
        public bool DisplayZero { get; set; }
        /// <summary>
        /// 显示红色记录
        /// </summary>
        public bool DisplayRed { get; set; }
        /// <summary>
        /// Not sent to the procedure; only DisplayStop is passed.
        /// </summary>
        public bool ShowStockStop { get; set; }


        /// <summary>
        /// 查询基准日期
        /// </summary>
        public string SearchDate { get; set; }

        /// <summary>
        /// 料品条码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string Standard { get; set; }

        public string Type { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }

        /// <summary>
        /// Not sent to the procedure.
        /// </summary>
        public string QueryTrueStock { get; set; }

        /// <summary>
        /// Not sent to the procedure; the part filter is sent from PID.
        /// </summary>
        public string ParId { get; set; }
    }
}

/*
 * Top-level payload for submitting a bill: one head, body rows, gather rows, payment rows, images
 * and fees, plus flags for stock, cost and audit checks. The constructor fills every list except
 * the fee list. Callers can therefore append body, payment, gather and image rows directly, while
 * BillFeeDataList stays null until assigned. Draft defaults to true and IsIni to "0".
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Collections.Generic;



namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    public class SubmitBillReqData : PubReqDataModel
    {
        /// <summary>
        /// Newtonsoft calls this constructor before setting properties, so any field missing from
        /// incoming JSON keeps the default set here.
        /// </summary>
        public SubmitBillReqData()
        {
            // Defaults to non-virtual stock (1); a caller sets 2 for virtual stock.
            VirtualStockMode = "1";
            SkipVirtualStock = false;
            // Starts empty, so by default no control item is forced through without audit.
            ForcedToSubmitBill = new List<ControlItemEnum>();
            // These lists start empty rather than null, so rows can be added without a null check.
            this.BillPayDataList = new List<BillPayDataList>();
            BillGatherDataList = new List<BillGatherData>();
            BillBodyData = new List<BillBodyDataItem>();
            BillImageDataList = new List<BillImageData>();
        }

        /// <summary>
        /// 提单状态(0:暂存状态,1:审核状态)
        /// </summary>
        public string SubmitBillStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType
        {
            // A plain int here, so it serializes as a number, unlike the enum-name BillType in
            // BillHeadData.
            get;
            set;
        }

        /// <summary>
        /// 订单来源类型
        /// </summary>
        public int SourceBillType
        {
            get;
            set;
        }

        /// <summary>
        /// 是否红冲单据（true:红冲,false:不红冲）
        /// </summary>
        public bool IsRedWord
        {
            get;
            set;
        }

        /// <summary>
        /// 审核红冲单据的参数模型
        /// </summary>
        public BillAuditRedWordPageParam BillAuditRedWordParam
        {
            get;
            set;
        }
        /// <summary>
        /// 是否跳过库存报警验证（false:不跳过,true:跳过）
        /// </summary>
        public bool IsStockAlarmCheckPass
        {
            get;
            set;
        }

        /// <summary>
        /// 库存账跳过虚仓逻辑验证
        /// </summary>
        public bool SkipVirtualStock
        {
            get;
            set;
        }
        /// <summary>
        /// 虚仓库存类型
        /// 1为非虚仓库存，2为虚仓库存
        /// </summary>
        public string VirtualStockMode
        {
            get;
            set;
        }
        /// <summary>
        /// 跳过成本验证
        /// </summary>
        public bool SkipCostPrice
        {
            get;
            set;
        }


        /// <summary>
        /// 单据主信息
        /// </summary>
        public BillHeadData BillHeadData
        {
            get;
            set;
        }

        /// <summary>
        /// 不经过审核，直接强制提交的控制项
        /// </summary>
        public List<ControlItemEnum> ForcedToSubmitBill
        {
            get;
            set;
        }


        /// <summary>
        /// 制单同步付款列表
        /// </summary>
        public List<BillPayDataList> BillPayDataList
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总数据列表
        /// </summary>
        public List<BillGatherData> BillGatherDataList
        {
            get;
            set;
        }

        /// <summary>
        /// 单据表身数据
        /// </summary>
        public List<BillBodyDataItem> BillBodyData
        {
            get;
            set;
        }
        public string IsIni { get; set; } = "0";
        /// <summary>
        /// 图片数据列表
        /// </summary>
        public List<BillImageData> BillImageDataList
        {
            get;
            set;
        }
        /// <summary>
        /// 是否暂存单据（true:是,false:否）
        /// </summary>
        public bool Draft { get; set; } = true;
        /// <summary>
        /// 费用数据列表
        /// </summary>
        public List<BillFeeData> BillFeeDataList { get; set; }
    }
}

using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill
{
    /// <summary> 
    /// 委外及未匹配生产任务收货单物料 Output 
    /// </summary> 
    public class GenSubcontractReceiveBill_Material_Output : BillBase_DetailsModel
    {




        #region 字段


        /// <summary>
        /// 来源生产计划单单号内码
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源生产计划单单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源生产计划单单据编号内码
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        /// 任务单单号内码
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 关联的产品单据行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 任务单单据类型
        /// </summary>
        public BillType TaskBillType { get; set; }

        /// <summary>
        /// 关联的任务工序单据行内码
        /// </summary>
        public long TaskProductDetailID
        {
            // Auto-property split over several lines, with no logic. It defaults to 0 when the
            // loader does not supply a row ID.
            get;
            // A plain setter with no checks, so any long value is accepted, including 0 or an ID
            // that matches no task row.
            set;
        }
        /// <summary>
        /// 任务单单据编号内码
        /// </summary>
        public long TaskBillID { get; set; }

        /// <summary>
        /// 分支机构内码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物料代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 物料内码
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 物料数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 基辅单位内码
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 基辅单位代码
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 基辅单位
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 物料单位内码
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 物料单位
        /// </summary>
        public string Unit { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 收货类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        ///  是否使用基本单位内码
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 基辅单位数量
        /// </summary>
        public Decimal MQty { get; set; }

        /// <summary>
        /// 基辅单位换算
        /// </summary>        
        public decimal MUnitRate { get; set; }

        /// <summary>
        ///  实际辅计量单位内码
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 实际辅计量单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///  实际辅计量数量
        /// </summary>
        public Decimal FloatQty { get; set; }

        /// <summary>
        /// 生产未用数量：生产任务单物料未用数量更新
        /// </summary>
        public decimal NouseQty { get; set; }

        /// <summary>
        /// 实际辅计量单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 实际辅助数量
        /// </summary>
        public decimal MaterialQty { get; set; }

        /// <summary>
        ///  使用数量
        /// </summary>
        public decimal UseQty { get; set; }

        /// <summary>
        /// 任务单据编号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 类型ID
        /// </summary>
        public int ItemTypeid { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 参考成本单价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 参考成本金额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        ///  核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///  是否开启序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        ///  序列号个数
        /// </summary>
        public int SerialCount { get; set; }

        /// <summary>
        /// 是否可以使用商品备号
        /// </summary>
        public int IfUseGoodsNum { get; set; }

        /// <summary>
        ///  是否开启组合商品领料
        /// </summary>
        public int Iscombinationproduct { get; set; }

        /// <summary>
        ///  序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        ///  备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        ///  备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 完成物料名称
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 来源标识： F 自动生成 ，S 手工添加
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// 工程部工程师自己输入的零部件独立用量，默认0
        /// </summary>
        public decimal? WorkShopQty { get; set; }

        /// <summary>
        ///  工序内码
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工序代码
        /// </summary>
        public string ProcedureUsercode { get; set; }

        /// <summary>
        ///  工序名称
        /// </summary>
        public string ProcedureFullname { get; set; }

        /// <summary>
        /// 工序类型：1 标准 9内部 10 外部
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 要求完成数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 工序是否任务发放 是或否
        /// </summary>
        public int IsTaskReceive { get; set; }
        /// <summary>
        /// 是否已经完成发领料或者完工入库
        /// </summary>
        public int IsDispatchDone { get; set; }
        #endregion
    }
}

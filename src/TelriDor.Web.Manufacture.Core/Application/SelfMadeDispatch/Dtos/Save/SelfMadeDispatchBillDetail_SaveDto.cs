using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save
{
    /// <summary>
    /// 自产派工发料单保存接口单据表体Dto
    /// </summary>
    public class SelfMadeDispatchBillDetail_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        #region IBillDetailIDAgreeOn
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int ID { get; set; }
        #endregion

        /// <summary>
        /// 分支机构标识
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 产品标识
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 批次标识
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 车间标识
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 员工标识
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 工序标识
        /// </summary>
        public int ProcedureFlowID { get; set; } 
    
        /// <summary>
        /// 工序行类型
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// (服务端自动生成，即时方案不用传，非即时必须传)
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 工序单行号
        /// </summary>
        public int RelativeProductRowID { get; set; } 

        /// <summary>
        /// 项目标识
        /// </summary>
        public int ItemID { get; set; } = 0;

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 计量单位标识
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }


        /// <summary>
        /// 产品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 交出数量
        /// </summary>
        public decimal HandOverQty { get; set; }
        /// <summary>
        /// 汇报数量
        /// </summary>
        public decimal ReportQty { get; set; }
        /// <summary>
        /// 领用数量
        /// </summary>
        public decimal ReceiveQty { get; set; }
        /// <summary>
        /// 报工数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 完工合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 自制废品数量
        /// </summary>
        public decimal SelfMadeScrapQty { get; set; }
        /// <summary>
        /// 材料废品数量
        /// </summary>
        public decimal MaterialScrapQty { get; set; }
        /// <summary>
        /// 让步验收数量
        /// </summary>
        public decimal ConcessionQty { get; set; }
        /// <summary>
        /// 交接状态
        /// </summary>
        public int HandOverState { get; set; }
        /// <summary>
        /// 合计报废数量
        /// </summary>
        public decimal SumScrapQty { get; set; }
        /// <summary>
        /// 返修品数量
        /// </summary>
        public decimal ReceiveTrashQty { get; set; }
        /// <summary>
        /// 良品数量
        /// </summary>
        public decimal ReceiveNormalQty { get; set; }
        /// <summary>
        /// 未领用数量
        /// </summary>
        public decimal NoReceiveQty { get; set; }

        /// <summary>
        /// 交出辅助数量
        /// </summary>
        public decimal HandOverFloatQty { get; set; }
        /// <summary>
        /// 报工领用辅助数量
        /// </summary>
        public decimal ReceiveFloatQty { get; set; }
        /// <summary>
        /// 自产报工辅助数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 完工合格辅助数量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 自制废品辅助数量
        /// </summary>
        public decimal SelfMadeScrapFloatQty { get; set; }
        /// <summary>
        /// 材料废品辅助数量
        /// </summary>
        public decimal MaterialScrapFloatQty { get; set; }
        /// <summary>
        /// 让步验收辅助数量
        /// </summary>
        public decimal ConcessionFloatQty { get; set; }
        /// <summary>
        /// 合计报废辅助数量
        /// </summary>
        public decimal SumScrapFloatQty { get; set; }
        /// <summary>
        /// 返修品辅助数量
        /// </summary>
        public decimal ReceiveTrashFloatQty { get; set; }
        /// <summary>
        /// 良品辅助数量
        /// </summary>
        public decimal ReceiveNormalFloatQty { get; set; }
        /// <summary>
        /// 未领用辅助数量
        /// </summary>
        public decimal NoReceiveFloatQty { get; set; }
        /// <summary>
        /// 开工日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 结工日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 占用天数
        /// </summary>
        public decimal UsedDays { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public int IsDone { get; set; }
        /// <summary>
        /// 是否中止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 中止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否关联交接
        /// </summary>
        public int IsHandOverRefer { get; set; }
        /// <summary>
        /// 是否关联收回
        /// </summary>
        public int IsReceiveRefer { get; set; }

        #region Float系列字段

        /// <summary>
        /// 辅助单位标识
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 辅助单位说明
        /// </summary>
        public string FloatUnitMsg { get; set; }

        #endregion

        #region 主从业务特有字段

        /// <summary>
        /// 自产类型 0:普通业务 1:工时卡对应 2:工序任务单对应
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 转结来源自产派工发料单据内码
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 转结来源自产派工发料单行号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 转结来源自产派工发料单据类型
        /// </summary>
        public int FromBilltype { get; set; }

        /// <summary>
        /// 是否为计件工资转结过来的单据
        /// </summary>
        public int IsPQBillRefer { get; set; }

        #endregion

        /// <summary>
        /// 前端保存该Index表记录 
        /// </summary>
        public int __RowIndex { get; set; }

    }
}

using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos
{
    /// <summary>
    /// Read model for a loaded transfer bill, mapped from AllotBillOutputEntity. LowerCaseKey is
    /// set on the entity attribute. Unlike the input, most flags here are non-nullable numbers, so
    /// IfCargo is an int rather than a bool.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain.AllotBillOutputEntity))]
    public class AllotBillOutput : Web.Models.Bill.AllotModules.AllotBill_IndexBaseModel
    {
        /// <summary>
        /// 货位
        /// </summary>
        public int IfCargo { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计月份
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 附件数
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 红冲理由
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 审核标识
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 红冲标记
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否暂收，默认为0,1：代表已暂收 2：代表为暂调
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 是否核销单据, 1 为是 0为否
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期 yyyy-MM-dd
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 业务员名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 是否修改审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// Whether the transfer has been received at the inbound side.
        /// </summary>
        public bool AllotReceive { get; set; }
        /// <summary>
        /// Receive time, kept as a string rather than a DateTime.
        /// </summary>
        public string AllotReceiveTime { get; set; }
        /// <summary>
        /// 物流单位id
        /// </summary>
        public long AllotAccepterID { get; set; }
        /// <summary>
        /// 物流单位名称
        /// </summary>
        public string AllotAccepterFullname { get; set; }
        /// <summary>
        /// 分批信息
        /// </summary>
        public List<AllotBillDetailOutput> Details { get; set; }

        /// <summary>
        /// Marks a bill that belongs to a year-end book.
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 1处理零售价红冲2不处理零售价红冲
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 导入类型 后台不需要传 
        /// </summary>
        public int ImportType { get; set; } = -999;

    }

    /// <summary>
    /// Read model for one transfer row, mapped from AllotBillDetailOutputEntity. It also implements
    /// IBillSerialEntityAgreeOn for serial handling.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain.AllotBillDetailOutputEntity))]
    public class AllotBillDetailOutput : Web.Models.Bill.AllotModules.AllotBill_DetailsBaseDto, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// 录入成本
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 商品批次
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效截至日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// Whether the cost price on this row was entered by hand.
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// Salesperson on the row. This is non-nullable here, so 0 stands for none.
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Long-typed bill number of the owning transfer bill.
        /// </summary>
        public long AllotBillNumberID { get; set; }

        /// <summary>
        /// Int key of the owning bill header.
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// Serial numbers recorded for this row.
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 虚拟库存数量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        /// <summary>
        /// 入库数量(报损报溢单入库结果数量）
        /// </summary>
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 辅助入库数量
        /// </summary>
        public decimal? ReceiveMQty { get; set; }
        /// <summary>
        /// 浮动单位入库数量
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }
        /// <summary>
        /// 入库退货数量
        /// </summary>
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// 辅助入库退货
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 浮动单位入库退货
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 核销辅助数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 已到货调拨数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 标记位，用来表示前端在没有关闭商品计价时，获取不到商品信息，用它进行判断，此属性不进数据库。
        /// </summary>
        public decimal GoodsCostPrice { get; set; } = decimal.MinusOne;
        /// <summary>
        /// 核销浮动单位数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
    }




}

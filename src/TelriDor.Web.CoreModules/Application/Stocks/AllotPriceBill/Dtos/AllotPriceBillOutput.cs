using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.Models.Bill.AllotModules;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos
{
    /// <summary>
    /// 表头输出模型
    /// </summary>
    [CreateMapFrom(typeof(AllotPriceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AllotPriceBillOutput : AllotBill_IndexBaseModel
    {
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }


        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }


        /// <summary>
        /// 月
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 是否拥有附件（0，无附件，1，有附件）
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 单据审核标记，大于0:通过工作流审核；=0:为通过工作流审核（草单）；=-1:工作流退回
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 核销状态：1为部分核销，2为全部核销
        /// </summary>
        public int WriteOff { get; set; } = 0;
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 所属部门
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 是否退回修改状态,0，正常状态 ，1已经发起退回修改，2已经退回修改
        /// </summary>
        public int ModifyAuditBill { get; set; } = 0;

        /// <summary>
        /// 调拨单状态
        /// </summary>
        public bool AllotReceive { get; set; }
        /// <summary>
        /// 调拨单接收时间
        /// </summary>
        public string AllotReceiveTime { get; set; }

        /// <summary>
        /// 对方仓库编码ID
        /// </summary>
        public long AllotAccepterID { get; set; }
        /// <summary>
        /// 对方仓库
        /// </summary>
        public string AllotAccepterFullname { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<AllotPriceBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 审核后自动生成的价格调整单编号
        /// </summary>
        public int PrePriceNum { get; set; } = 0;

        /// <summary>
        /// 判断是否是年结单（0：非年结单，1：年结单）
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 导入类型(NULL或-999：正常,大于等于0：导入)
        /// </summary>
        public int ImportType { get; set; } = -999;
    }


    /// <summary>
    /// 明细输出模型
    /// </summary>
    [CreateMapFrom(typeof(AllotPriceBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AllotPriceBillDetailOutput : AllotBill_DetailsBaseDto, TelriDor.Web.Models.IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// 进价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 序号验证标记
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 序例号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 单价是否输入
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 商家编号
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 调拨单明细编号
        /// </summary>
        public long AllotBillNumberID { get; set; }
        /// <summary>
        /// 调拨单单据编号
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// 序例号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备用1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 虚拟库存数量 
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
        /// <summary>
        /// 收货数量
        /// </summary>
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 收货高级单位数量
        /// </summary>
        public decimal? ReceiveMQty { get; set; }
        /// <summary>
        /// 收货浮动单位数量
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// 退货高级单位数量
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 退货浮动单位数量
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 核销商品数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 核销高级单位商品数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 到达数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 核销浮动单位商品数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
    }
}

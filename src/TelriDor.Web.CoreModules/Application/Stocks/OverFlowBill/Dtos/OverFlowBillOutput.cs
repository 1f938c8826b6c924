using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos
{
    /// <summary>
    /// 查询返回的实体类
    /// </summary>
    [CreateMapFrom(typeof(OverFlowBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class OverFlowBillOutput : StocksModules_IndexBaseModel
    {
        /// <summary>
        /// 仓库
        /// </summary>
        public int KInID { set; get; }

        /// <summary>
        /// 审核人id
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 是否有附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 确定日期
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 总计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核签字
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 红冲蓝冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 出入库类型
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 核算项目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销标记。表示未核销，部分核销，全额核销
        /// </summary>
        public int WriteOff { get; set; }


        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        public string KInFullName { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 价格保留小数位
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 多账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 录入的商品行列表
        /// </summary>
        public List<OverFlowBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 自定义列名称
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义列表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        public new int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// 传回前端的明细行标识
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(OverFlowBillDetailOutputEntity))]
    public class OverFlowBillDetailOutput : StocksModules_DetailsBaseDto, IBillSerialEntityAgreeOn, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 单位成本
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 费用排序方式
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 调差价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 手输标识
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红冲蓝冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 维修标识
        /// </summary>
        public int IfRepair { get; set; }

        /// <summary>
        /// 序列标识
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 需要序列号标识
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列长度
        /// </summary>
        public int SerialLength { get; set; }

        public string Remarks1 { get; set; }   // 备注1
        public string Remarks2 { get; set; }   // 备注2

        /// <summary>
        /// 是否使用序列号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 服务性质
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 虚拟库存数量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        /// <summary>
        /// 账面数量
        /// </summary>
        public decimal? AccountQty { get; set; }

        int IPtypeEntityBaseAgreeOn<int>.PID { get => base.PID; set => base.PID = value; }
        string IPtypeEntityBaseAgreeOn<int>.UserCode { get => base.UserCode; set => base.UserCode = value; }
        string IPtypeEntityBaseAgreeOn<int>.FullName { get => base.FullName; set => base.FullName = value; }
        int IPtypePropertyAgreeOn.CostingMethod { get => base.CostingMethod; set => base.CostingMethod = value; }
    }
}

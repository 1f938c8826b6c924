namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill
{
    #region 以下代码由工具自动生成，如需修改请使用新生成覆盖
    using System;
    using System.Web;
    using System.Runtime.Serialization; //序列化的命名空间
    using TelriDor;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;

    /// <summary>
    /// 委外加工单产品明细模型
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractBackBill_Product_LoadBillDto : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int, IBillSerialEntityAgreeOn, IObjectClone
    {
        /// <summary>
        /// 单据类型 
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 源单单号ID
        /// </summary>
        public long ReceiveBillNumberID { get; set; }

        /// <summary>
        /// 源单单日期
        /// </summary>
        public string ReceiveBillDate { get; set; }

        /// <summary>
        /// 源单单号
        /// </summary>
        public string ReceiveBillCode { get; set; }

        /// <summary>
        /// 源单单类型
        /// </summary>
        public int ReceiveBillType { get; set; }

        /// <summary>
        /// 源单ID
        /// </summary>
        public int ReceiveBillID { get; set; }

        /// <summary>
        /// 来源任务单号ID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 来源任务单日期
        /// </summary>
        public string TaskBillDate { get; set; }

        /// <summary>
        /// 来源任务单号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 来源任务单类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 来源任务单ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 工序类型ID
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 加工类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 加工类型FullName（非模型属性）
        /// </summary>
        public string SubcontractTypeName { get; set; }

        /// <summary>
        /// 加工方式 1=代加工,2自加工
        /// </summary>
        public int FinishType { get; set; }

        /// <summary>
        /// 加工方式FullName(非模型属性)
        /// </summary>
        public string FinishTypeName { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 价税合计本位币
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 税率 %
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 本位币单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 含税单价（保存时会根据实际业务情况重算，另外会根据客户端提交数据重算）
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 本币含税单价（保存时会根据实际业务情况重算，另外会根据客户端提交数据重算）
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 含税金额（保存时会根据实际业务情况重算，另外会根据客户端提交数据重算）
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 本币含税金额（保存时会根据实际业务情况重算，另外会根据客户端提交数据重算）
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税额（保存时会根据实际业务情况重算，另外会根据客户端提交数据重算）
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 本币税额（保存时会根据实际业务情况重算，另外会根据客户端提交数据重算）
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 换算单位换算关系，为前端显示提供语意表达式
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 序列号，非模型属性，来源于物料编码序列号管理
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期，约为序列号管理的属性
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期，约为序列号管理的属性
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红字（核销的字段） 不保存 1001未합1002红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 该明细的相对产品ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 修改前的相对产品ID   仅主表修改时后台自动赋值
        /// </summary>
		public int OldRelativeProductRowID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        //多余列
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// 委外商ClientBID
        /// </summary>
        public int ClientBID { get; set; }
        /// <summary>
        /// 委外商ClientBName
        /// </summary>
        public string ClientBFullName { get; set; }
        /// <summary>
        /// 任务数量，因为成品出库要根据单据时间来退料故多产品逻辑需要
        /// </summary>
        public decimal TaskQty { get; set; }
        /// <summary>
        /// 入库完成数量，因为成品出库要根据单据时间来退料故多产品逻辑需要
        /// </summary>
        public decimal ReceiveQty { get; set; }
        
        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 其他费用本位币
        /// </summary>
        public decimal NOtherFee { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// 总费用本位币
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 是否修改RelativeProductRowID
        /// </summary>
        public bool IsUpdateRelativeID { get; set; }
        /// <summary>
        /// 产品类型（主/联产/副产、无）
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// 费用成本归集比例
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// 主产品物料编码内码PID
        /// </summary>
        public int MainProductPID { get; set; }
        /// <summary>
        /// 主产品物料编码Usercode
        /// </summary>
		public string MainProductUsercode { get; set; }
        /// <summary>
        /// 主产品物料编码Name
        /// </summary>
        public string MainProductName { get; set; }

        /// <summary>
        /// 是否开票
        /// </summary>
        public int IfInvoice { get; set; }

        #region IPtypePropertyAgreeOn  委外加工单物料列表显示 产品
        /// <summary>
        /// 属性计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 辅助单位编码ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助单位（非模型属性）
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅助单位转化比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 属性全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 序列号管理
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 是否用商品序列号管理
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 换转成基本单位数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 序列号管理条件
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 物料编码单位
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 单位（非模型属性）
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 物料编码码单位FullName（非模型属性，采购单位）
        /// </summary>
        public string MunitCode { get; set; }
        /// <summary>
        /// 物料编码代码
        /// </summary>
        public string UserCode { get; set; }
        #endregion IPtypePropertyAgreeOn
    }
    #endregion
}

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
    /// 委外加工单半成品明细显示模型
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractBackBill_Material_LoadBillDto : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillSerialEntityAgreeOn, IObjectClone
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
        /// 加工类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 加工类型FullName（非模型属性）
        /// </summary>
        public string SubcontractTypeName { get; set; }

        /// <summary>
        /// 成本价（本币）
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额（本币）
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 物料编码码单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 物料编码码单位FullName（非模型属性）
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 是否物料编码单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 物料编码码单位转化比率, 基本单位=换算率*物料编码码单位
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 物料编码码单位转化关系（字符串描述），为前端页面显示提供
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 物料编码码单位FullName（非模型属性，采购单位）
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 物料编码码单位数量 ,等于上面的参数FloatQty见此参数备注
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 辅助单位转化关系（字符串描述），为前端页面显示提供
        /// 必输的,用于转化界面上0套1只2双形式的
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 物料编码序列号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 到效日期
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
        /// <summary>
        /// On load, the material row adds the original relative product row ID and the update flag,
        /// so the server can tell whether a material was moved to another product row during a full
        /// edit.
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 原材料用量
        /// </summary>
        public decimal UseQty { get; set; }
        /// <summary>
        /// 换算单位/基本单位
        /// </summary>
        public string ConversionRelationShip { get; set; }
        /// <summary>
        /// 上级组装件物料编码id
        /// </summary>
        public int UpPID { get; set; }
        /// <summary>
        /// 上级组装件物料编码名称
        /// </summary>
        public string UpFullName { get; set; }
        /// <summary>
        /// 上级组装件物料编码代码
        /// </summary>
        public string UpUserCode { get; set; }
        /// <summary>
        /// 委外加工数量，仅在委外出库单中非空
        /// </summary>
        public decimal? SubcontractQty { get; set; }
        /// <summary>
        /// 是否更改RelativeProductRowID
        /// </summary>
        public bool IsUpdateRelativeID { get; set; }

        #region IPtypePropertyAgreeOn  委外加工单物料列表显示 原材料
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
        /// 物料编码代码
        /// </summary>
        public string UserCode { get; set; }
        #endregion IPtypePropertyAgreeOn
    }
    #endregion
}

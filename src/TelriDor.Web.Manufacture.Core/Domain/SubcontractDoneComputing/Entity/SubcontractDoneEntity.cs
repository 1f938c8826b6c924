using System;
using System.Collections.Generic;


using Galbenia.Web.Ajax;


namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity
{
    /// <summary>
    /// Container for one completed-product calculation: the settings, the product rows and the
    /// material rows. The two lists and the config are not initialised here, so each one stays null
    /// until assigned. Callers must assign them or check for null before use. Because the class is
    /// marked Serializable, any type added to this object graph must also be serializable for the
    /// whole graph to serialize.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractDoneEntity : IObjectClone, IEntity
    {
        #region 产品完工计算数据
        /// <summary>
        /// 产品完工计算配置
        /// </summary>
        public SubcontractDoneComputingConfig SubcontractDoneComputingConfig { get; set; }

        /// <summary>
        /// 产品完工计算产品行集合
        /// </summary>
        public List<SubcontractDoneProduct> SubcontractDoneProduct { get; set; }

        /// <summary>
        /// 产品完工计算部品行集合
        /// </summary>
        public List<SubcontractDoneMaterial> SubcontractDoneMaterial { get; set; }

        #endregion
    }
    /// <summary>
    /// Working balance record for one material, identified by PID together with BomID and ItemID.
    /// It keeps its quantities in separate fields: AccountQty for the opening balance,
    /// IniAccountQty for the initial balance and InProgressAccountQty for the in-process balance.
    /// Keep these apart, because they are not interchangeable. The three Last* fields hold
    /// remainders at different scopes: per level, per product and per finished set. FirstCalculate
    /// is a plain flag and defaults to false, so a freshly created record does not count as a first
    /// calculation until it is set. All decimal fields start at zero. The attributes and interfaces
    /// match the other records here, so this type can be cloned and serialized the same way.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MaterialStock : IObjectClone, IEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// GoodsPID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品全名
        /// </summary>
        public string ProductFullName { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductUserCode { get; set; }

        /// <summary>
        /// 产品版本
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        /// 产品行 ItemID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 期初余额
        /// </summary>
        public decimal AccountQty { get; set; }

        /// <summary>
        /// 初始余额
        /// </summary>
        public decimal IniAccountQty { get; set; }

        /// <summary>
        /// 在制余额
        /// </summary>
        public decimal InProgressAccountQty { get; set; }

        /// <summary>
        /// 单层余数
        /// </summary>
        public decimal LastRowQty { get; set; }

        /// <summary>
        /// 单产品余数
        /// </summary>
        public decimal LastRowProductQty { get; set; }

        /// <summary>
        /// 单产品完工余数
        /// </summary>
        public decimal LastSetsQty { get; set; }

        /// <summary>
        /// 第一次计算
        /// </summary>
        public bool FirstCalculate { get; set; }

        /// <summary>
        /// DoneQty
        /// </summary>
        public decimal DoneQty { get; set; }
    }

    /// <summary>
    /// Finished-product row in the calculation. ID and RelativeProductRowID are longs, but PID,
    /// ProductPID, BomID and ItemID are ints. Keep these types when joining against material rows
    /// and MaterialStock. StartDate and EndDate are non-nullable. A row that never had them
    /// assigned holds DateTime.MinValue rather than null, so check for that value instead of null.
    /// Selected defaults to false, so rows are unselected unless something sets it.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractDoneProduct : IObjectClone, IEntity
    {
        /// <summary>
        /// 行序号
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        ///显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        ///是否选择
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        ///单号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        ///ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        ///关联产品行ID
        /// </summary>
        public long RelativeProductRowID { get; set; }

        /// <summary>
        ///产品GoodID
        /// </summary>
        public int ProductPID { get; set; }

        /// <summary>
        ///物料PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        ///名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///BOM版本ID
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        ///对应BOM的ItemID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///上期结存
        /// </summary>
        public decimal AccountQty { get; set; }

        /// <summary>
        ///完工产品数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///未达数量
        /// </summary>
        public decimal UnReachQty { get; set; }

        /// <summary>
        ///到料
        /// </summary>
        public decimal ProductQty { get; set; }

        /// <summary>
        ///完工数量
        /// </summary>
        public decimal DoneQty { get; set; }


        /// <summary>
        /// 完工数量(含领用数)
        /// </summary>
        public decimal ProductDoneQty { get; set; }
        /// <summary>
        /// 已使用数量
        /// </summary>
        public decimal AccountUsedQty { get; set; }
        /// <summary>
        /// 剩余数量
        /// </summary>
        public decimal AccountRemainedQty { get; set; }
        /// <summary>
        /// 产品全名
        /// </summary>
        public string ProductFullName { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductUserCode { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 车间使用数量
        /// </summary>
        public decimal WorkShopQty { get; set; }
        /// <summary>
        /// 领用
        /// </summary>
        public decimal SubcontractQty { get; set; }

        /// <summary>
        ///单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        ///往来单位PID
        /// </summary>
        public int DealBID { get; set; }


        /// <summary>
        ///UID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        ///客户BID
        /// </summary>
        public int ClientBID { get; set; }


        /// <summary>
        ///开工日期
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        ///完工日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 产品工时
        /// </summary>
        public decimal TaskTime { get; set; }


        /// <summary>
        ///摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 已达数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// BOM版本名称
        /// </summary>
        public string BomVersion { get; set; }
    }

    /// <summary>
    /// Material row belonging to a finished-product row. It carries copies of the product's ID,
    /// PID, BOM ID, item ID, name, code and BOM version in its Product* fields. When the product
    /// row changes, these copies must be updated too, or the material row will point at stale
    /// product data. Some property names are reused from the product row with different meanings.
    /// Here ProductQty is documented as the finished product quantity and ProductDoneQty as arrived
    /// material, while on the product row ProductQty is arrived material. Match fields by meaning,
    /// not by name, when copying between the two classes. LossRate, MQty and Level are plain
    /// decimals and ints. No range is enforced on them, and all numeric fields default to zero.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractDoneMaterial : IObjectClone, IEntity
    {
        /// <summary>
        /// 行序号
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        ///单号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        ///ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        ///关联产品行ID
        /// </summary>
        public long RelativeProductRowID { get; set; }

        /// <summary>
        ///产品PID
        /// </summary>
        public int ProductPID { get; set; }

        /// <summary>
        ///产品名称
        /// </summary>
        public string ProductFullName { get; set; }

        /// <summary>
        ///产品编码
        /// </summary>
        public string ProductUserCode { get; set; }

        /// <summary>
        ///产品BOM版本
        /// </summary>
        public string ProductBomVersion { get; set; }

        /// <summary>
        ///产品BOMID
        /// </summary>
        public int ProductBomID { get; set; }

        /// <summary>
        ///产品ItemID
        /// </summary>
        public int ProductItemID { get; set; }

        /// <summary>
        ///完工产品数量
        /// </summary>
        public decimal ProductQty { get; set; }

        /// <summary>
        ///未达数量
        /// </summary>
        public decimal ProductUnReachQty { get; set; }

        /// <summary>
        ///到料
        /// </summary>
        public decimal ProductDoneQty { get; set; }

        /// <summary>
        ///物料PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        ///物料名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///物料编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///BOMID
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        ///对应BOM的ItemID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///明细BOM数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        ///转换数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///未达数量
        /// </summary>
        public decimal UnReachQty { get; set; }

        /// <summary>
        ///领用数量
        /// </summary>
        public decimal UseQty { get; set; }

        /// <summary>
        ///剩余数量
        /// </summary>
        public decimal RemainQty { get; set; }

        /// <summary>
        ///期初余额
        /// </summary>
        public decimal AccountQty { get; set; }

        /// <summary>
        ///完工
        /// </summary>
        public decimal DoneQty { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 车间使用数量
        /// </summary>
        public decimal WorkShopQty { get; set; }
        /// <summary>
        /// 领用
        /// </summary>
        public decimal SubcontractQty { get; set; }
        /// <summary>
        ///单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        ///往来单位PID
        /// </summary>
        public int DealBID { get; set; }


        /// <summary>
        ///客户BID
        /// </summary>
        public int ClientBID { get; set; }

        /// <summary>
        /// UID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        ///已领用数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        ///损耗率
        /// </summary>
        public decimal LossRate { get; set; }

        /// <summary>
        ///物料层数
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        ///MUID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        ///摘要
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 材料全名
        /// </summary>
        public string MaterialFullName { get; set; }

        /// <summary>
        /// 材料编码
        /// </summary>
        public string MaterialUserCode { get; set; }

        /// <summary>
        /// ifullname
        /// </summary>
        public string IFullName { get; set; }

        /// <summary>
        /// 物料类别
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 委外在制数量
        /// </summary>
        public decimal CreateQty { get; set; }
    }
}

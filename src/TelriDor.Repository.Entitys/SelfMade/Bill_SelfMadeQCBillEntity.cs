/*
 * Holds one row of Bill_SelfMadeQCBill, the production inspection detail table. Every property
 * names its column and SQL type through ColumnMapper, and only ID is flagged as identity primary
 * key. The From* trio points back to the source inspection-request bill, and the Task* trio points
 * to the order. Quantities come in base and Float pairs, split into Refer (draft) and Reach
 * (posted) columns, first for the totals and again for the Concession and Trash outcomes. The
 * IsDone description requires the posted qualified and concession counts each to reach their
 * targets: 8 of 8 with 2 of 2 meets it, and 7 of 8 does not.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.SelfMade
{
    /// <summary>
    /// 生产质检明细表
    /// 一张送检对应一张质检
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeQCBill", "生产质检明细表 一张送检对应一张质检")]
    public class Bill_SelfMadeQCBillEntity
    {
        /// <summary>
        /// The empty constructor sets nothing, so a new entity has ID 0 and every quantity at 0.
        /// Draft, IsBillRefer and IsRejectBillRefer start false, and every string starts null.
        /// PQType and IsDone are TINYINT bytes that hold 0 to 255 and also start at 0. Each
        /// NUMERIC(28,8) column keeps 8 decimals and 20 integer digits. A value of 1.123456789
        /// therefore comes back with only 8 decimals once stored, even though the C# decimal holds
        /// all nine.
        /// </summary>
        public Bill_SelfMadeQCBillEntity()
		{}
    	/// <summary>
		/// 单据编号
		/// </summary>
		[ColumnMapper(ColumnName="BillNumberId" ,  ColumnDataType = "BIGINT", ColumnDescription="单据编号")]
		public long  BillNumberId{get;set;}
        /// <summary>
		/// 单据类型
		/// </summary>
		[ColumnMapper(ColumnName="BillType" ,  ColumnDataType = "INT", ColumnDescription="单据类型")]
		public int  BillType{get;set;}
        /// <summary>
		/// 自增ID
		/// </summary>
		[ColumnMapper(ColumnName="ID" ,  ColumnDataType = "INT",IsPrimaryKey=true,IsIdentity=true, ColumnDescription="自增ID")]
		public int  ID{get;set;}
        /// <summary>
		/// 数量
		/// </summary>
		[ColumnMapper(ColumnName="Qty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="质检数量")]
		public decimal  Qty{get;set;}
        /// <summary>
		/// 浮动单位
		/// </summary>
		[ColumnMapper(ColumnName="FloatUID" ,  ColumnDataType = "INT", ColumnDescription="浮动换算单位")]
		public int  FloatUID{get;set;}
        /// <summary>
		/// 浮动数量
		/// </summary>
		[ColumnMapper(ColumnName="FloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="质检浮动数量")]
		public decimal  FloatQty{get;set;}
        /// <summary>
		/// 浮动换算率
		/// </summary>
		[ColumnMapper(ColumnName="FloatUnitRate" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="质检数量基本单位浮动换算率")]
		public decimal  FloatUnitRate{get;set;}
        /// <summary>
		/// 浮动单位数据
		/// </summary>
		[ColumnMapper(ColumnName="FloatUnitMsg" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  FloatUnitMsg{get;set;}
        /// <summary>
		/// 合格产成品浮动单位
		/// </summary>
		[ColumnMapper(ColumnName="QCFloatUID" ,  ColumnDataType = "INT", ColumnDescription="合格浮动换算单位")]
		public int  QCFloatUID{get;set;}
        /// <summary>
		/// 合格产成品浮动单位换算率
		/// </summary>
		[ColumnMapper(ColumnName="QCFloatUnitRate" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="合格基本单位浮动换算率")]
		public decimal  QCFloatUnitRate{get;set;}
        /// <summary>
		/// 合格产成品浮动单位数据
		/// </summary>
		[ColumnMapper(ColumnName="QCFloatUnitMsg" ,  ColumnDataType = "NVARCHAR(MAX)")]
		public string  QCFloatUnitMsg{get;set;}
        /// <summary>
		/// 必须用于质检完成入库单
		/// </summary>
		[ColumnMapper(ColumnName="QualifiedQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="基本单位质检合格数量")]
		public decimal  QualifiedQty{get;set;}
        /// <summary>
		/// 必须用于质检完成入库单 浮动
		/// </summary>
		[ColumnMapper(ColumnName="QualifiedFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="基本单位质检合格浮动数量")]
		public decimal  QualifiedFloatQty{get;set;}
        /// <summary>
		/// 不合格
		/// </summary>
		[ColumnMapper(ColumnName="FailQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="基本单位不合格数量")]
		public decimal  FailQty{get;set;}
        /// <summary>
		/// 不合格浮动
		/// </summary>
		[ColumnMapper(ColumnName="FailFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="基本单位不合格浮动数量")]
		public decimal  FailFloatQty{get;set;}
        /// <summary>
		/// 让步接收总数（入库单用到）
		/// </summary>
		[ColumnMapper(ColumnName="ConcessionQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="让步接收总数量")]
		public decimal  ConcessionQty{get;set;}
        /// <summary>
		/// 拒收总数(生产拒收通知单用到)
		/// </summary>
		[ColumnMapper(ColumnName="RejectQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="拒收总数量")]
		public decimal  RejectQty{get;set;}
        /// <summary>
		/// 让步接收浮动总数
		/// </summary>
		[ColumnMapper(ColumnName="ConcessionFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="让步接收浮动总数量")]
		public decimal  ConcessionFloatQty{get;set;}
        /// <summary>
		/// 拒收浮动总数
		/// </summary>
		[ColumnMapper(ColumnName="RejectFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="拒收浮动总数量")]
		public decimal  RejectFloatQty{get;set;}
        /// <summary>
        /// 报废总数(不合格的报废)
        /// </summary>
        [ColumnMapper(ColumnName = "TrashQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量")]
        public decimal TrashQty { get; set; }
        /// <summary>
        /// 报废浮动总数
        /// </summary>
        [ColumnMapper(ColumnName = "TrashFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废浮动总数量")]
        public decimal TrashFloatQty { get; set; }
        /// <summary>
		/// 摘要
		/// </summary>
		[ColumnMapper(ColumnName="Remarks" ,  ColumnDataType = "NVARCHAR(600)", ColumnDescription="摘要")]
		public string  Remarks{get;set;}
        /// <summary>
		/// 草稿
		/// </summary>
		[ColumnMapper(ColumnName="Draft" ,  ColumnDataType = "BIT")]
		public bool  Draft{get;set;}
        /// <summary>
		/// 来源单据主表ID
		/// </summary>
		[ColumnMapper(ColumnName="FromBillNumberID" ,  ColumnDataType = "BIGINT", ColumnDescription="来源单据主表ID：送检单")]
		public long  FromBillNumberID{get;set;}
        /// <summary>
		/// 来源单据明细表ID
		/// </summary>
		[ColumnMapper(ColumnName="FromBillID" ,  ColumnDataType = "INT", ColumnDescription="来源单据明细ID:送检单")]
		public int  FromBillID{get;set;}
        /// <summary>
		/// 来源单据类型
		/// </summary>
		[ColumnMapper(ColumnName="FromBillType" ,  ColumnDataType = "INT", ColumnDescription="来源单据类型:送检单")]
		public int  FromBillType{get;set;}
        /// <summary>
		/// 订单主表ID
		/// </summary>
		[ColumnMapper(ColumnName="TaskBillNumberID" ,  ColumnDataType = "BIGINT", ColumnDescription="订单单据主表ID")]
		public long  TaskBillNumberID{get;set;}
        /// <summary>
		/// 订单明细表ID
		/// </summary>
		[ColumnMapper(ColumnName="TaskBillID" ,  ColumnDataType = "INT", ColumnDescription="订单明细ID")]
		public int  TaskBillID{get;set;}
        /// <summary>
		/// 订单类型
		/// </summary>
		[ColumnMapper(ColumnName="TaskBillType" ,  ColumnDataType = "INT", ColumnDescription="订单类型")]
		public int  TaskBillType{get;set;}
        /// <summary>
		/// 被完工入库单草稿引用的总数
		/// </summary>
		[ColumnMapper(ColumnName="ReferTotalQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库草稿数量（不含拒收）")]
		public decimal  ReferTotalQty{get;set;}
        /// <summary>
		/// 被完工入库单过账引用的总数
		/// </summary>
		[ColumnMapper(ColumnName="ReachTotalQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库过账数量（不含拒收）")]
		public decimal  ReachTotalQty{get;set;}
        /// <summary>
		/// 被完工入库单草稿引用的浮动总数
		/// </summary>
		[ColumnMapper(ColumnName="ReferFloatTotalQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库草稿浮动数量（不含拒收）")]
		public decimal  ReferFloatTotalQty{get;set;}
        /// <summary>
		/// 被完工入库单过账引用的浮动总数
		/// </summary>
		[ColumnMapper(ColumnName="ReachFloatTotalQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库过账浮动数量（不含拒收）")]
		public decimal  ReachFloatTotalQty{get;set;}
        /// <summary>
		/// 完工入库草稿引用的数量
		/// </summary>
		[ColumnMapper(ColumnName="ReferQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的草稿数量")]
		public decimal  ReferQty{get;set;}
        /// <summary>
		/// 完工入库过账引用的数量
		/// </summary>
		[ColumnMapper(ColumnName="ReachQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的过账数量")]
		public decimal  ReachQty{get;set;}
        /// <summary>
		/// 完工入库草稿引用的浮动数量
		/// </summary>
		[ColumnMapper(ColumnName="ReferFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的草稿浮动数量")]
		public decimal  ReferFloatQty{get;set;}
        /// <summary>
		/// 完工入库过账引用的浮动数量
		/// </summary>
		[ColumnMapper(ColumnName="ReachFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的过账浮动数量")]
		public decimal  ReachFloatQty{get;set;}
		/// <summary>
		/// ShowOrder is a plain INT with no description and defaults to 0. Rows that are never
		/// given an order all share 0, so a sort on this column alone leaves their relative order
		/// unspecified.
		/// </summary>
		[ColumnMapper(ColumnName="ShowOrder" ,  ColumnDataType = "INT")]
		public int  ShowOrder{get;set;}
		/// <summary>
		/// Like FloatUnitMsg (100) and unlike QCFloatUnitMsg (MAX), RelativeRowID has a fixed
		/// limit, here 200 characters. It is text rather than a numeric key like the From* and
		/// Task* links, and it stays null on a new entity.
		/// </summary>
		[ColumnMapper(ColumnName="RelativeRowID" ,  ColumnDataType = "NVARCHAR(200)", ColumnDescription="关联ID")]
		public string  RelativeRowID{get;set;}
        /// <summary>
		/// 如果此行被完工入库单引用，则=True
		/// </summary>
		[ColumnMapper(ColumnName="IsBillRefer" ,  ColumnDataType = "BIT", ColumnDescription="是否被下游单据引用，完工入库单")]
		public bool  IsBillRefer{get;set;}
        /// <summary>
		/// 如果被生产拒收通知单引用，则=True
		/// </summary>
		[ColumnMapper(ColumnName="IsRejectBillRefer" ,  ColumnDataType = "BIT", ColumnDescription="是否被下游单据引用,生产拒收通知单")]
		public bool  IsRejectBillRefer{get;set;}
        /// <summary>
		/// 0=不启用、1=全检、2=抽检、3=免检
		/// </summary>
		[ColumnMapper(ColumnName="PQType" ,  ColumnDataType = "TINYINT", ColumnDescription="质检方式 0=不启用、1=全检、2=抽检、3=免检                                                                            PKInteger    //<<自增长>>")]
		public byte  PQType{get;set;}
        /// <summary>
		/// 送检数量
		/// </summary>
		[ColumnMapper(ColumnName="PQReachQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="送检基本单位数量")]
		public decimal  PQReachQty{get;set;}
        /// <summary>
		/// 送检浮动数量
		/// </summary>
		[ColumnMapper(ColumnName="PQReachFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="送检基本单位浮动数量")]
		public decimal  PQReachFloatQty{get;set;}
        /// <summary>
		/// 送检浮动单位换算率
		/// </summary>
		[ColumnMapper(ColumnName="PQReachFloatUnitRate" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="送检单基本单位浮动换算率")]
		public decimal  PQReachFloatUnitRate{get;set;}

        /// <summary>
        /// 转单完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsDone" ,  ColumnDataType = "TINYINT", ColumnDescription="是否转单完成（入库过账回写合格数>=合格数量 && 入库过账回写让步数>=让步数量 ）")]
        public byte  IsDone  { get; set; }

        /// <summary>
        /// 让步数草稿数量
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的草稿数量")]
        public decimal ConcessionReferQty { get; set; }
        /// <summary>
        /// 让步数过账数量
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的过账数量")]
        public decimal ConcessionReachQty { get; set; }
        /// <summary>
        /// 让步数草稿浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的草稿浮动数量")]
        public decimal ConcessionReferFloatQty { get; set; }
        /// <summary>
        /// 让步数过账浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的过账浮动数量")]
        public decimal ConcessionReachFloatQty { get; set; }    

        /// <summary>
        /// 报废数草稿数量
        /// </summary>
        [ColumnMapper(ColumnName = "TrashReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的草稿数量")]
        public decimal TrashReferQty { get; set; }
        /// <summary>
        /// 报废数过账数量
        /// </summary>
        [ColumnMapper(ColumnName = "TrashReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的过账数量")]
        public decimal TrashReachQty { get; set; }
        /// <summary>
        /// 报废数草稿浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "TrashReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的草稿浮动数量")]
        public decimal TrashReferFloatQty { get; set; }
        /// <summary>
        /// 报废数过账浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "TrashReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的过账浮动数量")]
        public decimal TrashReachFloatQty { get; set; }   
    }
}

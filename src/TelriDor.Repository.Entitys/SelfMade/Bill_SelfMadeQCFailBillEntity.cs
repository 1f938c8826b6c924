/*
 * Maps one row of Bill_SelfMadeQCFailBill, a handling plan for failed inspection quantity, in the
 * same attribute style as Bill_SelfMadeQCBillEntity. Per the table description, one inspection
 * detail may own several such rows. The FailType description gives 0 for reject and 1 for
 * concession. The Refer and Reach columns each have a Float twin.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.SelfMade
{
    /// <summary>
    /// 生产质检不合格处理方案明细表
    /// 一张质检商品明细可能对应多条不合格的处理方案
    /// </summary>
	[Serializable]
    [TableMapper("Bill_SelfMadeQCFailBill", "生产质检不合格处理方案明细表 一张质检商品明细可能对应多条不合格的处理方案")]
    public class Bill_SelfMadeQCFailBillEntity
    {
        /// <summary>
        /// The empty constructor leaves FailType at 0 and IsBillRefer false, so a new row reads as
        /// reject-type and unreferenced until these are set.
        /// </summary>
        public Bill_SelfMadeQCFailBillEntity()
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
		/// Billid is BIGINT/long, wider than the INT identity ID used for rows here and in
		/// Bill_SelfMadeQCBillEntity, so any int ID fits in it without loss.
		/// </summary>
		[ColumnMapper(ColumnName="Billid" ,  ColumnDataType = "BIGINT", ColumnDescription="质检明细ID")]
		public long  Billid{get;set;}
		/// <summary>
		/// ID is the only column flagged IsPrimaryKey and IsIdentity, so rows are keyed by ID
		/// rather than by BillNumberId or Billid.
		/// </summary>
		[ColumnMapper(ColumnName="ID" ,  ColumnDataType = "INT",IsPrimaryKey=true,IsIdentity=true, ColumnDescription="自增ID")]
		public int  ID{get;set;}
        /// <summary>
		/// 数量
		/// </summary>
		[ColumnMapper(ColumnName="Qty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="处理数量")]
		public decimal  Qty{get;set;}
        /// <summary>
		/// 辅助单位  
		/// </summary>
		[ColumnMapper(ColumnName="FloatUID" ,  ColumnDataType = "INT", ColumnDescription="浮动换算单位")]
		public int  FloatUID{get;set;}
        /// <summary>
		/// 辅助计量单位数量
		/// </summary>
		[ColumnMapper(ColumnName="FloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="处理浮动数量")]
		public decimal  FloatQty{get;set;}
        /// <summary>
		/// 计量换算比率
		/// </summary>
		[ColumnMapper(ColumnName="FloatUnitRate" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="数量基本单位浮动换算率")]
		public decimal  FloatUnitRate{get;set;}
        /// <summary>
		/// 辅助单位名称和比率  
		/// </summary>
		[ColumnMapper(ColumnName="FloatUnitMsg" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  FloatUnitMsg{get;set;}
        /// <summary>
		/// 拒收、让步接收
		/// </summary>
		[ColumnMapper(ColumnName="FailType" ,  ColumnDataType = "INT", ColumnDescription="处理方式 0=拒收，1=让步接收")]
		public int  FailType{get;set;}
        /// <summary>
		/// 折扣
		/// </summary>
		[ColumnMapper(ColumnName="Discount" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="折扣")]
		public decimal  Discount{get;set;}
        /// <summary>
		/// 不合格原因
		/// </summary>
		[ColumnMapper(ColumnName="FailResult" ,  ColumnDataType = "NVARCHAR(2000)", ColumnDescription="不合格原因")]
		public string  FailResult{get;set;}
		/// <summary>
		/// Remarks allows 600 characters, fewer than FailResult's 2000, so a 700-character note
		/// fits only in FailResult.
		/// </summary>
		[ColumnMapper(ColumnName="Remarks" ,  ColumnDataType = "NVARCHAR(600)", ColumnDescription="备注")]
		public string  Remarks{get;set;}
        /// <summary>
		/// 草稿数量
		/// </summary>
		[ColumnMapper(ColumnName="ReferQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的草稿数量")]
		public decimal  ReferQty{get;set;}
        /// <summary>
		/// 入库数量
		/// </summary>
		[ColumnMapper(ColumnName="ReachQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的过账数量")]
		public decimal  ReachQty{get;set;}
        /// <summary>
		/// 草稿浮动数量
		/// </summary>
		[ColumnMapper(ColumnName="ReferFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的草稿浮动数量")]
		public decimal  ReferFloatQty{get;set;}
        /// <summary>
		/// 浮动入库数量
		/// </summary>
		[ColumnMapper(ColumnName="ReachFloatQty" ,  ColumnDataType = "NUMERIC(28,8)", ColumnDescription="完工入库引用的的过账浮动数量")]
		public decimal  ReachFloatQty{get;set;}
		/// <summary>
		/// ShowOrder has no description and defaults to 0, so rows that are never given an order
		/// share the same value.
		/// </summary>
		[ColumnMapper(ColumnName="ShowOrder" ,  ColumnDataType = "INT")]
		public int  ShowOrder{get;set;}
		/// <summary>
		/// RelativeRowID is free text of up to 200 characters and stays null on a new entity.
		/// </summary>
		[ColumnMapper(ColumnName="RelativeRowID" ,  ColumnDataType = "NVARCHAR(200)", ColumnDescription="关联ID")]
		public string  RelativeRowID{get;set;}
        /// <summary>
		/// 如果此行被完工入库单或拒收引用，则=True
		/// </summary>
		[ColumnMapper(ColumnName="IsBillRefer" ,  ColumnDataType = "BIT", ColumnDescription="是否被下游单据引用，完工入库、拒收")]
		public bool  IsBillRefer{get;set;}
    }
}

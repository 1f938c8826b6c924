using AutoMapper;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary> 自制盘点单Index实体 </summary>
     [TableMapper("Bill_SelfMadeStockCheckIndex")]
     [Serializable]
     public class Bill_SelfMadeStockCheckIndex_Entity : IBillIndexEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeStockCheckIndex_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单号</summary>
         public string BillCode { get; set; }
         ///<summary>日期</summary>
         public DateTime BillDate { get; set; } = DateTime.Now;
         ///<summary>时间</summary>
         public DateTime BillTime { get; set; } = DateTime.Now;
         ///<summary>创建日期</summary>
         public DateTime CreateDate { get; set; } = DateTime.Now;
         ///<summary>供应商</summary>
         public int SID { get; set; }
         ///<summary>人员</summary>
         public int EID { get; set; }
         ///<summary>工作组</summary>
         public int WID { get; set; }
         ///<summary>摘要</summary>
         public string Explain { get; set; }
         ///<summary>备注</summary>
         public string Comment { get; set; }
         ///<summary>是否审核</summary>
         public int IfAudit { get; set; }
         ///<summary>导入类型</summary>
         public int ImportType { get; set; }
         ///<summary>制单人</summary>
         public int Maker { get; set; }
         ///<summary>修改人</summary>
         public int Reviser { get; set; }
         ///<summary>最后修改时间</summary>
         public DateTime? LastUpdateTime { get; set; }
         ///<summary>是否草稿</summary>
         public bool Draft { get; set; }
         ///<summary>是否序列号盘点</summary>
         public bool IfSerialCheck { get; set; }
         ///<summary>是否结束</summary>
         public int IsDone { get; set; }
         ///<summary>库存数量过账时间</summary>
         public DateTime? StockQtyEndDate { get; set; }
         ///<summary>影像数量</summary>
         public int WithFile { get; set; }
         #endregion

         #region Loading
         ///<summary>是否刷新库存序列号</summary>
         [IgnoreColumn]   public bool IfRefreshStockSerial { get; set; } = false;
         ///<summary>明细</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeStockCheckBill_Entity> Details { get; set; }
         ///<summary>头部自定义项</summary>
         [IgnoreColumn]   public UserDefineBillIndexEntity UserDefineIndex { get; set; }
         ///<summary>明细自定义项</summary>
         [IgnoreColumn]   public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
         #endregion

         #region 运行时
         ///<summary>租户Id</summary>
         [IgnoreColumn]   public int TenantId { get; set; }
         ///<summary>当前操作人</summary>
         [IgnoreColumn]   public int CurrentEID { get; set; }
         #endregion
     }
}

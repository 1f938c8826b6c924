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
     /// <summary> 报工实体 </summary>
     [TableMapper("Bill_SelfMadeHandOverIndex")]
     [Serializable]
     public class Bill_SelfMadeHandOverIndex_Entity : IBillIndexEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeHandOverIndex_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]  public long BillNumberID { get; set; }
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
         ///<summary>部门</summary>
         public int DID { get; set; }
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
         ///<summary>审核人</summary>
         public int Auditor { get; set; }
         ///<summary>审核时间</summary>
         public DateTime? AuditTime { get; set; }
         ///<summary>导入类型</summary>
         public int ImportType { get; set; }
         ///<summary>制单人</summary>
         public int Maker { get; set; }
         ///<summary>修改人</summary>
         public int Reviser { get; set; }
         ///<summary>最后修改时间</summary>
         public DateTime? LastUpdateTime { get; set; }
         ///<summary>是否有影像</summary>
         public bool WithFile { get; set; }
         ///<summary>移交类型= 0 生产= 1 委外</summary>
         public int HandOverType { get; set; }
         ///<summary>工票单完成数量引用</summary>
         public int IsTicketRefer { get; set; }
         #endregion

         #region Loading
         ///<summary>明细</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeHandOverBill_Entity> Details { get; set; }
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
         /// <summary>当前操作是否是生成工票</summary>
         [IgnoreColumn] public bool IfGenerate { get; set; } = false;
         /// <summary>修改派工单时，明细少的内容需要取消引用</summary>
         [IgnoreColumn] public bool IfUpdateData { get; set; } = false;
         #endregion
     }
}

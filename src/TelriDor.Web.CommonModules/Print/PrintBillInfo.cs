using Galbenia.Common;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using TelriDor.Web.BaseModules;
using Quartz;
using Newtonsoft.Json.Linq;
using Galbenia.Web.Script;
using Galbenia.Web;
using Quartz.Impl;

namespace TelriDor.Web.CommonModules.Print
{
    /// <summary>
    /// Request for printing one source bill by the given operator.
    /// </summary>
    [Serializable]
    public class BillPrinterEntity : IDto
    {
        /// <summary>
        /// 源单编号(采购单/销售单)
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 源单类型(采购单/销售单)
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 操作员编号Id
        /// </summary>
        public int OpertorId { get; set; }

        /// <summary>
        /// 是否打印草稿
        /// </summary>
        public int Draft { get; set; }
    }


    /// <summary>
    /// Print settings and bill data returned for one source bill.
    /// </summary>
    [Serializable]
    public class BillPrinterOutEntity : IDto
    {
        /// <summary>
        /// 源单编号(采购单/销售单)
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 源单类型(采购单/销售单)
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 是否加密
        /// </summary>
        public bool IsPwd { get; set; }
        /// <summary>
        /// 实例打印配置
        /// </summary>
        public AllowPrinterType AllowPrinter { get; set; }
        /// <summary>
        /// 保存之后 提示打印一下吗？
        /// </summary>
        public bool SaveAfterAlert { get; set; }
        /// <summary>
        /// 单据信息
        /// </summary>
        public IHashObject BillInfo { get; set; }
        /// <summary>
        /// 打印次数 [默认值：999999999]
        /// </summary>
        public int PrintCount { get; set; } = 999999999;

    }

    /// <summary>
    /// Auditor name and time of a bill audit; AudtingTime keeps its spelling as the serialized
    /// name.
    /// </summary>
    [Serializable]
    public class Bill_AuditingEventModel : IEntity
    {
        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditName { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime AudtingTime { get; set; }
    }
}

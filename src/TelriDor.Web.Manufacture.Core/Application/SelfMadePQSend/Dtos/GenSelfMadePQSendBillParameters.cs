using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos
{
    /// <summary>
    /// Serializable so it can be passed and stored as a whole, together with its detail list.
    /// </summary>
    [Serializable]
    public class GenSelfMadePQSendBillInput
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 1：生成 2：反向
        /// </summary>
        public int GenType { get; set; }
        /// <summary>
        /// 已审核
        /// </summary>
        public int GenBillIsPass { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public string GenScope { get; set; }
        /// <summary>
        /// GridCount is passed through as it stands.
        /// </summary>
        public int GridCount { get; set; }
        /// <summary>
        /// 是否记录引用关系
        /// </summary>
        public bool Record { get; set; }
        /// <summary>
        /// 线仓仓库
        /// </summary>
        public int WID { get; set; }

        public string WFullName { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        ///部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// Each detail row identifies one source bill by its unique id, its header id, its type and
        /// its code.
        /// </summary>
        public List<GenSelfMadePQSendBillDetail> Details { get; set; }
    }

    /// <summary>
    ///作业单详细信息属性列表
    /// </summary>
    [Serializable]
    public class GenSelfMadePQSendBillDetail
    {
        /// <summary>
        /// BillNumberID is the unique bill id. ID is the header's auto number. Together with
        /// FailType they locate the source row.
        /// </summary>
        public long BillNumberID { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FailType { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FailBillID { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public string BillCode { get; set; }
    }
}

using System;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据索引属性(即单据基础字段)协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillIndexAgreeOn : IAgreeOn
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        string BillDate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        BillType BillType { get; set; }

        /// <summary>
        ///单据编号(主键)
        /// </summary>
        long BillNumberID { get; set; }

        /// <summary>
        /// 制单者Eid
        /// </summary>
        int Maker { get; set; }

        /// <summary>
        /// 制单者名称
        /// </summary>
        string MakerName { get; set; }

        /// <summary>
        /// 草稿标记
        /// </summary>
        bool Draft { get; set; }

        /// <summary>
        /// 修改者Eid
        /// </summary>
        int Reviser { get; set; }

        /// <summary>
        /// 修改者名称
        /// </summary>
        string ReviserName { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        DateTime CreateDate { get; set; }
    }
}

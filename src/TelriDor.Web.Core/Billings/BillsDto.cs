using AutoMapper;
using Galbenia;
using TelriDor.Web.Models;
using System;
using TelriDor.Web.FrameWorks.Dtos;
namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 单据新增或保存的时候提交的dto
    /// </summary>
    [Serializable]
    public abstract class BillInputDto : BillEntityDto, IBillEntityDto
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 是否已经生成单据编号
        /// </summary>
        public bool IfGenerate { get; set; }
        /// <summary>
        /// 是否全部修改
        /// </summary>
        public bool IsAllModify { get; set; } = false;
        /// <summary>
        /// 是否修改了核心数据呢
        /// </summary>
        public bool IsCoreDataModify { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public object AllModifyInput { get; set; }
        /// <summary>
        /// 业务员EID
        /// </summary>
        public int AllModifyEID { get; set; }

    }

    /// <summary>
    /// This BillType hides the int BillType of the base class, so the value read depends on the
    /// static type used.
    /// </summary>
    [Serializable]
    public class LoadBillInputDto : LoadBillBaseDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
    }

    [Serializable]
    public class LoadBillBaseDto : ILoadBillDto
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
    }

    [Serializable]
    public class ApiPassBillInput : BillInputDto
    {

        /// <summary>
        /// PostTime defaults to the server's local time when the object is created, not when the
        /// bill is posted.
        /// </summary>
        public DateTime PostTime { get; set; } = DateTime.Now;

        public int Poster { get; set; } = 0;

        public int SID { get; set; } = 0;
    }
}

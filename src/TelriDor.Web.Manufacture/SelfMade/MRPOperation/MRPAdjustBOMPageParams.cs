using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    #region 页面参数类
    /// <summary>
    /// 页面上下文参数类
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MRPAdjustBOMPageParams : PageBaseParams
    {
        /// <summary>
        /// 1.新增下级物料 2.修改物料
        /// </summary>
        public int OperateType { get; set; } = 1;
        /// <summary>
        /// 父项pid
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 父项物料fullname
        /// </summary>
        public string PFullName { get; set; }
        /// <summary>
        /// 父项物料编码
        /// </summary>
        public string PUserCode { get; set; }
        /// <summary>
        /// 物料pid
        /// </summary>
        public long MaterialPID { get; set; }
        /// <summary>
        /// 物料fullname
        /// </summary>
        public string MaterialFullName { get; set; }
        /// <summary>
        /// 物料code
        /// </summary>
        public string MaterialUserCode { get; set; }
       /// <summary>
       /// 物料单位
       /// </summary>
        public int MaterialUID { get; set; }
        /// <summary>
        /// 物料单位
        /// </summary>
        public string MaterialUnit { get; set; }
        /// <summary>
        /// 物料规格
        /// </summary>
        public string MaterialStandard { get; set; }
        /// <summary>
        /// 物料特征
        /// </summary>
        public string MaterialType { get; set; }
        /// <summary>
        /// 物料单耗
        /// </summary>
        public decimal? MaterialQty { get; set; }
        /// <summary>
        /// 物料损耗率
        /// </summary>
        public decimal? MaterialLossRate { get; set; }
        /// <summary>
        /// 物料对应业务类型
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 物料对应业务类型
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 是否启用物料自定义项
        /// </summary>
        public int IfUseMaterialItem { get; set; }
        /// <summary>
        /// 是否需要下级计算
        /// </summary>
        public bool AddChildren { get; set; }
    }
    #endregion
}

using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BillPublicService.Common.Dto.PrePrice
{
    /// <summary>
    /// 售价字段Entity
    /// </summary>
    [Serializable]
    public class PriceNameEntity : IEntity, IModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 售价字段名
        /// </summary>
        public string FiledName { get; set; }

        /// <summary>
        /// 系统售价名称
        /// </summary>
        public string DefaultName { get; set; }

        /// <summary>
        /// 自定义名称
        /// </summary>
        public string SetName { get; set; }

        /// <summary>
        /// 权限值
        /// </summary>
        public int LimitValue { get; set; }
    }

    /// <summary>
    /// 售价字段(销售)
    /// </summary>
    public class PriceNameDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 售价字段名
        /// </summary>
        public string FiledName { get; set; }

        /// <summary>
        /// 系统售价名称 
        /// </summary>
        public string DefaultName { get; set; }

        /// <summary>
        /// 门店自定义售价名称
        /// </summary>
        public string SetName { get; set; }

        /// <summary>
        /// 权限是否显示
        /// </summary>
        public OperatorLimit LimitValue { get; set; }
    }
}

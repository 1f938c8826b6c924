using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem
{
    /// <summary>
    /// Checked by QcItemValidator before saving. IsBuy, IsSelfMade and IsSubcontract are ints here,
    /// while BatchModifyDto carries the same fields as nullable ints.
    /// </summary>
    [Validator(typeof(QcItemValidator))]
    public class SaveQcItemInput : BillEntityDto
    {
        /// <summary>
        /// Id has no summary, and PQID next to it carries the summary "ID".
        /// </summary>
        public int Id { get; set; }
        /// <summary> ID </summary>
        public int PQID { get; set; }

        /// <summary> 编码 </summary>
        public string UserCode { get; set; }

        /// <summary> 描述 </summary>
        public string FullName { get; set; }

        /// <summary> 名称 </summary>
        public string Name { get; set; }

        /// <summary> 单位全拼 </summary>
        public string PyCode { get; set; }

        /// <summary> 说明 </summary>
        public string Comment { get; set; }

        /// <summary> EID </summary>
        public int EID { get; set; }

        public int IsBuy { get; set; }

        public int IsSelfMade { get; set; }

        public int IsSubcontract { get; set; }

        /// <summary> 规定值 </summary>
        public string PQNorm { get; set; }

        /// <summary> 编码 </summary>
        public string TypeID { get; set; }

        /// <summary> 上级编码 </summary>
        public string Parid { get; set; }

        /// <summary> 层级 </summary>
        public int Level { get; set; }

        /// <summary> 明细序号 </summary>
        public int Sonnum { get; set; }

        /// <summary> 下级单位数量 </summary>
        public int Soncount { get; set; }

        /// <summary> 是否停用 </summary>
        public bool Deleted { get; set; }

        public int Imgrandom { get; set; }

        public string BaseGuid { get; set; }

        public int ShowOrder { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public CustomValueEntity CustomData { get; set; }

        /// <summary>
        /// 同步标志
        /// </summary>
        public int ImportType { get; set; }
    }
}

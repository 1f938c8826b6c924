/*
 * Carries one batch-edit request: the target field by name, display text and new value, the ids to
 * change as a single string in Pqids, and optional flags. The CreateMapTo attribute maps it onto
 * BatchModifyEntity.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem
{
    [CreateMapTo(typeof(BatchModifyEntity))]
    public class BatchModifyDto : IDto,IModel
    {

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 批量编辑ID
        /// </summary>
        public string Pqids { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 字段Text
        /// </summary>
        public string FieldText { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string FieldValue { get; set; }

        /// <summary>
        /// 是否添加前缀
        /// </summary>
        public bool IsPrefix { get; set; }

        /// <summary>
        /// 规格名
        /// </summary>
        public string PqNorm { get; set; }

        /// <summary>
        /// EID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// SID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// These six flags are nullable, so a request can leave any of them out as null instead of
        /// sending 0. IsBuySet, IsSelfMadeSet and IsSubcontractSet are separate properties from
        /// IsBuy, IsSelfMade and IsSubcontract.
        /// </summary>
        public int? IsBuy { get; set; }
        public int? IsSelfMade { get; set; }
        public int? IsSubcontract { get; set; }
        public int? IsBuySet { get; set; }
        public int? IsSelfMadeSet { get; set; }
        public int? IsSubcontractSet { get; set; }

        public string Comment { get; set; }

    }
}

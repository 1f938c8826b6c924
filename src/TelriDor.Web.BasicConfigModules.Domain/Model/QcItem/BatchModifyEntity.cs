/*
 * Carries one batch edit request as plain properties: target IDs, a field name with its text and
 * value, and optional flag values, with no parsing or checks.
 */
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.QcItem
{
    public class BatchModifyEntity : IEntity
    {
 

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// This is one string rather than a list, so splitting it into IDs happens wherever it is
        /// read.
        /// </summary>
        public string Pqids { get; set; }

        public string FieldName { get; set; }

        public string FieldText { get; set; }
        public string FieldValue { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// 是否前缀
        /// </summary>
        public bool IsPrefix { get; set; }

        /// <summary>
        /// 采购
        /// </summary>
        public int? IsBuy { get; set; }

        public int? IsSelfMade { get; set; }

        public int? IsSubcontract { get; set; }

        /// <summary>
        /// 采购
        /// </summary>
        public int? IsBuySet { get; set; }

        /// <summary>
        /// Each *Set value is a nullable int like its matching flag, so null stays distinct from 0
        /// in both.
        /// </summary>
        public int? IsSelfMadeSet { get; set; }

        public int? IsSubcontractSet { get; set; }

         public string EID{ get; set; }

        /// <summary>
         /// 工艺提示
        /// </summary>
         public int? SID { get; set; }

         public string PqNorm{ get; set; }

    }
}

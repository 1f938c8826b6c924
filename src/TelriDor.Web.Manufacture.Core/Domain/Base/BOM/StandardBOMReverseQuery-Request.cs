/*
 * Data shapes for a BOM query keyed by material. The parameters name an active type, a BOM and a
 * material PID. Each result row describes one material with its code, name, specs and unit. Each
 * row also carries its own ID and PID, plus ParID and ParPID pointing at a parent row.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBOMReverseQueryModel : StandardBOMReverseQueryEntity
    {
        /// <summary>
        /// 产品围绕
        /// </summary>
        public System.Data.DataTable PtypeItems { get; set; }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBOMReverseQueryEntity
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string PFName { get; set; }
        /// <summary>
        /// 规格描述
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string ModelType { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public string Unitfullname { get; set; }
        /// <summary>
        /// Bom单据
        /// </summary>
        public int BomID { get; set; }
        /// <summary>
        /// PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 父节点PID
        /// </summary>
        public int ParPID { get; set; }

        /// <summary>
        /// Row identity paired with ParID, kept separate from the material identity in PID and
        /// ParPID.
        /// </summary>
        public int ID { get; set; }
        public int ParID { get; set; }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBOMReverseQueryParams : PageBaseParams
    {
        public int ActiveType { get; set; }
        public int BomID { get; set; }
        public int PID { get; set; }
    }
}

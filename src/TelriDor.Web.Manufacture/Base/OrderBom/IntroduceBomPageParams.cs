/*
 * Carries the filter values that both the BOM list source and the tree source read, serialized
 * with lower-case keys. By default it asks for audited data with any attachment state, with empty
 * Pid and Comment.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class IntroduceBomPageParams : IPageParams
    {
        public int IfAudit { get; set; } = 1;   //数据分类 1.审核数据，0.未审核数据
        /// <summary>
        /// The list source trims outer commas from it; the tree source passes it unchanged.
        /// </summary>
        public string Pid { get; set; } = string.Empty;//基础数据类别
        public string BomCode { get; set; }//BOM编号
        public string BomName { get; set; }//BOM名称
        public string TypeId { get; set; }//类别
        public string BomVersion { get; set; }//版本
        public string Comment { get; set; } = string.Empty;   //备注

        public int IfAttachFiles { get; set; } = -1;   //是否有附件 -1.所有，1.有附件，0.无附件
        public string Maker { get; set; }//录入人员
    }
}

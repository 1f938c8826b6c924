using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Base.Combination.Dto
{
    /// <summary>
    /// Mapped from CombinationProductSetOutputEntity through the mapper; property names must keep
    /// matching the entity or the values stay at their defaults. Keys are sent in lower case to the
    /// client.
    /// </summary>
    [CreateMapFromAttribute(true, typeof(CombinationProductSetOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CombinationProductSetOutput
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public int CombinModelID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int CombinPID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 操作员名称
        /// </summary>
        public string EFullName{ get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 核算价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// Unit name of the combination product, carried as text rather than as a unit ID.
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 子表
        /// </summary>
        public List<CombinationProductSetDetailOutput> Details { get; set; }
    }
}

/*
 * Request DTO for loading a bill's account rows: the bill type and number pick the stored rows,
 * and AId picks the single-account fallback row.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    /// <summary>
    /// 查询多账户数据
    /// </summary>
    public class MultipleAccountQueryParams : IDto
    {
        public int BillType { get; set; }
        /// <summary>
        /// Defaults to 0, which names no saved bill.
        /// </summary>
        public long BillnumberId { get; set; } = default(int);
        /// <summary>
        /// false:除参照外(中性单利差、利息单),查新增保存时多账户使用;true:参照时使用
        /// </summary>
        public int IfMulAccount { get; set; }
        /// <summary>
        /// 账户id:除中性单利差、利息单外单账户使用
        /// </summary>
        public int AId { get; set; }
    }
}

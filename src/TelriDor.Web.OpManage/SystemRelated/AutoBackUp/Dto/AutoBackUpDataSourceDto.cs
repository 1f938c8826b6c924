/*
 * Wrapper that carries a database query result as an IHashObjectList in its list property.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto
{
    public class AutoBackUpDataSourceDto
    {
        /// <summary>
        /// 数据表
        /// </summary>
        public IHashObjectList list { get; set; }

    }
}

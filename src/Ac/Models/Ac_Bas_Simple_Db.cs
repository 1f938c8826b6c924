/*
 * Maps a simple base record to Ac_Bas_Simple. Type separates the kinds of record stored in this
 * one table, and each record has a code, name, alias, pinyin initials, stop flag and comment.
 */
using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计公共简单基础资料
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Simple")]
    public class Ac_Bas_Simple_Db : BasicsDb  
    {
        /// <summary>
        /// 实体类构造方法
        /// </summary>
        public Ac_Bas_Simple_Db()
        {
            // ModifyDate is inherited from BasicsDb; a new record starts with no modification
            // time.
            this.ModifyDate = null;
            // Strings start empty rather than null, so inserting a fresh entity writes empty text.
            this.UserCode = string.Empty;
            this.FullName = string.Empty;
            this.Name = string.Empty;
            this.PyCode = string.Empty;
            this.Comment = string.Empty;
        }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 别名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 首拼
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 停用
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}

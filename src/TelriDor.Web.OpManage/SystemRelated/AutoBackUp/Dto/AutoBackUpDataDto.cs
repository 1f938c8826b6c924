/*
 * Form data for a new backup plan, which the create page copies field by field onto BackUpJob.
 * Data annotations mark the name, the database list and the folder as required. Ext defaults to
 * bak when no value is posted.
 */
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto
{
    public class AutoBackUpDataDto
    {
        /// <summary>
        /// 作业名称
        /// </summary>
        [Required(ErrorMessage = "作业名称不能为空！")]
        public string jobName { get; set; }

        /// <summary>
        /// 数据库名称
        /// </summary>
        [Required(ErrorMessage = "数据库名称不能为空！")]
        public string dbs { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        [Required(ErrorMessage = "路径不能为空！")]
        public string path { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// 小时
        /// </summary>
        public int H { get; set; }

        /// <summary>
        /// 分钟
        /// </summary>
        public int M { get; set; }

        /// <summary>
        /// 秒
        /// </summary>
        public int S { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        [Required(ErrorMessage = "路径不能为空！")]
        public int N { get; set; }

        /// <summary>
        /// 是否创建文件夹
        /// </summary>
        public int IsCrtDir { get; set; }

        /// <summary>
        /// 是否自动删除过期备份
        /// </summary>
        public int IsDel { get; set; }

        /// <summary>
        /// The constructor is the only place a default is set; H, M, S, N, IsCrtDir and IsDel start
        /// at 0.
        /// </summary>
        public AutoBackUpDataDto(){
            // A posted Ext value replaces this default.
            this.Ext = "bak";
            
        }
        
    }
}

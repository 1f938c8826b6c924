
/*
 * Carries one common comment or explanation entry between the list page, the edit page and the
 * service: the row ID, code and text, plus OpType and NType, which the service passes on to the
 * database and uses to choose the table.
 */
namespace TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos
{
    /// <summary>
    /// 常用说明/摘要
    /// </summary>
    public class ExpAndCommentDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string ID
        {
            get;
            set;
        }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode
        {
            get;
            set;
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public string OpType
        {
            get;
            set;
        }

        /// <summary>
        /// 类型
        /// </summary>
        public string NType
        {
            get;
            set;
        }

    }
}

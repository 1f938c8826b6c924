using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    /// <summary>
    /// 员工档案页面参数
    /// </summary>
    [Serializable]
    public class ETypeEditPageParams : PageBaseParams
    {
        /// <summary>
        /// Type
        /// </summary>
        public int Type
        {
            // Type and CopyType are plain ints; the code here sets no range for them.
            get;
            set;
        }

        /// <summary>
        /// Type
        /// </summary>
        public int CopyType
        {
            get;
            set;
        }

        /// <summary>
        /// id
        /// </summary>
        public int Id
        {
              get;
            set;
        }

        /// <summary>
        /// typeid
        /// </summary>
        public string ParentTypeId
        {
            get;
            set;
        }
        ///<summary>
        /// 用户编码
        /// </summary> 
        public string UserCode
        {
            get;
            set;
        }

        /// <summary>
        /// 复制记录ID
        /// </summary>
        public int CopyEid
        {
            // The id of the record to copy from, with no default value.
            get;
            set;
        }

        /// <summary>
        /// typeid
        /// </summary>
        public string typeid
        {
            get;
            set;
        }

        /// <summary>
        /// eid
        /// </summary>
        public int eid
        {
              get;
            set;
        }

        /// <summary>
        /// 页面ID
        /// </summary>
        public string PageId
        {
            get;
            set;
        }

        /// <summary>
        /// 排序名称
        /// </summary>
        public string Sort
        {
            get;
            set;
        }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string Order
        {
            get;
            set;
        }

        /// <summary>
        /// 上一条编码
        /// </summary>
        public int PreEid { get; set; } = -1;

        /// <summary>
        /// 下一条编码
        /// </summary>
        public int NextEid { get; set; } = -1;

        /// <summary>
        /// 第一条编码
        /// </summary>
        public int FirstEid { get; set; } = -1;

        /// <summary>
        /// 最后一条编码
        /// </summary>
        public int LastEid { get; set; } = -1;


        /// <summary>
        ///位置
        /// </summary>
        public string FromPage { get; set; } = "";

        /// <summary>
        /// 行树
        /// </summary>
        public int RowNum { get; set; }= -1;

    }
}

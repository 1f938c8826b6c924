using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences
{
    /// <summary>
    /// 页面参数
    /// </summary>
    [Serializable]
    public class QcItemEditPageParams : PageBaseParams
    {
        /// <summary>
        /// 0 新增，1 修改
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 0 不复制，1 新增并复制，2 复制并新增
        /// </summary>
        public int CopyType { get; set; }

        /// <summary>
        /// 品检项目id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 品检项目pqid
        /// </summary>
        public int PQId { get; set; }

        /// <summary>
        /// 父级分类分类
        /// </summary>
        public string ParentTypeId { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 复制品检项目ID
        /// </summary>
        public int CopyPQID { get; set; }

        /// <summary>
        /// typeId
        /// </summary>
        public string typeid { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }

        /// <summary>
        /// 购进？
        /// </summary>
        public int isbuy { get; set; }

        /// <summary>
        /// 自制？
        /// </summary>
        public int isselfmade { get; set; }

        /// <summary>
        /// 委外？
        /// </summary>
        public int issubcontract { get; set; }

        /// <summary>
        /// 操作员id
        /// </summary>
        public int eid { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string pqnorm { get; set; }

        /// <summary>
        ///  是否停用
        /// </summary>
        public int Ifdelete { get; set; }

        /// <summary>
        /// 用来判断来自哪个页面
        /// </summary>
        public string FromPage { get; set; } = "";
        #region data 分公司产品总代特有属性
        /// <summary>
        /// Grid state sent by the client so the edit page can return to the same list position.
        /// </summary>
        public string PageId { get; set; }
        public string Sort { get; set; }
        public string Order { get; set; }
        /// <summary>
        /// Row index of the current record within rows, used to step between records.
        /// </summary>
        public int __rowIndex { get; set; }
        /// <summary>
        /// Ids of the listed rows with their grid positions, letting the edit page move to the
        /// previous or next item.
        /// </summary>
        public List<QCItemsList> rows { get; set; }

        [Serializable]
        public class QCItemsList
        {
            public int PQId { get; set; }

            public int __rowIndex { get; set; }
        }
        #endregion
    }
}

/*
 * Holds the filters for the procedure list page; ProcedureDataProvider.Query sends each of these
 * fields as a parameter.
 */
using System;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.Manufacture.Core.Domain.Base.Procedure
{
    [Serializable]
    public class ProcedurePageParam : PageBaseParams
    {
        /// <summary>
        /// 是否处暂停
        /// </summary>
        public bool isline { get; set; }

        public string PageId { get; set; }



        /// <summary>
        /// This is nullable, and Query does not send it, so it is not part of the list filter.
        /// </summary>
        public int? ProcedureId { get; set; }

        public int Type { get; set; }

        public string ParID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }
        /// <summary>
        /// 是否删除 1 表示未删除 0 表示删除  -1表示根本不传
        /// </summary>
        public int Deleted { get; set; } = -1;

        /// <summary>
        /// The ID filters are strings, so they reach the query text as entered.
        /// </summary>
        public string WorkGroupID { get; set; }

        public string EquipmentID { get; set; }

        public string WID { get; set; }

        public string Remarks { get; set; }

        public string PyCode { get; set; }

        /// <summary>
        /// 汉语
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否展示标签
        /// </summary>
        public bool ShowPath { get; set; }
    }
}

/*
 * Holds a bill type marked Required and three lists of DiyColumnDetail column settings, for the
 * product grid, the secondary product grid and the material grid.
 */
using TelriDor.Web.Core.Operator.Common;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.DataValidate.SysManage.BillConfigurations
{
    /// <summary>
    /// Nothing in this class initialises the lists, so any list the request does not bind stays
    /// null.
    /// </summary>
    public class DiyBomColumnConfigEntity
    {
        /// <summary>
        /// 193803
        /// </summary>
        [Required(ErrorMessage = "单据类型不能为空！")]
        public int BillType { get; set; }

        /// <summary>
        /// 表头
        /// </summary>
        public List<DiyColumnDetail> GridProduct { get; set; }

        /// <summary>
        /// 表头
        /// </summary>
        public List<DiyColumnDetail> GridViceProduct { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<DiyColumnDetail> GridMaterial { get; set; }
    }
}

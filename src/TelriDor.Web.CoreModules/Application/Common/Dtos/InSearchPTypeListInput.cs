/*
 * Holds the lookup inputs for a search, with ids, names and an input price.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// Unlike the other DTOs here, this class carries no EntityClass attribute, so LowerCaseKey
    /// keying does not apply to it.
    /// </summary>
    public class InSearchPTypeListInput
    {
        public int PID { get; set; }

        public int KID { get; set; }
        public string KFullname { get; set; }

        public int CargoID { get; set; }
        public string CargoFullname { get; set; }


        public int UID { get; set; }

        public int MUID { get; set; }
        /// <summary>
        /// 分配仓库编号
        /// </summary>
        public int AssignKid { get; set; } = 0;

        /// <summary>
        /// 必须返回(Input)分配仓库名称
        /// </summary>
        public string AssignKfullname { get; set; } = "";
        /// <summary>
        /// The Assign fields default to 0 or empty, while KFullname and CargoFullname have no
        /// initializer and start null.
        /// </summary>
        public int AssignCargoid { get; set; } = 0;

        /// <summary>
        /// 必须返回(Input)分配仓库货位
        /// </summary>
        public string AssignCargofullname { get; set; } = "";

        public decimal InputPrice { get; set; }

        public int ItemTypeid { get; set; }
    }
}

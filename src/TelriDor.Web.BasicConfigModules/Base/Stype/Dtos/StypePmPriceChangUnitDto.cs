/*
 * Carries a product id, a Stype id, a unit id and an operator id for changing the unit used for
 * one product under one Stype.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;



using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core;
using TelriDor.Web.DataValidate;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.OpManage;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;

using TelriDor.Web.FrameWorks;
using TelriDor.Repository;
using TelriDor.Web.Models;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    /// <summary>
    /// 修改业务类型商品的单位折算
    /// </summary>
    public class StypePmPriceChangUnitDto
    {
        /// <summary>
        /// OperatorId has no doc comment and no session default, unlike the Eid fields of the other
        /// Stype DTOs, so it stays 0 unless it is set.
        /// </summary>
        public int OperatorId { get;set; }
        /// <summary>
        /// 商品id
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 业务类型id
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单位id
        /// </summary>
        public int UnitId { get; set; }
    }
}

/*
 * Runs the material selector that expands a material level by level for procedure materials.
 * Initialize sets the quantity caption from the bill type and exposes the audit state and two
 * user-config flags. InitializeContext is overridden with an empty body, so this page adds no
 * context entries through that step.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Base.Selector
{
    /// <summary>
    /// 物料档案阶梯展开（工序物料）
    /// </summary>
    public class ProcedureMaterialSelector : SelectBillBaseController<ExpandMaterialSubLevelParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // This caption applies to every bill type except the self-made material return type,
            // which replaces it below.
            this.Context["qty_caption"] = "领料套数";
            if (this.pageParams.BillType == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
            {
                this.Context["qty_caption"] = "退料套数";
            }
            // 已审核
            this.Context["ispassed"] = this.pageParams.IsPassed;
            // 建议用量启用状态
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            // 自由项启动状态
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
        }
        #region 覆盖基类方法
        /// <summary>初始化基本页面信息</summary>
        protected override void InitializeContext(InitializeContextList item)
        {
        }
        #endregion
    }
}

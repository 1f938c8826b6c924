/*
 * Defines the parameter object for a stock detail condition page, and a controller whose
 * initialization copies the selected item caption from those parameters into the page context
 * under the key SinglePtypeCaption.
 */
using System;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop {
    [Serializable]
    public class ShowStockDetailConditionPageParam : PageBaseParams {
        /// <summary>
        /// 是否选择全部
        /// </summary>
        public bool IsSelectAll { get; set; }

        /// <summary>
        /// 查询所选的商品
        /// </summary>
        public string SinglePtypeCaption { get; set; }
    }

    public class ShowLineCondition : ParamsPagerController<ShowStockDetailConditionPageParam> {

        public override void Initialize() {
            // Base initialization runs before the context write. The caption is stored exactly as
            // received, so a null value stays null.
            base.Initialize();
            //将选择的商品code存储起来
            Context["SinglePtypeCaption"] = pageParams.SinglePtypeCaption;
        }
    }
}

/*
 * Defines the bill type classification page and its parameters. The selected bill types, the
 * classified bill type and its name travel as serializable page parameters. The controller itself
 * only runs the base initialization.
 */
using System;
using System.Web;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.BillTypeConfigurations
{
    /// <summary>
    /// 单据类型分类页面配置
    /// </summary>
    [Serializable]
    public class BillTypeConfigurationPageParam:PageBaseParams
    {
        /// <summary>
        /// 已选中的单据类型
        /// </summary>
        public string SelectedBillTypes { get; set; }

        /// <summary>
        /// 分类单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string BillName { get; set; }
        
    }

    /// <summary>
    /// 单据类型分类页面
    /// </summary>
    public class BillTypeConfigurations:ParamsPagerController<BillTypeConfigurationPageParam>
    {

        public override void Initialize()
        {
            // Nothing is added to the base setup, so the view gets only what the base places in
            // Context.
            base.Initialize();
            
        }

    }
}

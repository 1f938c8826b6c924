/*
 * Records which bill type a page is bound to, and reports the page as a bill page when that type
 * is positive.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 单据页配置构建
    /// </summary>
    public class BillPageConfiguration : IBillPageConfiguration, ITransientDependency
    {
        public int BillTypes { get; private set; }

        public BillPageConfiguration()
        { }
        
        /// <summary>
        /// 是否为单据页面
        /// </summary>
        public bool IsBillPage
        {
            get
            {
                return BillTypes > 0;
            }
        }

        public void Bind(int billType, Action<IBillPageConfiguration> action = null)
        {
            // Set before the callback runs so the callback sees the new BillTypes and IsBillPage.
            this.BillTypes = billType;

            if (action != null)
                action(this);
        }
    }
}

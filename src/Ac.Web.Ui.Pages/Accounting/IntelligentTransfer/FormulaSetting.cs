/*
 * Formula-setting page whose server side only runs the base page initialization.
 */
using Ac.IBusiness.Accounting;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Accounting.IntelligentTransfer
{
    /// <summary>
    /// 公式设置页面
    /// </summary>
    public class FormulaSetting : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}

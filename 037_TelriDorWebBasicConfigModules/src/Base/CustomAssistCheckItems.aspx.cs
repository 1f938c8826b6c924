using System.Web;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

using Galbenia.Web.Script;

using TelriDor.Standard;
using TelriDor.Web.CommonModules.Ajax;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	///账户辅助项自定义
	/// </summary>
	[NeedLogin]
	public class CustomAssistCheckItems : Page
	{
        /// <summary>
        /// Runs only the base login-bound setup; the context fill that follows adds no values.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeContext();
        }

        private void InitializeContext()
        {
        }    
    }
}

/*
 * Grid variant registered in the Galbenia.UI tag library whose client type name is FZDressGrid. It
 * runs DressGrid2's script setup, then adds one client event, computedColumnChange, and includes
 * src3/fzDressGrid.js. Its child Column elements are built as the Galbenia.Web.Script.Content
 * Column type.
 */
using System.Web;
using System.Xml.Serialization;
using Galbenia.Web.Script;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.Content;

namespace Galbenia.Dress
{
    public class FZDressGridTagLibrary : TagLibrary
    {
        public FZDressGridTagLibrary()
        {
            RegisterTag(typeof(FZDressGrid));
        }

        public static void Register()
        {
            Platform.GetTagLibrary("Galbenia.UI").Merge(new FZDressGridTagLibrary());
        }
    }

    [ChildType(typeof(Galbenia.Web.Script.Content.Column), TypeName = "Column")]
    public class FZDressGrid: DressGrid2       
    {
        #region 定义属性(ScriptProperties)

        protected override string GetScriptTypeName()
        {
            return "FZDressGrid";
        }
        #region ComputedColumn Value发生变化(OnComputedColumnChange)
        string onComputedColumnChange;

        /// <summary>
        /// Handler sent to the client as computedColumnChange; null when unset.
        /// </summary>
        public string OnComputedColumnChange
        {
            get { return onComputedColumnChange; }
            set { onComputedColumnChange = value; }
        }
        #endregion

        protected override void InitScript()
        {            
            // The base setup runs first, so the extra event and script include come after
            // everything it adds.
            base.InitScript();
            AddScriptEvent("computedColumnChange", OnComputedColumnChange);
            Page.RegisterScriptResourceInclude("Galbenia.Dress", "src3/fzDressGrid.js");
        }
        #endregion
    }  
}

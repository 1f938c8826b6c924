/*
 * Renders a file input that accepts several files. The accept filter is written as an HTML
 * attribute, and the button caption is passed to the client script.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 多文件选择
    /// </summary>
    public class MultiFileEdit : Input
    {
        private string _accept;
        private string _btnText;

        protected override string GetInputTypeName()
        {
            return "file";
        }

        protected override string GetCssClass()
        {
            return "MultiFileEdit";
        }

        protected override string GetScriptTypeName()
        {
            return "MultiFileEdit";
        }

        /// <summary>
        /// Writes the name, contenteditable off, the accept filter and the bare multiple attribute,
        /// then lets the base class finish rendering.
        /// </summary>
        protected override async System.Threading.Tasks.Task EndRender(HtmlTextWriter writer)
        {
            writer.WriteNameAttribute(ID);
            writer.WriteAttribute("contenteditable", "false");
            writer.WriteAttribute("accept", Accept);
            writer.Write(" multiple");
            await base.EndRender(writer);
        }

        protected override void InitScript()
        {
            base.InitScript();
            // Only the button text goes to the client script; Accept reaches the client only
            // through the HTML attribute.
            AddScriptProperty("buttonText", _btnText);
        }

        #region Common Properties
        public string Accept
        {
            get { return _accept; }
            set { _accept = value; }
        }

        public string ButtonText
        {
            get { return _btnText; }
            set { _btnText = value; }
        }
        #endregion
    }
}

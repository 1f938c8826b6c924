/*
 * Server grid control that renders as the client type bound below. InitScript sends the display
 * mode, settings and dressMode flag plus seven client event handlers, then includes dressGrid2.js.
 * When a pager is shown and the data source implements IDressGrid2PagerData, it also sends each
 * product's size list and the largest size count, which the client needs to lay out size columns.
 */
using System;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Dress
{
    [ChildType(new Type[]{typeof(Column)},TypeName = "Column")]
    public class DressGrid2 : Grid
    {
        // Together with GetScriptTypeName, this names the client-side type "Galbenia.Dress.DressGrid"
        // that this control is bound to.
        protected override string GetScriptNamespace()
        {
            return  "Galbenia.Dress";
        }

        protected override string GetScriptTypeName()
        {
            return "DressGrid";
        }

        protected override void InitScript()
        {
            // These properties are added before base.InitScript, ahead of whatever the base grid
            // adds.
            AddScriptProperty("displayMode" , displayMode);
            AddScriptProperty("gridSetting" , gridSetting);
            AddScriptProperty("dressMode", dressMode);
            base.InitScript();
            
            // Both conditions must hold; without a pager no size information is sent, even if the
            // data source could provide it.
            if (this.HasPager && this.DataSource is IDressGrid2PagerData) {
                IDressGrid2PagerData iPager = this.DataSource as IDressGrid2PagerData;
                this.AddScriptProperty("sizeInfoListCache", iPager.GetSizeInfoList());
                this.AddScriptProperty("maxSizeCount",iPager.GetMaxSizeCount());
            }
            // Each handler string is passed through unchanged under its client event name; unset
            // ones stay null.
            AddScriptEvent("standardChanging" , onStandardChanging);
            AddScriptEvent("standardMerge" , onStandardMerge);
            AddScriptEvent("masterMerge" , onMasterMerge);
            AddScriptEvent("standardMerging" , onStandardMerging);
            AddScriptEvent("masterModifyMerge" , onMasterModifyMerge);
            AddScriptEvent("masterMerging" , onMasterMerging);
            AddScriptEvent("standardSizeSort" , onStandardSizeSort);
            
            // The script include is registered on every InitScript call, whatever mode or settings
            // are in use.
            this.Page.RegisterScriptResourceInclude("Galbenia.Dress", "src2/dressGrid2.js");
        }
        // Defaults to true and is sent to the client as "dressMode".
        private bool dressMode = true;
        // True for every pager position except NoPager.
        private bool HasPager
        {
            get { return this.Pager != PagerPosition.NoPager; }
        }
        #region Property
        #region GridSetting
        private DressGrid2Settings gridSetting;
        // Assigning null throws InvalidProgramException; if the property is never set, the field
        // stays null and null is sent as "gridSetting".
        public DressGrid2Settings GridSetting
        {
            get { return gridSetting; }
            set {
                if (value == null)
                {
                    throw new InvalidProgramException("GridSetting的值不能为null");
                }
                gridSetting = value;
            }
        }
        #endregion

        #region event
        #region OnStandardChanging
        // Like the six fields below, holds the handler string sent through AddScriptEvent for the
        // matching client event.
        private string onStandardChanging;
        public string OnStandardChanging {
            get { return onStandardChanging; }
            set { onStandardChanging = value; }
        }
        #endregion
        #region OnStandardMerge
        private string onStandardMerge;
        public string OnStandardMerge {
            get { return onStandardMerge; }
            set { onStandardMerge = value; }
        }
        #endregion 
        #region OnMasterMerge
        private string onMasterMerge;
        public string OnMasterMerge {
            get { return onMasterMerge; }
            set { onMasterMerge = value; }
        }
        #endregion
        #region OnMasterModifyMerge
        private string onMasterModifyMerge;
        public string OnMasterModifyMerge {
            get { return onMasterModifyMerge; }
            set { onMasterModifyMerge = value; }
        }
        #endregion
        #region OnStandardMerging
        private string onStandardMerging;
        public string OnStandardMerging {
            get { return onStandardMerging; }
            set { onStandardMerging = value; }
        }
        #endregion
        #region OnStandardSizeSort
        private string onStandardSizeSort;
        public string OnStandardSizeSort {
            get { return onStandardSizeSort; }
            set { onStandardSizeSort = value; }
        }
        #endregion
        #region OnMasterMerging
        private string onMasterMerging;
        public string OnMasterMerging {
            get { return onMasterMerging; }
            set { onMasterMerging = value; }
        }
        #endregion
        #endregion

        #region DisplayMode
        // Starts at the enum's default value until set and is sent unchanged as "displayMode".
        private Dress2DisplayMode displayMode;
        public Dress2DisplayMode DisplayMode {
            get { return this.displayMode; }
            set { this.displayMode = value; }
        }

        #endregion

        #region DressMode
        public bool DressMode {
            get { return this.dressMode; }
            set { this.dressMode = value; }
        }

        #endregion

        #endregion

    }
}

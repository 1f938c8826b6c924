/*
 * Server-side grid control that sends its column-name settings, two display flags, optional pager
 * size data and six client handler names to a client script type, DressGrid in the Galbenia.Dress
 * namespace. DressGridTagLibrary registers the control as a tag and merges it into the shared
 * Galbenia.UI tag library. All values leave the control in InitScript, which adds them as script
 * properties and events and then registers src/dressGrid.js on the page.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using Galbenia.Web.Script;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script.UI;

namespace Galbenia.Dress
{
    public class DressGridTagLibrary : TagLibrary
    {
        public DressGridTagLibrary()
        {
            RegisterTag(typeof(DressGrid));
        }

        public static void Register()
        {
            // Adds DressGrid to the library that Platform returns for Galbenia.UI, so markup
            // resolved against that library can use the tag.
            Platform.GetTagLibrary("Galbenia.UI").Merge(new DressGridTagLibrary());
        }
    }

    /// <summary>
    /// Child elements named Column are built as Galbenia.Web.Script.UI.Column.
    /// </summary>
    [ChildType(typeof(Galbenia.Web.Script.UI.Column), TypeName = "Column")]
    public class DressGrid : Grid
    {
        #region 定义属性(ScriptProperties)
        /// <summary>
        /// Starts null; only the GridSetting setter rejects null, so until GridSetting is assigned
        /// InitScript sends null as gridSetting.
        /// </summary>
        DressGridSettings gridSetting;
        private bool dressMode =true;
        private DressDisplayMode displayMode = DressDisplayMode.Detail;
        protected override string GetScriptNamespace()
        {
            return "Galbenia.Dress";
        }

        protected override string GetScriptTypeName()
        {
            return "DressGrid";
        }

        protected override void InitScript()
        {
            AddScriptProperty("gridSetting", this.gridSetting);
            AddScriptProperty("dressMode", this.dressMode);
            // The third argument is the same Detail value the field starts with.
            AddScriptProperty("displayMode", this.displayMode,DressDisplayMode.Detail);
            base.InitScript();
            // Size data is added only when a pager is shown and the data source implements
            // IDressGridPagerData; otherwise sizeInfoListCache and maxSizeCount are not added.
            if (HasPager && DataSource is IDressGridPagerData)
            {
                IDressGridPagerData dataSource = DataSource as IDressGridPagerData;
                AddScriptProperty("sizeInfoListCache", dataSource.GetSizeInfoList());
                AddScriptProperty("maxSizeCount", dataSource.GetMaxSizeCount());
            }
            // Each client event name is paired with its handler string; handlers that were never
            // set are passed as null.
            AddScriptEvent("standardChanging", onStandardChanging);
            AddScriptEvent("standardMerge", onStandardMerge);
            AddScriptEvent("masterMerge", onMasterMerge);
            AddScriptEvent("standardMerging", onStandardMerging);
            AddScriptEvent("masterMerging", onMasterMerging);
            AddScriptEvent("standardSizeSort", onStandardSizeSort);
            Page.RegisterScriptResourceInclude("Galbenia.Dress", "src/dressGrid.js");
        }

        public DressGridSettings GridSetting
        {
            get { return gridSetting; }
            set
            {
                if (value == null)
                {
                    // Because null is refused here, GridSetting can be null only before its first
                    // assignment.
                    throw new InvalidProgramException("GridSetting的值不能为null");
                }
                gridSetting = value;
            }
        }

        private bool HasPager
        {
            // True for every Pager position except None.
            get { return Pager != PagerPosition.None; }
        }

        #region 标准机构client回调函数
        /// <summary>
        /// Each handler string below is stored as given and read only by InitScript, which sends it
        /// under the client event name without the On prefix, e.g. OnStandardMerge becomes
        /// standardMerge.
        /// </summary>
        string onStandardChanging;
        public string OnStandardChanging
        {
            get { return onStandardChanging; }
            set { onStandardChanging = value; }
        }
        string onStandardMerge;
        public string OnStandardMerge
        {
            get { return onStandardMerge; }
            set { onStandardMerge = value; }
        }
        string onMasterMerge;
        public string OnMasterMerge
        {
            get { return onMasterMerge; }
            set { onMasterMerge = value; }
        }
        string onStandardMerging;
        public string OnStandardMerging
        {
            get { return onStandardMerging; }
            set { onStandardMerging = value; }
        }
        string onStandardSizeSort;
        public string OnStandardSizeSort
        {
            get { return onStandardSizeSort; }
            set { onStandardSizeSort = value; }
        }
        string onMasterMerging;
        public string OnMasterMerging
        {
            get { return onMasterMerging; }
            set { onMasterMerging = value; }
        }
        #endregion

        /// <summary>
        /// 设置显示大明细/小明细
        /// </summary>
        public DressDisplayMode DisplayMode
        {
            get { return displayMode; }
            set { displayMode = value; }
        }

        /// <summary>
        /// 是否使用穿衣模式
        /// </summary>
        public bool DressMode
        {
            get { return dressMode; }
            set { dressMode = value; }
        }
        #endregion
    }
}

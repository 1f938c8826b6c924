/*
 * One statistics view entry of an EID. ChartViewConfig overwrites statindex with the entry's list
 * position when saving.
 */
namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class StatViewConfig
    {
        public int id { set; get; }

        public string statname { set; get; }

        public string statdisplayname { set; get; }

        public int statindex { set; get; }

        public int statvisible { set; get; }

        public int allowconfig { set; get; }

        public int eid { set; get; }
    }
}

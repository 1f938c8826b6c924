namespace Ac.Web.Ui
{
    /// <summary>
    /// A row of the about page: a setting's explanation and its value (Ac_Sys_Config Explain,
    /// ConfigValue). The constructor's parameters are named as the properties, so a query can
    /// fill it.
    /// </summary>
    [System.Serializable]
    public class AboutConfigRow<TExplain, TConfigValue>
    {
        public AboutConfigRow(TExplain Explain, TConfigValue ConfigValue)
        {
            this.Explain = Explain;
            this.ConfigValue = ConfigValue;
        }

        public TExplain Explain { get; set; }

        public TConfigValue ConfigValue { get; set; }
    }
}

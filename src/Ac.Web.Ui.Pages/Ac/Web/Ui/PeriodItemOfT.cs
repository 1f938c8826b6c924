namespace Ac.Web.Ui
{
    /// <summary>
    /// An item of a period drop-down: its key (year and two-digit month) and its text, named as
    /// the period items other pages send (id, text).
    /// </summary>
    [System.Serializable]
    public class PeriodItem<TId, TText>
    {
        public PeriodItem(TId id, TText text)
        {
            this.id = id;
            this.text = text;
        }

        public TId id { get; set; }

        public TText text { get; set; }
    }
}

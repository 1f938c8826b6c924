namespace Galbenia.Web.Script.UI.Columns
{
    /// <summary>
    /// The kind of a column added to a grid at run time. The callers write the names in two
    /// spellings (text/Text, number/Decimal, datetime/Date); each pair is one value.
    /// </summary>
    public enum GridExtensionColumnType
    {
        text = 0,
        number = 1,
        datetime = 2,
        Text = text,
        Decimal = number,
        Date = datetime
    }
}

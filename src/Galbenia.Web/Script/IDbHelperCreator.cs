namespace Galbenia.Web.Script
{
    /// <summary>
    /// Creates the DbHelper of the current request (registered by the program, read by
    /// DbHelper.GetContextDbHelper).
    /// </summary>
    public interface IDbHelperCreator
    {
        DbHelper CreateDbHelper();
    }
}

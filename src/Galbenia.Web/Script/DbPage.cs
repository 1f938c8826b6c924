namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page whose controller reads and writes the database itself, through the data contexts it
    /// opens in its own methods.
    /// </summary>
    public abstract class DbPage : Page
    {
        private DbHelper dbHelper;

        /// <summary>The helper of the current request (DbHelper.GetContextDbHelper), made on first use.</summary>
        public DbHelper DbHelper => dbHelper ??= DbHelper.GetContextDbHelper();
    }
}

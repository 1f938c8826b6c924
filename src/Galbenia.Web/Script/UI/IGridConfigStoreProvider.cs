namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Keeps the users' grid settings (the program registers it).
    /// </summary>
    public interface IGridConfigStoreProvider
    {
        GridConfigData LoadData(string gridId);

        void SaveData(string gridId, GridConfigData data);
    }
}

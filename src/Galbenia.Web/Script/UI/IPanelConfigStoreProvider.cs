namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Keeps the users' panel settings (the program registers it).
    /// </summary>
    public interface IPanelConfigStoreProvider
    {
        HashObject LoadData(string elementId);

        void SaveData(string elementId, PanelConfigStoreDto data);
    }
}

namespace Galbenia.ApplicationConfig
{
    /// <summary>
    /// Where an application's settings are read: the JSON file and its section.
    /// </summary>
    public interface IApplicationConfig
    {
        string ConfigJsonFile { get; set; }

        string ConfigSection { get; set; }
    }
}

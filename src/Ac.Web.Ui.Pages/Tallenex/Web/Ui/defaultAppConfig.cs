/*
 * Implements IApplicationConfig with two settable strings, both initialized empty rather than
 * null.
 */
using Galbenia.ApplicationConfig;
using System.Web;

namespace Tallenex.Web.Ui
{
    public class defaultAppConfig:IApplicationConfig
    {
        public string ConfigJsonFile { get; set; } = "";
        public string ConfigSection { get; set; } = "";
    }
}

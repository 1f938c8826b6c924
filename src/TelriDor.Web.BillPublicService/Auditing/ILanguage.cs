/*
 * Contract whose single Language method returns a string-to-string dictionary.
 */
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public interface ILanguage
    {
        IDictionary<string, string> Language();
    }
}

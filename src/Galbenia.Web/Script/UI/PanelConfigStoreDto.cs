using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A panel's settings as the page saves them: the fields shown in its design and in its
    /// pop-up.
    /// </summary>
    [Serializable]
    public class PanelConfigStoreDto
    {
        public List<string> Design { get; set; }
        public List<string> Popup { get; set; }
    }
}

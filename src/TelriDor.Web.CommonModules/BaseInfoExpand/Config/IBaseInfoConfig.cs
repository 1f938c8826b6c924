/*
 * Internal contract pairing a caption-building method with a property that exposes
 * field-to-caption dictionaries.
 */
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    interface IBaseInfoConfig
    {
        Dictionary<string, string> SetCaption();

        Dictionary<string, string> CaptionList { get; }
    }
}

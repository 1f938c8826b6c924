/*
 * Serves as a localizer that translates nothing. A plain lookup echoes the requested name, a
 * formatted lookup applies the arguments to the name in the current thread culture, and
 * enumeration yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galbenia.Web.Localization
{
    public class NullStringLocalizer : IStringLocalizer
    {
        public LocalizedString this[string name]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }

                // The two-argument LocalizedString constructor sets ResourceNotFound to false, so
                // the echoed name reads as found.
                return new LocalizedString(name, name);
            }
        }

        public LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }

                // Example: the name "{0} items" with the argument 3 gives "3 items"; a placeholder
                // with no matching argument makes string.Format throw.
                var value = string.Format(CultureInfo.CurrentCulture, name, arguments);
                return new LocalizedString(name, value);
            }
        }

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            return new List<LocalizedString>();
        }
    }
}

/*
 * Keeps a thread-safe registry of string localizer factories keyed by name and builds localizers
 * from it. Create finds the factory by name and passes it the options' base name, location and
 * culture. It falls back to a NullStringLocalizer when the name is not registered or the
 * ILocalizetion is null.
 */
using System.Collections.Concurrent;

namespace Galbenia.Web.Localization
{
    public class UserLocalizationFactory : IUserLocalizationFactory
    {
        private readonly ConcurrentDictionary<string, IStringLocalizerFactory> _localizerCache = new();

        public IStringLocalizerFactory Register(string stringLocalizerFactory, IStringLocalizerFactory factory)
        {
            // Both delegates return the given factory, so registering a name that is already taken
            // replaces the old entry.
            return _localizerCache.AddOrUpdate(stringLocalizerFactory, _ => factory, (k, v) => factory);
        }

        public IStringLocalizer Create(string stringLocalizerFactory, LocalizetionOptions location)
        {
            // Null options become defaults: a null base name and location, with culture zh-CN.
            location = location ?? new LocalizetionOptions();
            // A null factory name makes the dictionary throw ArgumentNullException.
            if (_localizerCache.TryGetValue(stringLocalizerFactory, out var u))
            {
                return u.Create(location.BaseName, location.Location, new CultureOptions() { Culture = location.Culture });
            }
            return new NullStringLocalizer();
        }

        public IStringLocalizer Create(ILocalizetion location)
        {
            if (location == null)
            {
                return new NullStringLocalizer();
            }
            return Create(location.LocalizerFactoryName, location.Options);
        }

        public bool Remove(string stringLocalizerFactory)
        {
            return _localizerCache.TryRemove(stringLocalizerFactory, out _);
        }

        public void Clear()
        {
            _localizerCache.Clear();
        }
    }
}

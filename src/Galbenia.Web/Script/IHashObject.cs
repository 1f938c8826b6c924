using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A row of named values (a record, a posted object, a set of parameters) read with typed
    /// conversion.
    /// </summary>
    public interface IHashObject : IDictionary<string, object>
    {
        /// <summary>
        /// The value under key, or null when the key is missing.
        /// </summary>
        new object this[string key] { get; set; }

        object GetValue(string key);

        T GetValue<T>(string key);

        T GetValue<T>(string key, T defaultValue);

        /// <summary>
        /// Puts each key and value into target (a key already there takes this value).
        /// </summary>
        void CopyTo(IDictionary<string, object> target);
    }
}

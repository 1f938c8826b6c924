#region Imports

using System;

#endregion

namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// IExporter defines the interface of objects that
    /// take Common Language Runtime (CLR) objects
    /// and export them via a JsonWriter.
    /// </summary>

    public interface IExporter
    {
        /// <summary>
        /// Type of the object that this exporter can export.
        /// </summary>

        Type InputType { get; }

        /// <summary>
        /// Export the <paramref name="value"/> CLR object via a specified
        /// <paramref name="writer"/>.
        /// </summary>

        void Export(ExportContext context, object value, JsonWriter writer);
    }
}

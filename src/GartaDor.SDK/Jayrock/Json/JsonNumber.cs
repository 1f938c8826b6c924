using System;
using System.Globalization;

namespace Jayrock.Json
{
    /// <summary>
    /// A JSON number kept as its text, read as the numeric type the caller asks for.
    /// </summary>
    [Serializable]
    public struct JsonNumber
    {
        private readonly string value;

        public JsonNumber(string value)
        {
            this.value = value;
        }

        public long ToInt64()
        {
            return long.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public int ToInt32()
        {
            return int.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public double ToDouble()
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return value;
        }
    }
}

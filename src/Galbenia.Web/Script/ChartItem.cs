using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// One series of a chart: its name and its points, in the order they were added.
    /// </summary>
    [Serializable]
    public class ChartItem
    {
        public ChartItem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public List<KeyValuePair<string, double>> Coordinates { get; } = new List<KeyValuePair<string, double>>();

        public void AddCoordinate(string x, double y)
        {
            Coordinates.Add(new KeyValuePair<string, double>(x, y));
        }
    }
}

/*
 * Pairs a ProductVersionTag with its display text. Both values are set only through the
 * constructor.
 */
using System;

namespace TelriDor.Versions
{

    [Serializable]
    public class VersionTagText
    {
        public VersionTagText(ProductVersionTag tag, string text)
        {
            Tag = tag;
            Text = text;
        }

        public ProductVersionTag Tag { get; private set; }
        public string Text { get; private set; }
    }
}

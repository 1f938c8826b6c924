/*
 * Records an encrypted content string with its start and end indexes.
 */
namespace GartaDor.SDK.Parser
{
    internal class EncryptParseItem
    {
        public string encryptContent;
        public int startIndex;
        public int endIndex;
    }
}

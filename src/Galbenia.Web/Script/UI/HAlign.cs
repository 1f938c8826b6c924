/*
 * Three horizontal positions; Left is value zero, so the default.
 */
namespace Galbenia.Web.Script.UI
{
    public enum HAlign
    {
        Left,
        Center,
        Right
    }
}

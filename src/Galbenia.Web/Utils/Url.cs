namespace Galbenia.Web.Utils
{
    /// <summary>
    /// A file or resource path written with forward slashes.
    /// </summary>
    public class Url
    {
        private readonly string path;

        public Url(string path)
        {
            this.path = (path ?? string.Empty).Replace('\\', '/');
        }

        public override string ToString()
        {
            return this.path;
        }
    }
}

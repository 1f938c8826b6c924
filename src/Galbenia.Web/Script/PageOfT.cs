/*
 * Reads a page's parameters as a T, built once from the query string.
 */
namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page whose parameters are read as a T.
    /// </summary>
    public abstract class Page<T> : Page where T : class, new()
    {
        private T typedParams;

        protected new T pageParams
        {
            get
            {
                // With no request, an empty query is converted, and a null result becomes a new T,
                // so reads never return null; setting null makes the next read convert again.
                if (this.typedParams == null)
                    this.typedParams = base.pageParams.ConvertToType<T>(this.Request?.QueryString ?? new System.Collections.Specialized.NameValueCollection()) ?? new T();
                return this.typedParams;
            }
            set { this.typedParams = value; }
        }
    }
}

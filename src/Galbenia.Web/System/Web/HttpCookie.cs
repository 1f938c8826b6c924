/*
 * Name is fixed at construction; Value can change, but only on this object, not in the request.
 */
namespace System.Web
{
    /// <summary>
    /// 请求中的一个 Cookie
    /// </summary>
    public class HttpCookie
    {
        public HttpCookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }
}

using Microsoft.AspNetCore.Http.Extensions;

namespace System.Web
{
    /// <summary>
    /// Members of the old ASP.NET HttpRequest that callers read on the ASP.NET Core request.
    /// </summary>
    public static class HttpRequestExtensions
    {
        extension(Microsoft.AspNetCore.Http.HttpRequest request)
        {
            /// <summary>
            /// The whole URL of the request, as the browser sent it.
            /// </summary>
            public Uri Url => new Uri(request.GetDisplayUrl());
        }
    }
}

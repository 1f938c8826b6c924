namespace System.Web
{
    /// <summary>
    /// Members of the old ASP.NET HttpResponse that callers use on the ASP.NET Core response
    /// (BinaryContent.Response); each goes through the HttpResponse wrapper.
    /// </summary>
    public static class HttpResponseExtensions
    {
        extension(Microsoft.AspNetCore.Http.HttpResponse response)
        {
            public Text.Encoding ContentEncoding
            {
                get => new HttpResponse(response).ContentEncoding;
                set => new HttpResponse(response).ContentEncoding = value;
            }

            public void Clear() => new HttpResponse(response).Clear();

            public void Write(string text) => new HttpResponse(response).Write(text);
        }
    }
}

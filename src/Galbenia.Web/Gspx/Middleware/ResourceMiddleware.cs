/*
 * Serves bundled resources and image files as ASP.NET Core middleware; every other request goes to
 * the next delegate. GET or HEAD requests under /R.axd, and any request whose path ends in a known
 * image extension, are answered here. The requested path is normalized and resolved by the shared
 * static ResourceManager into a ResourceItem. That item has already let its ResourceType rewrite
 * the bytes and may hold a gzip copy, and it is written out raw or gzipped. Assembly items get
 * Last-Modified caching, others are sent with no-store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Themes;
using Galbenia.Web.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Galbenia.Web.Exceptions;

namespace  Galbenia.Web.Gspx.Middleware;

public class ResourceMiddleware
{
	#region Fields

	private readonly RequestDelegate _next;
	private readonly IWebHostEnvironment _env;
    /// <summary>
    /// One manager serves every middleware instance and is also exposed through the ResourceManager
    /// property, so resolved items are shared across all requests.
    /// </summary>
    private static readonly ResourceManager resourceManager = new ResourceManager();

	#endregion

    /// <summary>
    /// Runs Platform.Init once per process, before any instance is built or any static member is
    /// used.
    /// </summary>
    static ResourceMiddleware()
    {
        Platform.Init();
    }

    public ResourceMiddleware(RequestDelegate next, IWebHostEnvironment env)
    {
        _next = next;
	    _env = env;
    }

	/// <summary>
	/// The R.axd check comes first, so an R.axd request whose path ends in .png is served as an
	/// R.axd resource; requests handled here never reach the next delegate.
	/// </summary>
	public async Task InvokeAsync(HttpContext context)
	{
		// 处理 R.axd 请求
		if ( IsShouldRequestPath( context ) )
		{
			// ***** handle axd
			await ProcessRequest(context);
			return;
		}

        if (Is_image(context))
        {
            // ***** handle gspx root iamge
            await ProcessImage(context);
            return;
        }
		await _next.Invoke(context);

	}

	private bool IsShouldRequestPath(HttpContext context)

	{
        // StartsWithSegments matches /R.axd and /R.axd/x but not /R.axdx; a POST to /R.axd fails
        // here and falls through to the image check.
        return (context.Request.Path.StartsWithSegments( "/R.axd" ) &&
				(context.Request.Method == HttpMethods.Get || context.Request.Method == HttpMethods.Head));
    }
	private bool Is_image(HttpContext context)
	{
		// Lowercased so /Img/A.PNG matches; only the path is tested, never the query string, and a
		// null or empty path is not an image.
		var path = context.Request.Path.Value?.ToLower();

		if ( string.IsNullOrEmpty( path ) )
		{
			return false;
		}

		
		return new [] { ".jpg", ".jpeg", ".png", ".gif", ".webp" ,".bmp" }.Any( ext => path.EndsWith( ext ) );
		
	}



    /// <summary>Gets the instance of <seealso cref="ResourceManager"/> logically shared across all handlers.</summary>
    internal static ResourceManager ResourceManager { get; } = resourceManager;

	private bool IsReusable => true;

	private async Task ProcessImage(HttpContext context)
    {

        // A rooted path gets the application domain's friendly name as prefix, so /img/a.png
        // becomes FriendlyName + /img/a.png before normalization; images are never marked
        // never-expiring and ask for local lookup first.
        string agentPath = context.Request.Path.Value;

        if ( agentPath.StartsWith( "/" ) )
        {
            agentPath = AppDomain.CurrentDomain.FriendlyName + agentPath;
        }


        await ProcessRequest(context, ConverPath( agentPath ), false, true);
    }
    private async Task ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        // The path comes from the r query value; failing that, from the first query value,
        // unescaped once more after the query parser's own decoding.
        string url = request.Query["r"];
        if (string.IsNullOrEmpty(url))
        {
            if (request.Query.Count > 0)
                url = Uri.UnescapeDataString(request.Query.First().Value!);
        }

        if (string.IsNullOrEmpty(url))
        {
            Throw404();
        }

        try
        {
            // A non-empty v query value makes the response never expire; any failure is logged
            // with the request and session and then rethrown unchanged.
            await ProcessRequest(context, ConverPath(url), !string.IsNullOrEmpty(request.Query["v"]));
        }
        catch (Exception ex)
        {
            InternalUtils.LogError("资源请求出错", ex, request, context.Session);
            throw;
        }
    }
    internal async Task ProcessRequest(HttpContext context, string path, bool neverExpires , bool localFirst = false )
    {
        var response = context.Response;
        response.Clear();

        ResourceItem item = resourceManager.GetItem(context, path, _env, localFirst);

        
        // Stays true for non-assembly items, so their body is always sent; for assembly items it
        // turns false when the client's copy is still current.
        bool bodyNotCached = true;
        if (item.IsInAssembly)
        {
            bodyNotCached = !WebUtils.IsRequestNotModified(context, item.LastModifiedTime);
            if (bodyNotCached)
                WebUtils.SetCacheLastModified(context, item.LastModifiedTime, neverExpires);
        }
        else
        {
            context.Response.Headers["Cache-Control"] = "no-store";

        }

        if (item.ResourceProcessor != null)
        {
            // The processor runs on every request, including ones whose body is skipped, and
            // before the content type and body are written.
            item.ResourceProcessor.Process(context, path);
        }
        if (bodyNotCached)
        {
            response.ContentType = item.ContentType;
            bool supportIE6 = !GalbeniaWebSection.ApplicationSettings.EnableDebugJs;
            if (item.CompressionEnabled && IsCompressionEnabled(context, supportIE6))
            {
                if (response.Headers.ContainsKey("Content-encoding"))
                    response.Headers["Content-encoding"] = "gzip";
                else
                    response.Headers.Add("Content-encoding", "gzip");
                // The shared cached streams are copied out without touching their position, so
                // concurrent requests do not interfere with each other.
                await response.Body.WriteAsync(item.GzipContent.ToArray());
            }
            else
            {
                await response.Body.WriteAsync(item.Content.ToArray());
            }
        }

    }
    /// <summary>
    /// Gzip needs gzip in Accept-Encoding. After that, any non-IE agent qualifies, IE above 6
    /// always qualifies, and IE 6 qualifies only with supportIE6 on XP or NT. Example: MSIE 6.0;
    /// Windows NT 5.1 gives version 6 and WinXP, so true with supportIE6 and false without it.
    /// </summary>
    public static bool IsCompressionEnabled(HttpContext context, bool supportIE6)
    {
        HttpRequest request = context.Request;
        string acceptEncoding = request.Headers["Accept-Encoding"].ToString();
        string userAgent = request.Headers["User-Agent"].ToString();
        if (!IsGZipEncodingInAcceptList(acceptEncoding))
        {
            return false;
        }
        (bool isIE, int ieVersion, string platform) = ParseInternetExplorerInfo(userAgent);
        if (isIE == false)
        {
            return true;
        }
        if (supportIE6 == false)
        {
            return ieVersion > 6;
        }
        return ieVersion > 6 || (ieVersion == 6 && IsSupportedPlatform(platform));
    }

    /// <summary>
    /// Returns (false, 0, "") for empty agents or ones without MSIE. The version is the digits
    /// after MSIE, or 0 when missing; WINDOWS NT 5.1 is tested before the broader WINDOWS NT so XP
    /// is told apart, and unknown platforms give an empty string.
    /// </summary>
    private static (bool, int, string) ParseInternetExplorerInfo(string userAgent)
    {
        if (string.IsNullOrEmpty(userAgent))
        {
            return (false, 0, "");
        }
        userAgent = userAgent.ToUpperInvariant();
        if (!userAgent.Contains("MSIE"))
        {
            return (false, 0, "");
        }
        int version = 0;
        Match match = Regex.Match(userAgent, @"MSIE\s+(\d+)");
        if (match.Success)
        {
            int.TryParse(match.Groups[1].Value, out version);
        }
        string platform = "";
        if (userAgent.Contains("WINDOWS NT 5.1"))
        {
            platform = "WinXP";
        }
        else if (userAgent.Contains("WINDOWS NT"))
        {
            platform = "WinNT";
        }
        else if (userAgent.Contains("WIN98"))
        {
            platform = "Win98";
        }
        else if (userAgent.Contains("WIN2000"))
        {
            platform = "Win2000";
        }
        return (true, version, platform);
    }

    private static bool IsSupportedPlatform(string platform)
    {
	    return platform
		    is "WinXP"
		    or "WinNT"
		    ;
    }

    /// <summary>
    /// Compares each comma-separated token, lowercased and trimmed, with exactly gzip: "deflate,
    /// GZIP" gives true, while "gzip;q=0.8" gives false because the parameter stays on the token.
    /// </summary>
    public static bool IsGZipEncodingInAcceptList(string acceptEncodingHeader)
    {
        if (!string.IsNullOrEmpty(acceptEncodingHeader))
        {
            foreach (string encoding in acceptEncodingHeader.ToLowerInvariant().Split(','))
            {
                if (encoding.Trim() == "gzip")
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the folder mapped to the assembly name in AssemblyResourcePaths, taking relative
    /// folders from the content root, and joins it with the file name after slash conversion.
    /// Example: mapping res and js/a.js give contentRoot/res/js/a.js. Returns null without a
    /// mapping or an existing file.
    /// </summary>
    internal static string GetLocalFilePath(string assemblyName, string fullFilename)
    {
        Hashtable assemblyResourcePaths = GalbeniaWebSection.ApplicationSettings.AssemblyResourcePaths;
        if (assemblyResourcePaths != null)
        {
            string path = (string)assemblyResourcePaths[assemblyName];
            if (path != null)
            {
                if (!Path.IsPathRooted(path))
                {
                    path = Path.Combine(HttpContextHelper.ContentRootPath, path);
                }
                fullFilename = fullFilename.Replace('/', Path.DirectorySeparatorChar);
                path = Path.Combine(path, fullFilename);
                path = Path.GetFullPath(path);
                if (File.Exists(path))
                {
                    return path;
                }
            }
        }
        return null;
    }

    private static void CheckFilenameConsistent(string path, string fullFilename)
    {
        string[] names = Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path));
        if (names.Length != 1)
        {
            throw new InvalidOperationException();
        }
        var realName = names[0];
        if (!realName.EndsWith(fullFilename))
        {
            realName = realName.Substring(realName.Length - fullFilename.Length);
            throw new ScriptException(string.Format("调用地址中“{0}”应与实际文件名“{1}”保持大小写一致",
                fullFilename.Replace(Path.DirectorySeparatorChar, '/'),
                realName.Replace(Path.DirectorySeparatorChar, '/')));
        }
    }

    /// <summary>
    /// Paths without .. are returned as is. Otherwise the path is made absolute against the current
    /// directory, found from the dummy name 1.2, and that directory plus one separator is cut off.
    /// Example with current directory /app: a/../b/c.js becomes /app/b/c.js and then b/c.js.
    /// </summary>
    private static string ConverPath(string path)
    {
        if (!path.Contains(".."))
        {
            return path;
        }
        path = Path.GetFullPath(path);
        string baseDir = Path.GetDirectoryName(Path.GetFullPath("1.2"));
        path = path.Remove(0, baseDir.Length + 1);
        return path.Replace(Path.DirectorySeparatorChar, '/');
    }

    /// <summary>
    /// The resource is addressed as assemblyName/fullFilename; a null stream becomes a 404 that
    /// always throws, so callers only receive a non-null stream.
    /// </summary>
    internal static Stream LoadResourceStream(Assembly assembly, string assemblyName, string fullFilename, out string resourcePath)
    {
        resourcePath = assemblyName + "/" + fullFilename;

        var body = ResourceUtils.LoadResourceStream(assembly, resourcePath);
        if (body is null)
        {
            ThrowUnknownResource(resourcePath);
        }

        return body;
    }

    #region Exception Area

    public static void ThrowUnknownResource(string resourceName)
    {
        Throw404("资源“{0}”没找到", resourceName);
    }
    /// <summary>
    /// Both overloads always throw the 404 exception built for the current context; the message
    /// overload formats its text with string.Format first.
    /// </summary>
    internal static void Throw404()
    {
        throw ThrowException.CreateHttpContext404(HttpContextHelper.Current,null, null);

    }

    internal static void Throw404(string message, params object[] args)
    {

        throw ThrowException.CreateHttpContext404(HttpContextHelper.Current,string.Format(message, args), null);
    }
    #endregion
}

#region static

/// <summary>
/// Holds one resource's processed bytes, its optional gzip copy and the flags that ProcessRequest
/// reads; all of it is fixed in the constructor, and ProcessRequest copies the streams out with
/// ToArray.
/// </summary>
internal class ResourceItem
{
    private string url;
    private string contentType;
    private MemoryStream content;
    private MemoryStream gzipContent;
    private bool compressionEnabled;
    private bool isInAssembly;
    private DateTime lastModifiedTime;

    /// <summary>
    /// Reads the whole source into a buffer sized from its Length, disposes the source, and lets
    /// the resource type transform the bytes; the transformed stream is what Content returns.
    /// </summary>
    internal ResourceItem(HttpContext context, string url, ResourceType resourceType, Stream resourceStream, bool isInAssembly, DateTime lastModifiedTime)
    {
        this.url = url;
        this.contentType = resourceType.ContentType;

        int len = (int)resourceStream.Length;
        var buffer = new byte[len];
        using (resourceStream)
        {
            resourceStream.Read(buffer, 0, len);
        }

        this.content = new MemoryStream(buffer);

        this.content = resourceType.Process(context, url, this.content);

        if (resourceType is JavaScriptResouce jsResource)
        {
            this.ResourceProcessor = JavaScriptResouce.ResourceProcessor;
        }

        // Gzip needs the global EnableCompression switch, the type's own flag and an assembly
        // item; items from elsewhere are never compressed.
        this.compressionEnabled = GalbeniaWebSection.ApplicationSettings.EnableCompression && resourceType.CompressionEnabled & isInAssembly;
        if (this.compressionEnabled)
        {
            this.gzipContent = new MemoryStream();
            // leaveOpen is true so closing the GZipStream writes the gzip trailer without
            // disposing gzipContent; WriteTo copies the whole buffer whatever the content
            // position.
            var zipStream = new GZipStream(this.gzipContent, CompressionMode.Compress, true);
            this.content.WriteTo(zipStream);
            zipStream.Close();
        }

        this.isInAssembly = isInAssembly;
        this.lastModifiedTime = lastModifiedTime;
    }

    public string ContentType => this.contentType;
    internal MemoryStream Content => this.content;
    public bool CompressionEnabled => this.compressionEnabled;
    public MemoryStream GzipContent => this.gzipContent;
    internal bool IsInAssembly => this.isInAssembly;
    internal DateTime LastModifiedTime => this.lastModifiedTime;
    public string Url => this.url;

    public IJavaScriptResourceProcessor ResourceProcessor { get; set; }

    internal class JavaScriptResouce : ResourceType
    {
        internal const string JavaScriptContentType = "application/javascript; charset=utf-8";

        private static readonly byte[] cAppend = System.Text.Encoding.UTF8.GetBytes(
                "\r\nif (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();"
            );

        public static IJavaScriptResourceProcessor ResourceProcessor { get; set; }


        internal JavaScriptResouce( string contentType ) : base( contentType ) { }

        /// <summary>
        /// Compares the first bytes with the UTF-8 byte order mark; a stream shorter than the mark
        /// gives false, and the position is reset to 0 before and after.
        /// </summary>
        internal static bool IsUTF8Stream(Stream stream)
        {
            byte[] preamble = System.Text.Encoding.UTF8.GetPreamble();
            int preambleLength = preamble.Length;
            byte[] bytes = new byte[preambleLength];
            stream.Position = 0;
            var result = (stream.Read(bytes, 0, preambleLength) == preambleLength);
            if (result)
            {
                for (int i = 0; i < preambleLength; i++)
                {
                    if (bytes[i] != preamble[i])
                    {
                        result = false;
                        break;
                    }
                }
            }
            stream.Position = 0;
            return result;
        }

        internal static string ReadScript(MemoryStream content)
        {
            var enc = IsUTF8Stream(content) ? System.Text.Encoding.UTF8 : System.Text.Encoding.Default;
            return new StreamReader(content, enc).ReadToEnd();
        }

        /// <summary>
        /// Content that starts with the mark is copied as is; anything else is decoded with
        /// Encoding.Default and rewritten as UTF-8 with the mark, so output from this path always
        /// begins with it.
        /// </summary>
        private static void WriteContent(MemoryStream content, MemoryStream newConent)
        {
            if (IsUTF8Stream(content))
            {
                content.WriteTo(newConent);
                return;
            }
            var script = new StreamReader(content, System.Text.Encoding.Default).ReadToEnd();
            WriteContent(newConent, script);
        }

        internal static void WriteContent(MemoryStream newConent, string script)
        {
            var enc = System.Text.Encoding.UTF8;
            byte[] toWrite = enc.GetBytes(script);
            byte[] preamble = enc.GetPreamble();
            newConent.Write(preamble, 0, preamble.Length);
            newConent.Write(toWrite, 0, toWrite.Length);
        }

        /// <summary>
        /// When a processor is set, it may return replacement text and decides through append
        /// whether the sourceURL line and the notifyScriptLoaded line follow. An empty or null
        /// replacement keeps the original bytes. Example: url a.js appends \r\n//# sourceURL=a.js
        /// and then the notify line.
        /// </summary>
        internal override MemoryStream Process(HttpContext context, string url, MemoryStream content)
        {
            content.Position = 0;
            string appendUrl = "\r\n//# sourceURL=" + url;
            byte[] appendUrlBytes = System.Text.Encoding.UTF8.GetBytes(appendUrl);
            bool append = true;
            byte[] scriptResult = null;
            if (ResourceProcessor != null)
            {
                var scriptString = ResourceProcessor.ModifyContent(url, content, out append);
                if (!string.IsNullOrEmpty(scriptString))
                    scriptResult = System.Text.Encoding.UTF8.GetBytes(scriptString);
            }
            var resultlen = (scriptResult == null) ? (int)content.Length : scriptResult.Length;
            if (append)
            {
                resultlen += appendUrlBytes.Length + cAppend.Length;
            }
            MemoryStream resultStream = new MemoryStream(resultlen);
            if (scriptResult == null)
                WriteContent(content, resultStream);
            else
            {
                resultStream.Write(scriptResult, 0, scriptResult.Length);
            }
            if (append)
            {
                resultStream.Write(appendUrlBytes, 0, appendUrlBytes.Length);
                resultStream.Write(cAppend, 0, cAppend.Length);
            }
            return resultStream;
        }

    }

    internal class StyleSheetResouce : ResourceType
    {
        internal StyleSheetResouce( string contentType ) : base( contentType ) { }

        /// <summary>
        /// Prefixes every url(" in the stylesheet with the request URL cut after its last slash, or
        /// with the skin provider's host when it returns one. Example: PathBase /site, Path /R.axd
        /// and query ?r=themes/blue/a.css give /site/R.axd?r=themes/blue/, so url("img/x.png")
        /// becomes url("/site/R.axd?r=themes/blue/img/x.png"). Single-quoted and unquoted url forms
        /// are left alone.
        /// </summary>
        internal override MemoryStream Process(HttpContext context, string url, MemoryStream content)
        {
            var appPath = context.Request.PathBase.Value + context.Request.Path.Value + context.Request.QueryString.ToString();
            int lastSlashPos = appPath.LastIndexOf('/');
            if (lastSlashPos >= 0)
            {
                appPath = appPath.Substring(0, lastSlashPos + 1);
            }
            if (ThemeManager.ISkinProvider != null )
            {
                string agentPath = ThemeManager.ISkinProvider.GetProcessHost( appPath );
                if (!string.IsNullOrEmpty(agentPath))
                {
                    appPath = agentPath;
                }
            }
            
            string body = JavaScriptResouce.ReadScript(content);
            body = body.Replace("url(\"", "url(\"" + appPath);
            return new MemoryStream(InternalUtils.DefaultEncoding.GetBytes(body));
        }
    }

    /// <summary>
    /// Maps file extensions to resource types in a case-sensitive Hashtable; Add throws
    /// ArgumentException for an extension already present, and lookups return null for unknown or
    /// invisible types.
    /// </summary>
    internal class ResourceTypeMap
    {
        private Hashtable map = new Hashtable();

        internal ResourceType Add(string fileExt, string contentType, bool compressionEnabled)
        {
            var resourceType = this.Add(fileExt, contentType);
            resourceType.CompressionEnabled = compressionEnabled;
            return resourceType;
        }

        internal ResourceType Add(string fileExt, string contentType, bool compressionEnabled, bool checkLocalFile)
        {
            var resourceType = this.Add(fileExt, contentType, compressionEnabled);
            resourceType.CheckLocalFile = checkLocalFile;
            return resourceType;
        }

        internal ResourceType Add(string fileExt, string contentType)
        {
            return this.Add(fileExt, new ResourceType(contentType));
        }

        internal ResourceType Add(string fileExt, ResourceType resourceType)
        {
            this.map.Add(fileExt, resourceType);
            return resourceType;
        }

        internal ResourceType GetResourceType(string fileExt)
        {
            var resourceType = (ResourceType)this.map[fileExt];
            if (resourceType == null || !resourceType.Visible)
            {
                return null;
            }
            return resourceType;
        }
    }
}
#endregion

#region ResourceType

/// <summary>
/// Passes content through unchanged, and starts visible with compression and local-file checking
/// switched on.
/// </summary>
internal class ResourceType
{
    private string contentType;
    private bool visible = true;
    private bool compressionEnabled = true;
    private bool checkLocalFile = true;

    internal ResourceType( string contentType ) => this.contentType = contentType;
    internal virtual MemoryStream Process( HttpContext context, string url, MemoryStream content ) => content;

    internal string ContentType => this.contentType;
    internal bool Visible => this.visible;

    public bool CompressionEnabled
    {
        get => this.compressionEnabled;
        set => this.compressionEnabled = value;
    }

    public bool CheckLocalFile
    {
        get => this.checkLocalFile;
        set => this.checkLocalFile = value;
    }
}
#endregion

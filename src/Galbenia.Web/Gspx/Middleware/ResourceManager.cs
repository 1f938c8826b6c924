/*
 * Maps a request path of the form assembly name, slash, file path to a ResourceItem. The
 * ResourceType comes from the file's extension. When a local copy is to be looked for and
 * ResourceMiddleware finds one, a fresh item is built from that file on every call. Otherwise the
 * item is loaded from the assembly through ResourceMiddleware once and kept per path for the life
 * of this manager.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using Galbenia.Web.Utils;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Gspx.Middleware
{
    /// <summary>
    /// Finds the resources "Assembly/folder/file.ext" that ResourceMiddleware serves: the file
    /// under the assembly's local resource path when there is one and its type allows it (always
    /// read afresh), else the assembly's embedded resource (read once and kept).
    /// </summary>
    internal class ResourceManager
    {
        /// <summary>
        /// Keys are lower-case extensions; a path whose extension is not listed here goes to
        /// ThrowUnknownResource.
        /// </summary>
        private readonly ResourceItem.ResourceTypeMap resourceTypes = new ResourceItem.ResourceTypeMap();
        /// <summary>
        /// Keyed on the whole path, ignoring case, so "App/a.js" and "app/A.JS" share one cached
        /// item.
        /// </summary>
        private readonly ConcurrentDictionary<string, ResourceItem> items = new ConcurrentDictionary<string, ResourceItem>(StringComparer.OrdinalIgnoreCase);

        public ResourceManager()
        {
            this.resourceTypes.Add(".js", new ResourceItem.JavaScriptResouce(ResourceItem.JavaScriptResouce.JavaScriptContentType));
            this.resourceTypes.Add(".css", new ResourceItem.StyleSheetResouce("text/css; charset=utf-8"));
            this.resourceTypes.Add(".htm", "text/html; charset=utf-8");
            this.resourceTypes.Add(".html", "text/html; charset=utf-8");
            this.resourceTypes.Add(".xml", "text/xml; charset=utf-8");
            this.resourceTypes.Add(".json", "application/json; charset=utf-8");
            this.resourceTypes.Add(".png", "image/png", false);
            this.resourceTypes.Add(".gif", "image/gif", false);
            this.resourceTypes.Add(".jpg", "image/jpeg", false);
            this.resourceTypes.Add(".jpeg", "image/jpeg", false);
            this.resourceTypes.Add(".bmp", "image/bmp", false);
            this.resourceTypes.Add(".webp", "image/webp", false);
            this.resourceTypes.Add(".ico", "image/x-icon", false);
            this.resourceTypes.Add(".svg", "image/svg+xml");
        }

        public ResourceItem GetItem(HttpContext context, string path, IWebHostEnvironment env, bool localFirst)
        {
            int slash = path.IndexOf('/');
            // A path with no slash ("a.js") or a leading slash ("/a.js") has no assembly part.
            if (slash <= 0)
                ResourceMiddleware.ThrowUnknownResource(path);
            string assemblyName = path.Substring(0, slash);
            // Example: "Galbenia.Web/scripts/a.js" gives assembly "Galbenia.Web" and file
            // "scripts/a.js", whose extension ".js" picks the JavaScript type.
            string fullFilename = path.Substring(slash + 1);
            // The extension is lower-cased first, so ".JS" finds the ".js" entry.
            ResourceType resourceType = this.resourceTypes.GetResourceType(Path.GetExtension(fullFilename).ToLower());
            if (resourceType == null)
                ResourceMiddleware.ThrowUnknownResource(path);

            // The local file is looked for if the caller asks, if the type's CheckLocalFile is
            // set, or if the host's environment name is exactly "Development".
            bool checkLocal = localFirst || resourceType.CheckLocalFile || (env != null && env.EnvironmentName == "Development");
            string localPath = checkLocal ? ResourceMiddleware.GetLocalFilePath(assemblyName, fullFilename) : null;
            if (localPath != null)
            {
                // Local items are never cached, so an edit to the file shows on the next request.
                // Their last-modified time is the file's write time.
                using (var stream = File.OpenRead(localPath))
                    return new ResourceItem(context, path, resourceType, stream, false, File.GetLastWriteTime(localPath));
            }
            // Under concurrent first requests, ConcurrentDictionary may run the factory more than
            // once, but only one item is kept. The kept item was built with the context of the
            // request that made it.
            return this.items.GetOrAdd(path, key =>
            {
                Assembly assembly = ResourceUtils.GetAssembly(assemblyName);
                // When the assembly isn't found or has no file location, the current time is used
                // instead of the assembly file's write time.
                DateTime lastModified = assembly != null && !string.IsNullOrEmpty(assembly.Location) ? File.GetLastWriteTime(assembly.Location) : DateTime.Now;
                using (var stream = ResourceMiddleware.LoadResourceStream(assembly, assemblyName, fullFilename, out string resourcePath))
                    return new ResourceItem(context, key, resourceType, stream, true, lastModified);
            });
        }
    }
}

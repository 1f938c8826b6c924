// Stand-in for Windows Forms' WebBrowser control (an HTML renderer that Windows alone has), with
// the members that 045's WebSiteThumbnail calls: it holds the HTML written into its document and
// reports the document complete, but lays out and paints nothing, so the page has no size and
// DrawToBitmap draws nothing.
using System;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum WebBrowserReadyState
    {
        Uninitialized = 0,
        Loading = 1,
        Loaded = 2,
        Interactive = 3,
        Complete = 4
    }

    public class WebBrowserDocumentCompletedEventArgs : EventArgs
    {
        public WebBrowserDocumentCompletedEventArgs(Uri url) { Url = url; }

        public Uri Url { get; }
    }

    public delegate void WebBrowserDocumentCompletedEventHandler(object sender, WebBrowserDocumentCompletedEventArgs e);

    public class HtmlElement
    {
        public Rectangle ScrollRectangle { get; } = Rectangle.Empty;

        public HtmlElement Parent { get; internal set; }
    }

    public class HtmlDocument
    {
        internal readonly System.Text.StringBuilder Html = new System.Text.StringBuilder();

        public HtmlElement Body { get; } = new HtmlElement { Parent = new HtmlElement() };

        public HtmlDocument OpenNew(bool replaceInHistory)
        {
            Html.Clear();
            return this;
        }

        public void Write(string text) => Html.Append(text);
    }

    public class WebBrowser : IDisposable
    {
        private bool completed;

        public bool ScrollBarsEnabled { get; set; }

        public HtmlDocument Document { get; private set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Rectangle Bounds => new Rectangle(0, 0, Width, Height);

        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public void Navigate(string urlString)
        {
            Document = new HtmlDocument();
            completed = false;
        }

        public void Refresh() => completed = false;

        /// <summary>The document completes on the first look after it was written: DocumentCompleted is raised then.</summary>
        public WebBrowserReadyState ReadyState
        {
            get
            {
                if (!completed)
                {
                    completed = true;
                    DocumentCompleted?.Invoke(this, new WebBrowserDocumentCompletedEventArgs(new Uri("about:blank")));
                }
                return WebBrowserReadyState.Complete;
            }
        }

        public void BringToFront() { }

        public void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds) { }

        public void Dispose() { }
    }

    public static class Application
    {
        public static void DoEvents() { }
    }
}

/*
 * Renders an HTML string to a Bitmap with the WinForms WebBrowser control. GetWebSiteThumbnail
 * creates one instance per call, and GenerateWebSiteThumbnailImage runs the rendering on a new STA
 * thread and waits for it. The worker writes the adjusted HTML into a blank document and pumps
 * messages until loading completes. The DocumentCompleted handler sizes the control to the page
 * and draws it into m_Bitmap, the only state passed from the worker thread back to the caller.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TelriDor.Web.FrameWorks;
using TelriDor;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    /// <summary>
    /// 获取网站的截图
    /// </summary>
    public class WebSiteThumbnail
    {
        /// <summary>
        /// Set only by WebBrowser_DocumentCompleted; it stays null if that handler never runs.
        /// </summary>
        private Bitmap m_Bitmap;
        private int m_BrowserWidth;
        private int m_BrowserHeight;
        private int m_ThumbnailWidth;
        private int m_ThumbnailHeight;
        private string htmlStr;
        private object obj = new object();
        /// <summary>
        /// 初始化类的一个新实例
        /// </summary>
        /// <param name="BrowserWidth">浏览器的宽度（像素）</param>
        /// <param name="BrowserHeight">浏览器的高度（像素）</param>
        /// <param name="ThumbnailWidth">小图宽度（像素）</param>
        /// <param name="ThumbnailHeight">小图的高度（像素）</param>
        /// <param name="htmlStr">html字符串</param>
        public WebSiteThumbnail(string htmlStr, int BrowserWidth = 0, int BrowserHeight = 0, int ThumbnailWidth = 0, int ThumbnailHeight = 0)
        {
            this.htmlStr = htmlStr;
            m_BrowserHeight = BrowserHeight;
            m_BrowserWidth = BrowserWidth;
            m_ThumbnailWidth = ThumbnailWidth;
            m_ThumbnailHeight = ThumbnailHeight;


        }

        /// <summary>
        /// 根据html字符串生成截图
        /// </summary>
        public static Bitmap GetWebSiteThumbnail(string htmlStr, int BrowserWidth = 0, int BrowserHeight = 0, int ThumbnailWidth = 0, int ThumbnailHeight = 0)
        {
            // A fresh instance per call keeps m_Bitmap and htmlStr separate for concurrent
            // callers.
            WebSiteThumbnail myThumbnail = new WebSiteThumbnail(htmlStr, BrowserWidth, BrowserHeight, ThumbnailWidth, ThumbnailHeight);
            return myThumbnail.GenerateWebSiteThumbnailImage();

        }
        /// <summary>
        /// 根据提供的html字符串,生成和返回 Image 类型的截图
        /// </summary>
        /// <returns></returns>
        public Bitmap GenerateWebSiteThumbnailImage()
        {
            //具体的处理过程WebBrowser控件必须在STA线程模型中运行
            Thread m_thread = new Thread(new ThreadStart(_GenerateWebSiteThumbnailImage));
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
            // Join blocks until the worker finishes, so m_Bitmap is read only after the handler
            // has had its chance to set it; the result can still be null.
            m_thread.Join();
            return m_Bitmap;
        }

        private void _GenerateWebSiteThumbnailImage()
        {
            //实例化一个WebBrowser类的实例
            WebBrowser m_WebBrowser = new WebBrowser();
            m_WebBrowser.ScrollBarsEnabled = false;
            // about:blank gives the control a Document, and OpenNew then clears it for
            // Document.Write.
            m_WebBrowser.Navigate("about:blank");
            m_WebBrowser.Document.OpenNew(false);
            // Before writing, a fractional pixel width becomes 1px, 9px and 11px font sizes (with
            // or without a space after the colon) become 13px, and one font family is swapped for
            // another; for example "font-size: 9px" becomes "font-size: 13px".
            htmlStr = htmlStr.Replace("0.916667px", "1px");
            htmlStr = htmlStr.Replace("font-size:9px", "font-size:13px");
            htmlStr = htmlStr.Replace("font-size: 9px", "font-size: 13px");
            htmlStr = htmlStr.Replace("font-size:11px", "font-size:13px");
            htmlStr = htmlStr.Replace("font-size: 11px", "font-size: 13px");
            htmlStr = htmlStr.Replace("微软雅黑", "宋体");

            m_WebBrowser.Document.Write(htmlStr);
            m_WebBrowser.Refresh();
            //指定网页载入完成后的事件处理函数
            m_WebBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
            //指定循环直到网页载入完成为止
            while (m_WebBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                // DoEvents pumps the STA thread's messages so the document can finish loading and
                // DocumentCompleted can fire; the loop ends once ReadyState is Complete.
                System.Windows.Forms.Application.DoEvents();
            }

            //释放对象
            m_WebBrowser.Dispose();

        }
        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            //根据网页内容改变WebBrowser控件的大小
            WebBrowser webBrowser = (WebBrowser)sender;

            // When the body reports zero scroll height, the parent element's scroll rectangle is
            // used instead; either way the control is resized to the full content so nothing is
            // clipped.
            var bodyRec = webBrowser.Document.Body.ScrollRectangle;

            int rW = 0;
            int rH = 0;
            if (bodyRec.Height != 0)
            {
                rW = bodyRec.Width;
                rH = bodyRec.Height;
                webBrowser.Width = rW;
                webBrowser.Height = rH;
            }
            else
            {
                var bodyRec1 = webBrowser.Document.Body.Parent.ScrollRectangle;
                rW = bodyRec1.Width;
                rH = bodyRec1.Height;
                webBrowser.Width = rW;
                webBrowser.Height = rH;
            }



            // The bitmap matches the resized control's bounds, so the image covers the whole page.
            m_Bitmap = new Bitmap(webBrowser.Bounds.Width, webBrowser.Bounds.Height);
            //把控件推到Zorder最上 为什么需要这样做呢？查查DrawToBitmap的文档你就知道了
            webBrowser.BringToFront();
            webBrowser.DrawToBitmap(m_Bitmap, webBrowser.Bounds);

        }


    }
}

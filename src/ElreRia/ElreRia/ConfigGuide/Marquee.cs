/*
 * Draws a busy indicator: a rounded outline with a filled block that a timer moves right by 10
 * pixels every 100 ms and wraps back to the left. Start takes the block size and end position from
 * the control's current size, so call it after the control is sized. Stop only halts the timer.
 * Each tick moves _currentX and invalidates, and OnPaint draws the outline through GDI and then
 * the block, trimmed at the right edge.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Drawing;


namespace ElreRia.ConfigGuide
{
    /// <summary>
    /// 流动数组标记⌒☆
    /// </summary>
    class Marquee : Control
    {
        private Timer _timer;
        private int _endX;
        private int _blockWidth;
        private int _blockHeight;
        private Brush _brush;
        private int _actualWidth;
        private int _startX = 1;
        private int _startY = 1;
        public int _currentX = 1;

        /// <summary>
        /// 输出圆角图形方法
        /// </summary>
        /// <param name="Hdc"></param>
        /// <param name="nLeftRect"></param>
        /// <param name="nTopRect"></param>
        /// <param name="nRightRect"></param>
        /// <param name="nBottomRect"></param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        /// <returns></returns>
        [DllImport("Gdi32.dll")]
        public static extern bool RoundRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidth, int nHeight);

        /// <summary>
        /// Before Start runs, _blockWidth and _blockHeight are zero, so painting shows only the
        /// outline.
        /// </summary>
        public Marquee()
        {
            MinimumSize = new Size(80, 10);
            Size = new Size(300, 20);
            this._timer = new Timer();
            this._timer.Tick += new EventHandler(_timer_Tick);
            this._timer.Interval = 100;      
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this._brush = new SolidBrush(SystemColors.Highlight);

        }
        public void Start()
        {
            this._endX = this.Width - 1;
            this._timer.Enabled = true;
            // With the default 300 by 20 size this gives a 30 by 18 block and an end position of
            // 299.
            this._blockWidth = this.Width / 10;
            this._blockHeight = this.Height - 2;
        }

        public void Stop()
        {
            this._timer.Enabled = false;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            this._currentX += 10;
            this.Invalidate(); // this will force paint to occur  
            // Invalidate only queues a repaint, so a reset made here is what the next paint sees;
            // with end 299, a step from 291 to 301 jumps back to 1.
            if (this._currentX > this._endX)
            {
                this._currentX = 1; // start back at beginning  
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {

                Graphics output = e.Graphics;
                // GetHdc locks the Graphics for GDI use, so the handle must be released before
                // FillRectangle below can draw.
                IntPtr hDC = output.GetHdc();
                //两外圆角形矩形  可以自己取整个控件大小
                RoundRect(hDC, 0, 0, this.Width, this.Height, 5, 5);
                output.ReleaseHdc(hDC);

                //math to deal with right edge effect  
                if ((this._currentX + this._blockWidth) >= Width - 3) //右等效法则
                {
                    // Trims the block so it stops at Width - 1: at width 300 with a 30-pixel
                    // block, position 281 meets the test (311 >= 297) and gives 18 pixels.
                    this._actualWidth = this.Width - 1 - this._currentX;
                }
                else
                {
                    this._actualWidth = this._blockWidth;
                }

                e.Graphics.FillRectangle(this._brush, new Rectangle(this._currentX, 1, this._actualWidth, this._blockHeight));
            
        }
    }
}

/*
 * A small label control that keeps its own text and color, repaints whenever either changes, and
 * draws the text at the top-left corner in the system default font.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ElreRia.ConfigGuide
{
    class MessageLabel : Control
    {
        private string _text;
        private Color _textColor;

        public MessageLabel()
        {
            this._textColor = Color.Black;
        }

        public string Text
        {
            get
            {
                return this._text ?? string.Empty;
            }
            set
            {
                this._text = value ?? string.Empty;
                this.Invalidate();
            }
        }

        public Color TextColor
        {
            get
            {
                return this._textColor;
            }
            set
            {
                this._textColor = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The brush is created for each paint and disposed at once, so a new TextColor shows
            // on the next repaint.
            using (Brush brush = new SolidBrush(this._textColor))
            {
                e.Graphics.DrawString(this._text, SystemFonts.DefaultFont, brush, 0, 0);
            }
            base.OnPaint(e);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using ElreRia.ConfigGuide;
using S3UpdateTools;

namespace ElreRia.Example
{
    /// <summary>
    /// A short example of ElreRia's controls in a window: the marquee runs, the message label shows a
    /// coloured line, and the button (no focus rectangle) closes the window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new Form { Text = "ElreRia", ClientSize = new Size(320, 110) };
            var marquee = new Marquee { Location = new Point(10, 10) };
            var label = new MessageLabel { Location = new Point(10, 40), Size = new Size(300, 20), Text = "正在升级数据库……", TextColor = Color.Green };
            var button = new cmpbutton { Location = new Point(10, 70), Text = "关闭" };
            button.Click += (sender, e) => form.Close();
            form.Controls.AddRange(new Control[] { marquee, label, button });
            form.Shown += (sender, e) => marquee.Start();
            Application.Run(form);
        }
    }
}

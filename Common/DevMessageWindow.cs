using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DebugControls
{
    /// <summary>
    /// Lists the developer messages raised while drivers and layouts load. Messages are kept for
    /// the whole run, so the window shows those raised before it was opened too.
    /// </summary>
    public class DevMessageWindow : Form
    {
        public static readonly List<string> Messages = new List<string>();
        private static DevMessageWindow openWindow;
        private ListBox listBox = new ListBox();

        public DevMessageWindow()
        {
            Text = "Developer Messages";
            Size = new System.Drawing.Size(700, 400);
            listBox.Dock = DockStyle.Fill;
            listBox.HorizontalScrollbar = true;
            Controls.Add(listBox);
            lock (Messages) listBox.Items.AddRange(Messages.ToArray());
            openWindow = this;
            FormClosed += (s, e) => openWindow = null;
        }

        public static void AddDevMessage(string Message)
        {
            lock (Messages) Messages.Add(Message);
            Console.WriteLine("DEV: " + Message);

            DevMessageWindow window = openWindow;
            if (window != null && window.IsHandleCreated)
                window.BeginInvoke((Action)(() => window.listBox.Items.Add(Message)));
        }
    }
}

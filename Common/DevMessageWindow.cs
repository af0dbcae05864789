/*
 * Collects developer messages from any thread into one list shared by the whole run and echoes
 * each one to the console. While a window is open, each new message is also posted to that
 * window's list box on its UI thread. A new window starts from a copy of the list, and closing it
 * stops the posting.
 */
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
        /// <summary>
        /// Shared by all windows and locked on itself, because messages may arrive from more than
        /// one thread.
        /// </summary>
        private static readonly List<string> messages = new List<string>();
        private static DevMessageWindow openWindow;
        private ListBox listBox = new ListBox();

        public DevMessageWindow()
        {
            Text = "Developer Messages";
            Size = new System.Drawing.Size(700, 400);
            listBox.Dock = DockStyle.Fill;
            listBox.HorizontalScrollbar = true;
            Controls.Add(listBox);
            lock (messages)
            {
                listBox.Items.AddRange(messages.ToArray());
            }
            // Only the most recently opened window receives live messages.
            openWindow = this;
            FormClosed += new FormClosedEventHandler(DevMessageWindow_FormClosed);
        }

        public static void AddDevMessage(string Message)
        {
            lock (messages)
            {
                messages.Add(Message);
            }
            Console.WriteLine("DEV: " + Message);

            // Copied to a local so a close on the UI thread cannot null the field between the
            // check and the call.
            DevMessageWindow window = openWindow;
            if (window != null && window.IsHandleCreated)
            {
                // BeginInvoke needs the window's handle, which the check above ensures. It queues
                // AddToList on the UI thread and does not wait for it.
                window.BeginInvoke(new Action<string>(window.AddToList), Message);
            }
        }

        private void AddToList(string Message)
        {
            listBox.Items.Add(Message);
        }

        private void DevMessageWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            openWindow = null;
        }
    }
}

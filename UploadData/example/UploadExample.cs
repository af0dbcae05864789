/*
 * Reads the file named by the first argument, runs UploadObject.DoUpload for it on a
 * BackgroundWorker, and blocks Main until the worker completes. The progress handler adds up each
 * report's ProgressPercentage as a packet count, marks failure on a report whose EAction is
 * eMaxVal, and writes each message. Main returns 2 without a file argument, 1 after a failed
 * report and 0 otherwise.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using ModbusHelper;

namespace UploadData
{
    /// <summary>
    /// Example: UploadExample FILE [PORT [REGISTER]] sends FILE to unit 1 on PORT (default COM1)
    /// through UploadObject.DoUpload on a BackgroundWorker, writing the packets from REGISTER on
    /// (default 0xF000), and prints the progress messages.
    /// </summary>
    static class UploadExample
    {
        /// <summary>
        /// Runs each progress report on the worker's thread, so the messages print in order.
        /// </summary>
        private class InOrderContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // The callback runs on the thread that posts it, instead of on a thread pool
                // thread as the base class would run it.
                d(state);
            }
        }

        private static string port;
        private static ushort register;
        private static byte[] data;
        private static int packets = 0;
        private static bool failed = false;
        private static ManualResetEvent done = new ManualResetEvent(false);
        private static BackgroundWorker worker = new BackgroundWorker();

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: UploadExample FILE [PORT [REGISTER]]");
                return 2;
            }
            data = File.ReadAllBytes(args[0]);
            port = (args.Length > 1) ? args[1] : "COM1";
            // The register is parsed as hexadecimal, so "F000" gives 0xF000 = 61440. A value that
            // is not hex, or is above FFFF, throws here.
            register = (args.Length > 2) ? Convert.ToUInt16(args[2], 16) : (ushort)0xF000;

            // This must be set before RunWorkerAsync, which captures the current context for the
            // worker's reports and completion.
            SynchronizationContext.SetSynchronizationContext(new InOrderContext());
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
            // RunWorkerCompleted is also posted through InOrderContext, so it runs after every
            // report has been handled.
            done.WaitOne();

            Console.WriteLine();
            Console.WriteLine("{0} bytes, {1} packets sent", data.Length, packets);
            if (failed)
            {
                return 1;
            }
            return 0;
        }

        private static void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The upload goes to unit 1 with data id 0.
            new UploadObject().DoUpload(port, new SerialSettings(), 1, data, 0, worker, register);
        }

        private static void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            StatusInfo info = (StatusInfo)e.UserState;
            // The total printed at the end is the sum of every report's ProgressPercentage.
            packets += e.ProgressPercentage;
            if (info.EAction == StatusInfo.eAction.eMaxVal)
            {
                failed = true;
            }
            if (info.Msg != null)
            {
                Console.Write(info.Msg);
            }
        }

        private static void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            done.Set();
        }
    }
}

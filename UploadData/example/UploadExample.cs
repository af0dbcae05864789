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
                d(state);
            }
        }

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: UploadExample FILE [PORT [REGISTER]]");
                return 2;
            }
            byte[] data = File.ReadAllBytes(args[0]);
            string port = (args.Length > 1) ? args[1] : "COM1";
            ushort register = (args.Length > 2) ? Convert.ToUInt16(args[2], 16) : (ushort)0xF000;
            int packets = 0;
            bool failed = false;
            ManualResetEvent done = new ManualResetEvent(false);

            SynchronizationContext.SetSynchronizationContext(new InOrderContext());
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (s, e) => new UploadObject().DoUpload(port, new SerialSettings(), 1, data, 0, worker, register);
            worker.ProgressChanged += (s, e) =>
            {
                StatusInfo info = (StatusInfo)e.UserState;
                packets += e.ProgressPercentage;
                failed |= info.EAction == StatusInfo.eAction.eMaxVal;
                if (info.Msg != null) Console.Write(info.Msg);
            };
            worker.RunWorkerCompleted += (s, e) => done.Set();
            worker.RunWorkerAsync();
            done.WaitOne();

            Console.WriteLine();
            Console.WriteLine("{0} bytes, {1} packets sent", data.Length, packets);
            return failed ? 1 : 0;
        }
    }
}

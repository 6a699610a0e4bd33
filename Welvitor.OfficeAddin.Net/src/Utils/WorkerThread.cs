/*
 * Deletes temporary files in the background: file names come in through AddFileName and are deleted by one worker
 * thread. A file that is still in use is tried again about once a second; a missing file is dropped. RequestStop
 * makes the thread try the remaining files once more and end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Utils
{
    /// <summary>
    /// Background deletion of temporary files.
    /// </summary>
    public class WorkerThread
    {
        #region Private members
        private const int RetryIntervalMs = 1000;
        private readonly object sync = new object();
        private readonly List<string> pending = new List<string>();
        private readonly AutoResetEvent wakeUp = new AutoResetEvent(false);
        private volatile bool stopRequested;
        #endregion

        #region Constructor
        /// <summary>
        /// Starts the worker thread.
        /// </summary>
        /// <param name="isBackground">true: the thread does not keep the process alive</param>
        public WorkerThread(bool isBackground)
        {
            var thread = new Thread(Run) { IsBackground = isBackground, Name = "Welvitor temp file deletion" };
            thread.Start();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Queues a file for deletion; empty names are ignored.
        /// </summary>
        public void AddFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            lock (sync)
            {
                pending.Add(fileName);
            }
            wakeUp.Set();
        }

        /// <summary>
        /// Asks the worker to delete what it can and end.
        /// </summary>
        public void RequestStop()
        {
            stopRequested = true;
            wakeUp.Set();
        }
        #endregion

        #region Private methods
        private void Run()
        {
            using (new StackTracer("WorkerThread.Run"))
            {
                bool stop;
                do
                {
                    wakeUp.WaitOne(RetryIntervalMs);
                    stop = stopRequested;

                    List<string> files;
                    lock (sync)
                    {
                        files = new List<string>(pending);
                        pending.Clear();
                    }

                    var locked = new List<string>();
                    foreach (string file in files)
                    {
                        try
                        {
                            if (File.Exists(file))
                                File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            // in use or not yet released: try again later (given up when stopping)
                            if (stop)
                                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                            locked.Add(file);
                        }
                    }

                    lock (sync)
                    {
                        pending.InsertRange(0, locked);
                    }
                }
                while (!stop);
            }
        }
        #endregion
    }
}

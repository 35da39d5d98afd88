using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using App.Text;

namespace PRIBEVIO
{
    /// <summary>
    /// Runs a device's protocol work one job at a time, in the order queued, on its own background
    /// thread. Stop refuses new jobs; the jobs already queued still run.
    /// </summary>
    internal class DeviceWorker
    {
        private readonly Device device;
        private readonly BlockingCollection<Func<Task>> jobs = new BlockingCollection<Func<Task>>();

        internal DeviceWorker(Device device)
        {
            this.device = device;
        }

        internal void Start()
        {
            new Thread(Run) { Name = "DeviceWorker " + device.ToString(false), IsBackground = true }.Start();
        }

        internal void Stop()
        {
            jobs.CompleteAdding();
        }

        internal void Enqueue(Func<Task> job)
        {
            jobs.Add(job);
        }

        private void Run()
        {
            foreach (Func<Task> job in jobs.GetConsumingEnumerable())
            {
                try
                {
                    job().GetAwaiter().GetResult();
                }
                catch (Exception x)
                {
                    DeviceAPI.WriteLog(string.Format("Worker job failed {0}: {1}", device.ToString(false), Tools.getExceptionInformation(x)), false, false, false, StringTable.CachedString4(), false);
                }
            }
        }
    }
}

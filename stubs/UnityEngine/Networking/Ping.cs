// Stand-in for UnityEngine.Ping: a real ICMP echo (System.Net.NetworkInformation.Ping) run on a task.
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        public static string redirectHost = Environment.GetEnvironmentVariable("STANDIN_NET_HOST") ?? "127.0.0.1";
        readonly Task<int> _task;

        public Ping(string address)
        {
            // The address argument is used only when redirectHost is empty, where Unity pings the
            // address it is given.
            string target = string.IsNullOrEmpty(redirectHost) ? address : redirectHost;
            _task = Task.Run(() => Echo(target));
        }

        public bool isDone
        {
            get
            {
                if (!_task.IsCompleted)
                {
                    // Reading isDone can block the caller for up to 20 ms, where Unity's isDone
                    // returns at once.
                    _task.Wait(20);
                }
                return _task.IsCompleted;
            }
        }

        public int time
        {
            get { return isDone ? _task.Result : -1; }
        }

        public void DestroyPing()
        {
        }

        static int Echo(string target)
        {
            try
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    PingReply reply = ping.Send(target, 4000);
                    return reply.Status == IPStatus.Success ? (int)reply.RoundtripTime : -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}

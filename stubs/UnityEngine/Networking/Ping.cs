// Stand-in for Unity's Ping (ICMP echo). No packet leaves the machine: an address of this machine (loopback)
// answers at once in 0 ms; any other address never answers, so its time stays -1 and isDone false, as with no route.
using System.Net;

namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            if (address == "localhost" || (IPAddress.TryParse(address, out IPAddress parsed) && IPAddress.IsLoopback(parsed)))
            {
                isDone = true;
                time = 0;
            }
        }

        public bool isDone { get; private set; }
        public int time { get; private set; } = -1;

        public void DestroyPing() { }
    }
}

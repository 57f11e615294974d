// Stand-in for the queue-send service's SmsQueue, which sends the queued messages through its
// SMS gateway; here DoSend only writes the time it was asked to send for.
using System;

namespace Dorvitec.Services
{
    public class SmsQueue
    {
        public static void DoSend(DateTime time)
        {
            Console.WriteLine("SmsQueue.DoSend {0:yyyy-MM-dd HH:mm:ss}", time);
        }
    }
}

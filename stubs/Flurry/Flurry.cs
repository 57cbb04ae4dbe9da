// Stand-in for the Flurry analytics SDK: writes each event and its parameters to the console
// instead of sending them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlurryAnalytics
{
    public static class Flurry
    {
        public static void LogEvent(string eventName, IDictionary<string, string> parameters)
        {
            Console.WriteLine("analytics: " + eventName + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
        }
    }
}

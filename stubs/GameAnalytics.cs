// Stand-in for the GameAnalytics SDK: the analytics service is not here; Initialize notes it once.
using System;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static bool initialized;

        public static void Initialize()
        {
            if (initialized) return;
            initialized = true;
            Console.WriteLine("[analytics] initialized");
        }
    }
}

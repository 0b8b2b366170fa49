// Stand-in for the Umeng analytics SDK (not Umeng's code): each call is printed.
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Engine.Print("Umeng start " + appKey + " " + channelId);
        }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level)
        {
            Engine.Print("Umeng StartLevel " + level);
        }

        public static void FinishLevel(string level)
        {
            Engine.Print("Umeng FinishLevel " + level);
        }
    }
}

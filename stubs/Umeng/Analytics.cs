// Stand-in for the Umeng analytics SDK (outside code): the session start and each event are
// printed as "[umeng] Analytics.method(args)" instead of being reported to the Umeng service.
using System;

namespace Umeng
{
	public class Analytics
	{
		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			Console.WriteLine("[umeng] Analytics.StartWithAppKeyAndChannelId({0}, {1})", appKey, channelId);
		}

		public static void Event(string eventId)
		{
			Console.WriteLine("[umeng] Analytics.Event({0})", eventId);
		}
	}
}

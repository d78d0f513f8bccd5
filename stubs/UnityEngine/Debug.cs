// Stand-in for UnityEngine.Debug: log lines go to EngineLoop.Log as "log: ...".
using System;

namespace UnityEngine
{
	public class Logger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		static readonly Logger sLogger = new Logger();

		public static Logger logger
		{
			get { return sLogger; }
		}

		static void Write(string kind, object message)
		{
			// GAME_LOG=on keeps the lines coming after the game turns its logger off, as a development console would.
			if (!sLogger.logEnabled && Environment.GetEnvironmentVariable("GAME_LOG") != "on") return;
			EngineLoop.Log.WriteLine("log: " + kind + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("warning: ", message); }
		public static void LogWarningFormat(string format, params object[] args) { Write("warning: ", string.Format(format, args)); }
		public static void LogError(object message) { Write("error: ", message); }
	}
}

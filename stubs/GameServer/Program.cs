// Stands in for the game's servers (gift codes and server time): a small HTTP server on 127.0.0.1 only.
// Port: first argument, else GAME_SERVER_PORT, else 5080. Answers (all JSON):
//   GET /gift/?GiftId=CODE        {"error":0,"data":{"GoldBoss":n,"Diamond":m}} for a code in giftcodes.json
//                                 (case-insensitive), {"error":1,"data":{"GoldBoss":0,"Diamond":0}} otherwise
//   GET /time                     {"time":<unix seconds, UTC>} from the server clock (now + offset)
//   GET /time/advance?seconds=N   moves the server clock N seconds on (offset starts at 0), answers as /time
// Redemption is not tracked here; each player claims a code once by the game's own rule.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Main loads the gift codes once, before listening, and then accepts connections forever,
	/// handing each one to its own thread-pool task. Serve reads the request line, skips the
	/// headers and closes the connection after one reply. The clock offset is shared by all tasks,
	/// so it is changed and read through Interlocked.
	/// </summary>
	public static class Program
	{
		private static readonly Dictionary<string, GiftCode> sGifts = new Dictionary<string, GiftCode>(StringComparer.OrdinalIgnoreCase);
		private static long sOffsetSeconds;

		public class GiftCode
		{
			public string code { get; set; }
			public int GoldBoss { get; set; }
			public int Diamond { get; set; }
		}

		public static void Main(string[] args)
		{
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int port = string.IsNullOrEmpty(portText) ? 5080 : int.Parse(portText);
			string file = Path.Combine(AppContext.BaseDirectory, "giftcodes.json");
			foreach (GiftCode gift in JsonSerializer.Deserialize<GiftCode[]>(File.ReadAllText(file)))
			{
				sGifts[gift.code] = gift;
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("Game server listening on http://127.0.0.1:" + port + "/");
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => Serve(client));
			}
		}

		private static void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string requestLine = reader.ReadLine();
					string line;
					while (!string.IsNullOrEmpty(line = reader.ReadLine()))
					{
					}
					string[] parts = (requestLine ?? string.Empty).Split(' ');
					int status = 200;
					string body = parts.Length >= 2 && parts[0] == "GET" ? Answer(parts[1], ref status) : null;
					if (body == null)
					{
						status = 404;
						body = "{\"error\":404}";
					}
					byte[] content = Encoding.UTF8.GetBytes(body);
					string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 400 ? " Bad Request" : " Not Found") + "\r\nContent-Type: application/json\r\nContent-Length: "
						+ content.Length + "\r\nConnection: close\r\n\r\n";
					byte[] headBytes = Encoding.ASCII.GetBytes(head);
					stream.Write(headBytes, 0, headBytes.Length);
					stream.Write(content, 0, content.Length);
					Console.WriteLine(requestLine + " -> " + body);
				}
				catch (Exception e)
				{
					Console.WriteLine("request failed: " + e.Message);
				}
			}
		}

		private static string Answer(string target, ref int status)
		{
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				int slash = target.IndexOf('/', 7);
				target = slash < 0 ? "/" : target.Substring(slash);
			}
			int q = target.IndexOf('?');
			string path = (q < 0 ? target : target.Substring(0, q)).TrimEnd('/');
			string query = q < 0 ? string.Empty : target.Substring(q + 1);
			switch (path)
			{
				case "/gift":
					GiftCode gift;
					if (sGifts.TryGetValue(Query(query, "GiftId") ?? string.Empty, out gift))
					{
						return "{\"error\":0,\"data\":{\"GoldBoss\":" + gift.GoldBoss + ",\"Diamond\":" + gift.Diamond + "}}";
					}
					return "{\"error\":1,\"data\":{\"GoldBoss\":0,\"Diamond\":0}}";
				case "/time/advance":
					long seconds;
					if (!long.TryParse(Query(query, "seconds"), out seconds))
					{
						status = 400;
						return "{\"error\":400}";
					}
					System.Threading.Interlocked.Add(ref sOffsetSeconds, seconds);
					return Time();
				case "/time":
					return Time();
				default:
					return null;
			}
		}

		private static string Time()
		{
			return "{\"time\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + System.Threading.Interlocked.Read(ref sOffsetSeconds)) + "}";
		}

		private static string Query(string query, string name)
		{
			foreach (string pair in query.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == name)
				{
					return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				}
			}
			return null;
		}
	}
}

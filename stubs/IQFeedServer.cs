// Stand-in for the feed's own client program, which runs on Windows only. It serves the Level 1
// port (5009, Q lines) and the Level II port (9200, 2 lines) on 127.0.0.1 from a data file of
// feed lines: on "w" + symbol it sends that connection the file's lines of the symbol for its
// port, in file order, one every 200 ms, until they run out, "r" + symbol comes or the connection
// closes. A repeated w starts the symbol again from its first line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class IQFeedServer {
	private static string[] lines;

	public static void Main(string[] args) {
		lines = File.ReadAllLines(args[0]);
		Listen(5009, "Q");
		Listen(9200, "2");
		Thread.Sleep(Timeout.Infinite);
	}

	private static void Listen(int port, string type) {
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		listener.Start();
		Start(() => {
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				Start(() => Serve(client, port, type));
			}
		});
	}

	private static void Start(ThreadStart job) {
		new Thread(job) { IsBackground = true }.Start();
	}

	// Each symbol's current run: a w or an r makes a new one, and a sender stops once its run is old.
	private static void Serve(TcpClient client, int port, string type) {
		Dictionary<string, int> runs = new Dictionary<string, int>();
		NetworkStream stream = client.GetStream();
		try {
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string command;
			while ((command = reader.ReadLine()) != null) {
				Console.WriteLine(port + ": " + command);
				if (command.Length < 2 || (command[0] != 'w' && command[0] != 'r')) continue;
				string symbol = command.Substring(1);
				int run;
				lock (runs) {
					runs.TryGetValue(symbol, out run);
					runs[symbol] = ++run;
				}
				if (command[0] == 'w') Start(() => Send(stream, runs, symbol, run, type));
			}
		} catch (IOException) {
		}
		client.Close();
	}

	private static void Send(NetworkStream stream, Dictionary<string, int> runs, string symbol, int run, string type) {
		try {
			foreach (string line in lines.Where(l => l.StartsWith(type + "," + symbol + ","))) {
				Thread.Sleep(200);
				byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
				lock (runs) {
					if (runs[symbol] != run) return;
					stream.Write(data, 0, data.Length);
				}
			}
		} catch (IOException) {
		} catch (ObjectDisposedException) {
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OneUnified.IQFeed {
	/// <summary>
	/// One TCP connection to a port of the feed, shared by IQFeed and IQFeedLevelII: the w and r
	/// commands, each symbol's handlers and the loop that reads the feed's lines on a background
	/// thread. Lines of the port's own type are handed to Dispatch with the handlers of their symbol,
	/// under the lock that StopWatch and ClosePort take, so a handler gets no call once either has returned.
	/// </summary>
	public abstract class FeedPort<THandler> where THandler : Delegate {
		private readonly string lineType;
		private readonly Dictionary<string, THandler> watches = new Dictionary<string, THandler>();
		private TcpClient client;
		private StreamWriter writer;

		protected FeedPort(string lineType) {
			this.lineType = lineType;
		}

		protected void OpenPort(int port) {
			client = new TcpClient("localhost", port);
			writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
			StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
			new Thread(() => Read(reader)) { IsBackground = true }.Start();
		}

		protected void ClosePort() {
			lock (watches) {
				client.Close();
				client = null;
			}
		}

		/// <summary>
		/// Sends w every time: the feed answers a repeated w by sending the symbol afresh.
		/// </summary>
		public void StartWatch(string Symbol, THandler handler) {
			lock (watches) {
				THandler handlers;
				watches.TryGetValue(Symbol, out handlers);
				watches[Symbol] = (THandler)Delegate.Combine(handlers, handler);
				Send("w" + Symbol);
			}
		}

		/// <summary>
		/// Removes a handler equal to the one given, and sends r once the symbol has none left.
		/// </summary>
		public void StopWatch(string Symbol, THandler handler) {
			lock (watches) {
				THandler handlers;
				if (!watches.TryGetValue(Symbol, out handlers)) return;
				handlers = (THandler)Delegate.Remove(handlers, handler);
				if (handlers != null) {
					watches[Symbol] = handlers;
				} else {
					watches.Remove(Symbol);
					Send("r" + Symbol);
				}
			}
		}

		private void Send(string command) {
			if (client == null) return;
			writer.Write(command + "\r\n");
			writer.Flush();
		}

		private void Read(StreamReader reader) {
			try {
				string line;
				while ((line = reader.ReadLine()) != null) {
					string[] fields = line.Split(',');
					THandler handlers;
					if (fields[0] != lineType || fields.Length < 2) continue;
					lock (watches) {
						if (client != null && watches.TryGetValue(fields[1], out handlers)) Dispatch(fields, handlers);
					}
				}
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
		}

		protected abstract void Dispatch(string[] fields, THandler handlers);
	}
}

/*
 * Turns each Q line of the Level 1 port into a Level1UpdateMessage and passes it to the handlers
 * watching its symbol. IQFeed only fixes the line type and port and builds the message, while
 * FeedPort handles the connection, the w and r commands and the locking.
 */
using System;
using System.Globalization;

namespace OneUnified.IQFeed {
	public delegate void Level1UpdateMessageHandler(object sender, Level1UpdateMessageEventArgs args);

	public class Level1UpdateMessageEventArgs : EventArgs {
		public Level1UpdateMessage Message;

		public Level1UpdateMessageEventArgs(Level1UpdateMessage Message) {
			this.Message = Message;
		}
	}

	/// <summary>
	/// One Q line of the Level 1 port.
	/// </summary>
	public class Level1UpdateMessage {
		public string Symbol;
		public double Last;
		public int LastSize;
		public int TotalVolume;
		public double Bid;
		public double Ask;
		public int BidSize;
		public int AskSize;
		public string LastTradeTime;

		/// <summary>
		/// Fields are read by position, so a line needs at least 17 comma-separated fields or
		/// indexing throws. Numbers parse with the invariant culture, so "27.51" reads the same
		/// under any locale, and a non-numeric field throws FormatException.
		/// </summary>
		public Level1UpdateMessage(string[] fields) {
			CultureInfo ci = CultureInfo.InvariantCulture;
			Symbol = fields[1];
			Last = double.Parse(fields[2], ci);
			TotalVolume = int.Parse(fields[5], ci);
			LastSize = int.Parse(fields[6], ci);
			Bid = double.Parse(fields[9], ci);
			Ask = double.Parse(fields[10], ci);
			BidSize = int.Parse(fields[11], ci);
			AskSize = int.Parse(fields[12], ci);
			LastTradeTime = fields[16];
		}
	}

	/// <summary>
	/// The connection to the feed's Level 1 port.
	/// </summary>
	public class IQFeed : FeedPort<Level1UpdateMessageHandler> {
		public IQFeed() : base("Q") {
		}

		public void Connect() {
			OpenPort(5009);
		}

		public void Disconnect() {
			ClosePort();
		}

		protected override void Dispatch(string[] fields, Level1UpdateMessageHandler handlers) {
			// One message object is built per line, and that same object goes to every handler
			// combined for the symbol.
			handlers(this, new Level1UpdateMessageEventArgs(new Level1UpdateMessage(fields)));
		}
	}
}

using System;
using System.Globalization;

namespace OneUnified.IQFeed {
	public delegate void LevelIIUpdateMessageHandler(object sender, LevelIIUpdateMessageEventArgs args);

	public class LevelIIUpdateMessageEventArgs : EventArgs {
		public LevelIIUpdateMessage Message;

		public LevelIIUpdateMessageEventArgs(LevelIIUpdateMessage Message) {
			this.Message = Message;
		}
	}

	/// <summary>
	/// One market maker's quote, a 2 line of the Level II port.
	/// </summary>
	public class LevelIIUpdateMessage {
		public string Symbol;
		public string MMID;
		public double BidPrice;
		public double AskPrice;
		public int BidSize;
		public int AskSize;
		public string ReasonCode;
		public string ConditionCode;
		public string SourceID;

		public LevelIIUpdateMessage(string[] fields) {
			CultureInfo ci = CultureInfo.InvariantCulture;
			Symbol = fields[1];
			MMID = fields[2];
			BidPrice = double.Parse(fields[3], ci);
			AskPrice = double.Parse(fields[4], ci);
			BidSize = int.Parse(fields[5], ci);
			AskSize = int.Parse(fields[6], ci);
			ReasonCode = fields[7];
			ConditionCode = fields[8];
			SourceID = fields[9];
		}
	}

	/// <summary>
	/// The connection to the feed's Level II port. One serves many windows and symbols at once.
	/// </summary>
	public class IQFeedLevelII : FeedPort<LevelIIUpdateMessageHandler> {
		public IQFeedLevelII() : base("2") {
		}

		public void Open() {
			OpenPort(9200);
		}

		public void Close() {
			ClosePort();
		}

		protected override void Dispatch(string[] fields, LevelIIUpdateMessageHandler handlers) {
			handlers(this, new LevelIIUpdateMessageEventArgs(new LevelIIUpdateMessage(fields)));
		}
	}
}

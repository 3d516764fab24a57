/*
 * StartWatch attaches one handler to the Level 1 connection and one to the Level II connection for
 * the same symbol. Both handlers run on the feeds' read threads and re-post themselves to the UI
 * thread. Each Level II quote is stored in Quotes and rebuilds both lists through FillList, which
 * frmOrderBookView2 overrides to show price levels. Closing the form removes both handlers, so
 * StartWatch must run before the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace OneUnified.IQFeed.Forms {
	/// <summary>
	/// The order book of one symbol: the latest Level 1 update on top, and below it each market
	/// maker's latest quote, bids highest first and asks lowest first.
	/// </summary>
	public class frmOrderBookView1 : System.Windows.Forms.Form {
		private IQFeed iqf;
		private IQFeedLevelII l2port;
		private string symbol;
		/// <summary>
		/// Keyed by MMID, so a newer quote replaces that market maker's older one, and entries are
		/// never dropped. If GSCO quotes 27.48 x 300 and then 27.5 x 400, only the second stays in
		/// the book.
		/// </summary>
		private Dictionary<string, LevelIIUpdateMessage> Quotes = new Dictionary<string, LevelIIUpdateMessage>();

		public System.Windows.Forms.Label lblLast;
		public System.Windows.Forms.ListView lvBids;
		public System.Windows.Forms.ListView lvAsks;
		private System.Windows.Forms.ColumnHeader chBidMMID;
		private System.Windows.Forms.ColumnHeader chBid;
		private System.Windows.Forms.ColumnHeader chBidSize;
		private System.Windows.Forms.ColumnHeader chAskMMID;
		private System.Windows.Forms.ColumnHeader chAsk;
		private System.Windows.Forms.ColumnHeader chAskSize;

		private System.ComponentModel.IContainer components = null;

		public frmOrderBookView1() {
			InitializeComponent();
		}

		public void StartWatch(string Symbol, IQFeed iqf, IQFeedLevelII l2port) {
			this.iqf = iqf;
			this.l2port = l2port;
			symbol = Symbol;
			Text = "Order Book " + Symbol;
			iqf.StartWatch(Symbol, new Level1UpdateMessageHandler(se_HandleLevel1Message));
			l2port.StartWatch(Symbol, new LevelIIUpdateMessageHandler(se_HandleLevelIIMessage));
		}

		/// <summary>
		/// New delegates work here because Delegate.Remove matches by target and method, so these
		/// are equal to the ones StartWatch added.
		/// </summary>
		private void frmOrderBookView1_FormClosed(object sender, FormClosedEventArgs e) {
			iqf.StopWatch(symbol, new Level1UpdateMessageHandler(se_HandleLevel1Message));
			l2port.StopWatch(symbol, new LevelIIUpdateMessageHandler(se_HandleLevelIIMessage));
		}

		private void se_HandleLevel1Message(object sender, Level1UpdateMessageEventArgs args) {
			// This uses BeginInvoke rather than Invoke because the feed thread holds the FeedPort
			// lock while calling here. StopWatch on the UI thread takes that same lock, so waiting
			// for the UI thread could deadlock.
			if (this.InvokeRequired) {
				BeginInvoke(new Level1UpdateMessageHandler(se_HandleLevel1Message), sender, args);
				return;
			}
			Level1UpdateMessage m = args.Message;
			lblLast.Text = String.Format("Last {0} x {1}   Bid {2}   Ask {3}", m.Last, m.LastSize, m.Bid, m.Ask);
		}

		private void se_HandleLevelIIMessage(object sender, LevelIIUpdateMessageEventArgs args) {
			if (this.InvokeRequired) {
				BeginInvoke(new LevelIIUpdateMessageHandler(se_HandleLevelIIMessage), sender, args);
				return;
			}
			Quotes[args.Message.MMID] = args.Message;
			// OrderByDescending is stable, so equal prices keep the dictionary's enumeration
			// order. With NSDQ, ARCA, GSCO and MSCO added in that order, the bids read GSCO 27.5,
			// MSCO 27.5, NSDQ 27.49, ARCA 27.49.
			FillList(lvBids, Quotes.Values.Select(q => Tuple.Create(q.MMID, q.BidPrice, q.BidSize)).OrderByDescending(q => q.Item2));
			FillList(lvAsks, Quotes.Values.Select(q => Tuple.Create(q.MMID, q.AskPrice, q.AskSize)).OrderBy(q => q.Item2));
		}

		/// <summary>
		/// Fills one side of the book from its quotes, each (MMID, price, size), best price first.
		/// </summary>
		protected virtual void FillList(ListView lv, IEnumerable<Tuple<string, double, int>> quotes) {
			// The list is rebuilt from scratch on every Level II message, so it always matches
			// Quotes.
			lv.Items.Clear();
			foreach (Tuple<string, double, int> q in quotes) {
				lv.Items.Add(new ListViewItem(new string[] {q.Item1, q.Item2.ToString(), q.Item3.ToString()}));
			}
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lblLast = new System.Windows.Forms.Label();
			this.lvBids = new System.Windows.Forms.ListView();
			this.lvAsks = new System.Windows.Forms.ListView();
			this.chBidMMID = new System.Windows.Forms.ColumnHeader();
			this.chBid = new System.Windows.Forms.ColumnHeader();
			this.chBidSize = new System.Windows.Forms.ColumnHeader();
			this.chAskMMID = new System.Windows.Forms.ColumnHeader();
			this.chAsk = new System.Windows.Forms.ColumnHeader();
			this.chAskSize = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lblLast
			// 
			this.lblLast.Location = new System.Drawing.Point(12, 9);
			this.lblLast.Name = "lblLast";
			this.lblLast.Size = new System.Drawing.Size(396, 20);
			this.lblLast.Text = "-";
			// 
			// lvBids
			// 
			this.lvBids.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left;
			this.lvBids.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chBidMMID,
				this.chBid,
				this.chBidSize});
			this.lvBids.FullRowSelect = true;
			this.lvBids.GridLines = true;
			this.lvBids.Location = new System.Drawing.Point(12, 32);
			this.lvBids.Name = "lvBids";
			this.lvBids.Size = new System.Drawing.Size(195, 400);
			this.lvBids.TabIndex = 0;
			this.lvBids.UseCompatibleStateImageBehavior = false;
			this.lvBids.View = System.Windows.Forms.View.Details;
			this.chBidMMID.Text = "MMID";
			this.chBid.Text = "Bid";
			this.chBidSize.Text = "Size";
			// 
			// lvAsks
			// 
			this.lvAsks.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left;
			this.lvAsks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chAskMMID,
				this.chAsk,
				this.chAskSize});
			this.lvAsks.FullRowSelect = true;
			this.lvAsks.GridLines = true;
			this.lvAsks.Location = new System.Drawing.Point(213, 32);
			this.lvAsks.Name = "lvAsks";
			this.lvAsks.Size = new System.Drawing.Size(195, 400);
			this.lvAsks.TabIndex = 1;
			this.lvAsks.UseCompatibleStateImageBehavior = false;
			this.lvAsks.View = System.Windows.Forms.View.Details;
			this.chAskMMID.Text = "MMID";
			this.chAsk.Text = "Ask";
			this.chAskSize.Text = "Size";
			// 
			// frmOrderBookView1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(420, 444);
			this.Controls.Add(this.lblLast);
			this.Controls.Add(this.lvBids);
			this.Controls.Add(this.lvAsks);
			this.Name = "frmOrderBookView1";
			this.Text = "Order Book";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmOrderBookView1_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

/*
 * StartWatch attaches one Level 1 handler for the symbol. The handler moves each update onto the
 * UI thread and keeps only updates that raise TotalVolume, inserting each as a new top row.
 * Closing the form removes the handler by passing an equal delegate, so StartWatch must run before
 * the form closes.
 */
using System;
using System.Windows.Forms;

namespace OneUnified.IQFeed.Forms {
	/// <summary>
	/// The tape of one symbol: a row per trade, newest first. An update is a trade when its total
	/// volume is higher than the last one this window saw.
	/// </summary>
	public class frmTape : System.Windows.Forms.Form {
		private IQFeed iqf;
		private string symbol;
		/// <summary>
		/// Holds the highest total volume seen so far; starting at 0 lets the first update with any
		/// volume through. An update whose volume is not above it adds no row, including lines the
		/// feed resends from the start after a repeated w.
		/// </summary>
		private int TotalVolume = 0;

		private System.Windows.Forms.ColumnHeader chTime;
		private System.Windows.Forms.ColumnHeader chPrice;
		private System.Windows.Forms.ColumnHeader chSize;
		private System.Windows.Forms.ColumnHeader chBid;
		private System.Windows.Forms.ColumnHeader chAsk;
		public System.Windows.Forms.ListView lvTape;

		private System.ComponentModel.IContainer components = null;

		public frmTape() {
			InitializeComponent();
		}

		public void StartWatch(string Symbol, IQFeed iqf) {
			this.iqf = iqf;
			symbol = Symbol;
			Text = "Tape " + Symbol;
			iqf.StartWatch(Symbol, new Level1UpdateMessageHandler(se_HandleUpdateMessage));
		}

		private void frmTape_FormClosed(object sender, FormClosedEventArgs e) {
			iqf.StopWatch(symbol, new Level1UpdateMessageHandler(se_HandleUpdateMessage));
		}

		/// <summary>
		/// Called on the feed's thread, this re-posts itself to the UI thread and returns.
		/// </summary>
		private void se_HandleUpdateMessage(object sender, Level1UpdateMessageEventArgs args) {
			// BeginInvoke is used rather than Invoke because the feed thread holds the FeedPort
			// lock here. It must never wait on a UI thread that may be inside StopWatch waiting
			// for that same lock.
			if (this.InvokeRequired) {
				BeginInvoke(new Level1UpdateMessageHandler(se_HandleUpdateMessage), sender, args);
				return;
			}

			Level1UpdateMessage m = args.Message;
			if (m.TotalVolume <= TotalVolume) return;
			TotalVolume = m.TotalVolume;

			// The columns are Time, Price, Size, Bid and Ask, as in "09:30:09 27.51 50 27.51
			// 27.52".
			string[] strRow = {m.LastTradeTime, m.Last.ToString(), m.LastSize.ToString(), m.Bid.ToString(), m.Ask.ToString()};
			lvTape.Items.Insert(0, new ListViewItem(strRow));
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
			this.lvTape = new System.Windows.Forms.ListView();
			this.chTime = new System.Windows.Forms.ColumnHeader();
			this.chPrice = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.chBid = new System.Windows.Forms.ColumnHeader();
			this.chAsk = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvTape
			// 
			this.lvTape.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lvTape.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chTime,
				this.chPrice,
				this.chSize,
				this.chBid,
				this.chAsk});
			this.lvTape.FullRowSelect = true;
			this.lvTape.GridLines = true;
			this.lvTape.Location = new System.Drawing.Point(12, 12);
			this.lvTape.MultiSelect = false;
			this.lvTape.Name = "lvTape";
			this.lvTape.Size = new System.Drawing.Size(336, 563);
			this.lvTape.TabIndex = 0;
			this.lvTape.UseCompatibleStateImageBehavior = false;
			this.lvTape.View = System.Windows.Forms.View.Details;
			this.chTime.Text = "Time";
			this.chPrice.Text = "Price";
			this.chSize.Text = "Size";
			this.chBid.Text = "Bid";
			this.chAsk.Text = "Ask";
			// 
			// frmTape
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(360, 587);
			this.Controls.Add(this.lvTape);
			this.Name = "frmTape";
			this.Text = "Tape";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmTape_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

/*
 * Shows a scrolling log of level II update messages in a list view, newest on top. The form opens
 * its own IQFeedLevelII port when constructed and closes it in Dispose. StartWatch registers
 * se_HandleUpdateMessage with that port. Each message is queued under a lock, then
 * UpdateLevelIIRaw moves onto the UI thread, takes one message off the queue and hands its fields
 * to DisplayLine. DisplayLine shifts every row down by one and writes the message into row 0.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using OneUnified.IQFeed;

namespace ticker {
	public class frmLevelIIRaw : System.Windows.Forms.Form {
		/// <summary>
		/// Carries messages from the feed callback to the UI thread. Enqueue and dequeue can run on
		/// different threads, so every access locks SyncRoot.
		/// </summary>
		private System.Collections.Queue qUpdateMessages;
		private delegate void UpdateLevelIIRawHandler();

        private IQFeedLevelII l2port;
		
		private System.Windows.Forms.ColumnHeader chMMID;
		private System.Windows.Forms.ColumnHeader chBid;
		private System.Windows.Forms.ColumnHeader chBidSize;
		private System.Windows.Forms.ColumnHeader chAsk;
		private System.Windows.Forms.ColumnHeader chAskSize;
		private System.Windows.Forms.ColumnHeader chReason;
		private System.Windows.Forms.ColumnHeader chCondition;
		private System.Windows.Forms.ColumnHeader chSource;
		public System.Windows.Forms.ListView lvRawLevelII;

		/// <summary>
		/// Rows are created once at load and never added to afterwards. DisplayLine shifts within
		/// these rows, so the oldest line falls off the last row.
		/// </summary>
		private int NumRows = 100;

		private System.ComponentModel.IContainer components = null;

		public frmLevelIIRaw() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			qUpdateMessages = new Queue(10);

			// This form's own port, separate from any port held elsewhere. It is opened here and
			// closed in Dispose.
			l2port = new IQFeedLevelII();
            l2port.Open();
		}

		/// <summary>
		/// Fills every row with eight "-" cells, one per column, so DisplayLine can index SubItems
		/// 0 to 7 without creating items.
		/// </summary>
		private void frmLevelIIRaw_Load(object sender, System.EventArgs e) {
			for (int i = 1; i <= NumRows; i++) {
				string[] strRow = {"-", "-", "-", "-", "-", "-", "-", "-"}; 
				ListViewItem lvi = new System.Windows.Forms.ListViewItem(strRow);
				lvRawLevelII.Items.Add(lvi);
			}
		}

		public void StartWatch(string Symbol) {
			l2port.StartWatch(Symbol, new LevelIIUpdateMessageHandler(se_HandleUpdateMessage));
		}

        public void StopWatch(string Symbol) {
            l2port.StopWatch(Symbol, new LevelIIUpdateMessageHandler(se_HandleUpdateMessage));
        }
		
		/// <summary>
		/// Enqueues before calling UpdateLevelIIRaw so the UI-thread pass has a message to take.
		/// Each callback adds one message and leads to one dequeue.
		/// </summary>
		private void se_HandleUpdateMessage(object sender, LevelIIUpdateMessageEventArgs args) {
			lock(qUpdateMessages.SyncRoot) {
				qUpdateMessages.Enqueue(args);
			}
			UpdateLevelIIRaw();
		}

		private void UpdateLevelIIRaw() {
			// Off the UI thread this reposts itself with BeginInvoke, which does not block the
			// caller, and returns. The dequeue happens only in the UI-thread call.
			if (this.InvokeRequired) {
				BeginInvoke(new UpdateLevelIIRawHandler(UpdateLevelIIRaw));
				return;
			}

			LevelIIUpdateMessageEventArgs args;

			lock(qUpdateMessages.SyncRoot) {
				args = qUpdateMessages.Dequeue() as LevelIIUpdateMessageEventArgs;
			}

			// Arguments follow the column order MMID, BidSize, Bid, Ask, AskSize, Reason,
			// Condition, Source, which matches SubItems 0 to 7.
			DisplayLine(args.Message.MMID,
						args.Message.BidSize,
						args.Message.BidPrice,
						args.Message.AskPrice,
						args.Message.AskSize,
						args.Message.ReasonCode,
						args.Message.ConditionCode,
						args.Message.SourceID);
			
		}

		/// <summary>
		/// Copies from the bottom up, so each row is read before it is overwritten. With 100 rows,
		/// row 99 takes row 98's text and BackColor first, and row 1 takes row 0 last, which leaves
		/// row 0 free for the new values.
		/// </summary>
		private void DisplayLine(string MMID, int BidSize, double Bid, double Ask, int AskSize, string Reason, string Condition, string Source) {
			for (int i = NumRows - 1; i > 0; i--) {
				for (int j = 0; j <= 7; j++) {
					lvRawLevelII.Items[i].SubItems[j].Text = lvRawLevelII.Items[i - 1].SubItems[j].Text;
				}
				lvRawLevelII.Items[i].BackColor = lvRawLevelII.Items[i - 1].BackColor;
			}

			lvRawLevelII.Items[0].SubItems[0].Text = MMID;
			lvRawLevelII.Items[0].SubItems[1].Text = BidSize.ToString();
			lvRawLevelII.Items[0].SubItems[2].Text = Bid.ToString();
			lvRawLevelII.Items[0].SubItems[3].Text = Ask.ToString();
			lvRawLevelII.Items[0].SubItems[4].Text = AskSize.ToString();
			lvRawLevelII.Items[0].SubItems[5].Text = Reason;
			lvRawLevelII.Items[0].SubItems[6].Text = Condition;
			lvRawLevelII.Items[0].SubItems[7].Text = Source;
		}

		/// <summary>
		/// The port opened in the constructor is closed only on the disposing path, together with
		/// the designer components.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				l2port.Close();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lvRawLevelII = new System.Windows.Forms.ListView();
			this.chMMID = new System.Windows.Forms.ColumnHeader();
			this.chBidSize = new System.Windows.Forms.ColumnHeader();
			this.chBid = new System.Windows.Forms.ColumnHeader();
			this.chAsk = new System.Windows.Forms.ColumnHeader();
			this.chAskSize = new System.Windows.Forms.ColumnHeader();
			this.chReason = new System.Windows.Forms.ColumnHeader();
			this.chCondition = new System.Windows.Forms.ColumnHeader();
			this.chSource = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvRawLevelII
			// 
			this.lvRawLevelII.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lvRawLevelII.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.chMMID,
                                                                                            this.chBidSize,
                                                                                            this.chBid,
                                                                                            this.chAsk,
                                                                                            this.chAskSize,
                                                                                            this.chReason,
                                                                                            this.chCondition,
                                                                                            this.chSource});
			this.lvRawLevelII.FullRowSelect = true;
			this.lvRawLevelII.GridLines = true;
			this.lvRawLevelII.Location = new System.Drawing.Point(12, 12);
			this.lvRawLevelII.MultiSelect = false;
			this.lvRawLevelII.Name = "lvRawLevelII";
            this.lvRawLevelII.Size = new System.Drawing.Size(516, 763);
			this.lvRawLevelII.TabIndex = 0;
			this.lvRawLevelII.UseCompatibleStateImageBehavior = false;
			this.lvRawLevelII.View = System.Windows.Forms.View.Details;
			// 
			// chMMID
			// 
			this.chMMID.Text = "MMID";
			// 
			// chBidSize
			// 
			this.chBidSize.Text = "BidSize";
			// 
			// chBid
			// 
			this.chBid.Text = "Bid";
			// 
			// chAsk
			// 
			this.chAsk.Text = "Ask";
			// 
			// chAskSize
			// 
			this.chAskSize.Text = "AskSize";
			// 
			// chReason
			// 
			this.chReason.Text = "Reason";
			// 
			// chCondition
			// 
			this.chCondition.Text = "Condition";
			// 
			// chSource
			// 
			this.chSource.Text = "Source";
			// 
			// frmLevelIIRaw
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(540, 787);
			this.Controls.Add(this.lvRawLevelII);
			this.Name = "frmLevelIIRaw";
			this.Text = "Level II Raw";
			this.Load += new System.EventHandler(this.frmLevelIIRaw_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

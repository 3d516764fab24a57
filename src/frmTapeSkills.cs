/*
 * Main window that connects to the feed and opens tape and order book viewers for the symbol typed
 * in tbSymbol. Connect creates an IQFeed connection and an IQFeedLevelII port, then enables the
 * viewer and Disconnect buttons. Disconnect closes both and disables those buttons again. Because
 * the viewer buttons stay disabled until Connect has run, iqf and l2port are set whenever a viewer
 * is opened. Each viewer click opens a new form, starts its watch and reports the result in the
 * status bar.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Sockets;
using OneUnified.IQFeed;
using OneUnified.IQFeed.Forms;

namespace ticker {
	public class frmTapeSkills : System.Windows.Forms.Form {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnStartTape;
        private System.Windows.Forms.Button btnL2View2;
        private System.Windows.Forms.Button btnStartTickBand;
		private System.Windows.Forms.Button btnL2View1;
		private System.Windows.Forms.TextBox tbSymbol;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.TextBox tbStatus;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.StatusStrip statusBar;
        /// <summary>
        /// Replaced by a new instance on every Connect. It is passed to every viewer opened while
        /// connected.
        /// </summary>
        private IQFeed iqf;
        /// <summary>
        /// Shared with the order book viewers, which receive it alongside iqf.
        /// </summary>
        private IQFeedLevelII l2port;

		public frmTapeSkills() {
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
            this.btnStartTape = new System.Windows.Forms.Button();
            this.btnL2View2 = new System.Windows.Forms.Button();
            this.btnStartTickBand = new System.Windows.Forms.Button();
            this.btnL2View1 = new System.Windows.Forms.Button();
            this.tbSymbol = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.tbStatus = new System.Windows.Forms.TextBox();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.statusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnStartTape
            // 
            this.btnStartTape.Enabled = false;
            this.btnStartTape.Location = new System.Drawing.Point(12, 41);
            this.btnStartTape.Name = "btnStartTape";
            this.btnStartTape.Size = new System.Drawing.Size(75, 23);
            this.btnStartTape.TabIndex = 0;
            this.btnStartTape.Text = "Tape";
            this.btnStartTape.UseVisualStyleBackColor = true;
            this.btnStartTape.Click += new System.EventHandler(this.btnStartTape_Click);
            // 
            // btnL2View2
            // 
            this.btnL2View2.Enabled = false;
            this.btnL2View2.Location = new System.Drawing.Point(12, 99);
            this.btnL2View2.Name = "btnL2View2";
            this.btnL2View2.Size = new System.Drawing.Size(75, 23);
            this.btnL2View2.TabIndex = 1;
            this.btnL2View2.Text = "L2 View 2";
            this.btnL2View2.UseVisualStyleBackColor = true;
            this.btnL2View2.Click += new System.EventHandler(this.btnL2View2_Click);
            // 
            // btnStartTickBand
            // 
            this.btnStartTickBand.Enabled = false;
            this.btnStartTickBand.Location = new System.Drawing.Point(12, 128);
            this.btnStartTickBand.Name = "btnStartTickBand";
            this.btnStartTickBand.Size = new System.Drawing.Size(75, 23);
            this.btnStartTickBand.TabIndex = 2;
            this.btnStartTickBand.Text = "Tick Band";
            this.btnStartTickBand.UseVisualStyleBackColor = true;
            // 
            // btnL2View1
            // 
            this.btnL2View1.Enabled = false;
            this.btnL2View1.Location = new System.Drawing.Point(12, 70);
            this.btnL2View1.Name = "btnL2View1";
            this.btnL2View1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.btnL2View1.Size = new System.Drawing.Size(75, 23);
            this.btnL2View1.TabIndex = 4;
            this.btnL2View1.Text = "L2 View 1";
            this.btnL2View1.UseVisualStyleBackColor = true;
            this.btnL2View1.Click += new System.EventHandler(this.btnL2View1_Click);
            // 
            // tbSymbol
            // 
            this.tbSymbol.Location = new System.Drawing.Point(12, 367);
            this.tbSymbol.Name = "tbSymbol";
            this.tbSymbol.Size = new System.Drawing.Size(75, 20);
            this.tbSymbol.TabIndex = 5;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(12, 12);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 6;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // tbStatus
            // 
            this.tbStatus.Enabled = false;
            this.tbStatus.Location = new System.Drawing.Point(94, 12);
            this.tbStatus.Multiline = true;
            this.tbStatus.Name = "tbStatus";
            this.tbStatus.Size = new System.Drawing.Size(376, 375);
            this.tbStatus.TabIndex = 8;
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Enabled = false;
            this.btnDisconnect.Location = new System.Drawing.Point(12, 157);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(75, 23);
            this.btnDisconnect.TabIndex = 9;
            this.btnDisconnect.Text = "Disconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(69, 17);
            this.toolStripStatusLabel1.Text = "Ticker Status";
            this.toolStripStatusLabel1.Click += new System.EventHandler(this.toolStripStatusLabel1_Click);
            // 
            // statusBar
            // 
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusBar.Location = new System.Drawing.Point(0, 390);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(482, 22);
            this.statusBar.TabIndex = 7;
            this.statusBar.Text = "This is test text";
            this.statusBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.statusBar_ItemClicked);
            // 
            // frmTapeSkills
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 412);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.tbStatus);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.tbSymbol);
            this.Controls.Add(this.btnL2View1);
            this.Controls.Add(this.btnStartTickBand);
            this.Controls.Add(this.btnL2View2);
            this.Controls.Add(this.btnStartTape);
            this.Name = "frmTapeSkills";
            this.Text = "Tape Skills";
            this.Load += new System.EventHandler(this.frmTapeSkills_Load_1);
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void frmTapeSkills_Load(object sender, System.EventArgs e) {
        }

        private void statusBar_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e) {

        }

        /// <summary>
        /// Flips the button states so Connect cannot run twice without a Disconnect in between.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e) {
            iqf = new IQFeed();
            iqf.Connect();               

            l2port = new IQFeedLevelII();
            l2port.Open();

            btnConnect.Enabled = false;
            btnDisconnect.Enabled = true;

            btnL2View1.Enabled = true;
            btnL2View2.Enabled = true;
            btnStartTape.Enabled = true;
        }

        /// <summary>
        /// This button is enabled only after Connect, so iqf and l2port are non-null here.
        /// </summary>
        private void btnDisconnect_Click(object sender, EventArgs e) {
            iqf.Disconnect();
            l2port.Close();

            // Returns the buttons to the state set in InitializeComponent.
            btnConnect.Enabled = true;
            btnDisconnect.Enabled = false;

            btnL2View1.Enabled = false;
            btnL2View2.Enabled = false;
            btnStartTape.Enabled = false;
        }

        private void btnStartTape_Click(object sender, EventArgs e) {
            // With an empty symbol, only the status text changes and no form is opened.
            if (tbSymbol.Text.Length > 0) {
                frmTape frmtape = new frmTape();
                frmtape.Show();

                frmtape.StartWatch(tbSymbol.Text, iqf);
                // Items[0] is toolStripStatusLabel1, the only item added to statusBar.
                statusBar.Items[0].Text = "Started L1 Ticker View with " + tbSymbol.Text;
            } else {
                statusBar.Items[0].Text = "No Symbol Found";
            }
        }

        private void btnL2View1_Click(object sender, EventArgs e) {
            if (tbSymbol.Text.Length > 0) {
                frmOrderBookView1 frmobv = new frmOrderBookView1();
                frmobv.Show();

                // The order book views receive both the shared connection and the level II port,
                // while the tape view gets only the connection.
                frmobv.StartWatch(tbSymbol.Text, iqf, l2port);
                statusBar.Items[0].Text = "Started L2 View 1 with " + tbSymbol.Text;
            } else {
                statusBar.Items[0].Text = "No Symbol Found";
            }
        }

        private void btnL2View2_Click(object sender, EventArgs e) {
            if (tbSymbol.Text.Length > 0) {
                frmOrderBookView2 frmobv = new frmOrderBookView2();
                frmobv.Show();

                frmobv.StartWatch(tbSymbol.Text, iqf, l2port);
                statusBar.Items[0].Text = "Started L2 View 2 with " + tbSymbol.Text;
            } else {
                statusBar.Items[0].Text = "No Symbol Found";
            }
        } 
        
        private void frmTapeSkills_Load_1(object sender, EventArgs e) {

        }

        private void toolStripStatusLabel1_Click(object sender, EventArgs e) {

        }
	}
}

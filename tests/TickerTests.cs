/*
 * The static constructor starts IQFeedServer on feed.txt once and gives its listeners a second to
 * open. Each test builds frmTapeSkills, clicks its buttons and reads the windows' lists. Feed
 * lines reach the windows through BeginInvoke, so nothing shows until Pump runs the message loop
 * on the test thread. Await uses Pump to poll until a list matches or five seconds pass. Dispose
 * closes every open form after each test, so the next test starts with no windows.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using OneUnified.IQFeed.Forms;
using ticker;
using Xunit;

// Drives the windows as the program does, against the stand-in feed started here on stubs/feed.txt.
public class TickerTests : IDisposable {
	static TickerTests() {
		new Thread(() => IQFeedServer.Main(new[] {"feed.txt"})) { IsBackground = true }.Start();
		Thread.Sleep(1000);
	}

	/// <summary>
	/// The MSFT trades, newest first, as the tape shows them: Time, Price, Size, Bid, Ask.
	/// </summary>
	static readonly string[] MsftTape = {"09:30:09 27.51 50 27.51 27.52", "09:30:05 27.52 200 27.5 27.53", "09:30:01 27.5 100 27.49 27.51"};

	/// <summary>
	/// Returns once done is true or ms has passed, without failing on timeout, so the assertion
	/// after it reports any mismatch. Pump(() =&gt; false, n) simply runs the message loop for n
	/// ms.
	/// </summary>
	static void Pump(Func<bool> done, int ms = 5000) {
		Stopwatch sw = Stopwatch.StartNew();
		while (!done() && sw.ElapsedMilliseconds < ms) {
			Application.DoEvents();
			Thread.Sleep(10);
		}
	}

	static T Find<T>(Control form, string name) where T : Control {
		return (T)form.Controls.Find(name, true)[0];
	}

	/// <summary>
	/// Each row is its subitems joined by spaces, such as "GSCO 27.5 400".
	/// </summary>
	static string[] Rows(ListView lv) {
		return lv.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
	}

	/// <summary>
	/// Counts established connections to port 9200 across the whole machine. Tests therefore
	/// compare against the count taken at their start rather than a fixed number.
	/// </summary>
	static int Level2Connections() {
		return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == 9200 && c.State == TcpState.Established);
	}

	static string Status(frmTapeSkills main) {
		return Find<StatusStrip>(main, "statusBar").Items[0].Text;
	}

	static frmTapeSkills Connected(string symbol) {
		frmTapeSkills main = new frmTapeSkills();
		main.Show();
		Find<Button>(main, "btnConnect").PerformClick();
		Find<TextBox>(main, "tbSymbol").Text = symbol;
		return main;
	}

	/// <summary>
	/// The newest form of type T in OpenForms is taken as the one the click opened.
	/// </summary>
	static T Open<T>(frmTapeSkills main, string button) where T : Form {
		Find<Button>(main, button).PerformClick();
		return Application.OpenForms.OfType<T>().Last();
	}

	static string[] Await(ListView lv, params string[] expected) {
		Pump(() => Rows(lv).SequenceEqual(expected));
		return Rows(lv);
	}

	/// <summary>
	/// ToList copies the forms first because closing a form removes it from OpenForms.
	/// </summary>
	public void Dispose() {
		foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
	}

	[Fact]
	public void ConnectEnablesViewersAndDisconnectEndsTheFeed() {
		frmTapeSkills main = new frmTapeSkills();
		main.Show();
		int level2 = Level2Connections();
		string[] viewers = {"btnStartTape", "btnL2View1", "btnL2View2", "btnDisconnect"};
		Assert.True(Find<Button>(main, "btnConnect").Enabled);
		Assert.All(viewers, b => Assert.False(Find<Button>(main, b).Enabled));

		Find<Button>(main, "btnConnect").PerformClick();
		Assert.False(Find<Button>(main, "btnConnect").Enabled);
		Assert.All(viewers, b => Assert.True(Find<Button>(main, b).Enabled));

		Find<TextBox>(main, "tbSymbol").Text = "MSFT";
		ListView tape = Open<frmTape>(main, "btnStartTape").lvTape;
		Pump(() => tape.Items.Count > 0);
		Find<Button>(main, "btnDisconnect").PerformClick();
		Assert.True(Find<Button>(main, "btnConnect").Enabled);
		Assert.All(viewers, b => Assert.False(Find<Button>(main, b).Enabled));
		// Rows already queued by BeginInvoke before Disconnect get 300 ms to be drawn. The count
		// must then hold for 1.5 s, and fewer than three rows shows the feed stopped before the
		// tape was complete.
		Pump(() => false, 300);
		int rows = tape.Items.Count;
		Pump(() => false, 1500);
		Assert.Equal(rows, tape.Items.Count);
		Assert.True(rows < MsftTape.Length);

		Find<Button>(main, "btnConnect").PerformClick();
		Assert.Equal(MsftTape, Await(Open<frmTape>(main, "btnStartTape").lvTape, MsftTape));
		// After Connect, Disconnect and Connect, there is exactly one Level II connection more
		// than at the start.
		Assert.Equal(level2 + 1, Level2Connections());
	}

	[Fact]
	public void RawLevelIIShowsNewestFirstUntilStopWatchOrClose() {
		int level2 = Level2Connections();
		frmLevelIIRaw raw = new frmLevelIIRaw();
		raw.Show();
		raw.StartWatch("MSFT");
		string[] expected = {
			"GSCO 400 27.5 27.52 200 52 R GSCO", "MSCO 100 27.5 27.53 200 52 R MSCO", "GSCO 300 27.48 27.51 100 52 R GSCO",
			"ARCA 200 27.49 27.52 400 52 R ARCA", "NSDQ 500 27.49 27.51 300 52 R NSDQ", "- - - - - - - -"};
		Pump(() => Rows(raw.lvRawLevelII).Take(6).SequenceEqual(expected));
		Assert.Equal(expected, Rows(raw.lvRawLevelII).Take(6));

		Func<int> shown = () => Rows(raw.lvRawLevelII).Count(r => !r.StartsWith("-"));
		// A repeated w makes the feed replay MSFT from its first line, so rows keep arriving until
		// the second StopWatch; after that the count must stay still.
		raw.StopWatch("MSFT");
		raw.StartWatch("MSFT");
		Pump(() => shown() > 5);
		raw.StopWatch("MSFT");
		Pump(() => false, 300);
		int rows = shown();
		Pump(() => false, 1500);
		Assert.Equal(rows, shown());
		Assert.True(rows < 10);

		raw.Close();
		// Closing the raw window must bring the Level II connections back to the count taken at
		// the start.
		Pump(() => Level2Connections() == level2, 1000);
		Assert.Equal(level2, Level2Connections());
	}

	[Fact]
	public void EmptySymbolOpensNoWindow() {
		frmTapeSkills main = Connected("");
		foreach (string button in new[] {"btnStartTape", "btnL2View1", "btnL2View2"}) {
			Find<Button>(main, button).PerformClick();
			Assert.Single(Application.OpenForms.Cast<Form>());
			Assert.Equal("No Symbol Found", Status(main));
		}
	}

	[Fact]
	public void TapeShowsTradesNewestFirst() {
		frmTapeSkills main = Connected("MSFT");
		ListView tape = Open<frmTape>(main, "btnStartTape").lvTape;
		Assert.Equal("Started L1 Ticker View with MSFT", Status(main));
		Assert.Equal(MsftTape, Await(tape, MsftTape));
	}

	[Fact]
	public void OrderBookView1ShowsEachMarketMakersLatestQuote() {
		frmTapeSkills main = Connected("MSFT");
		frmOrderBookView1 msft = Open<frmOrderBookView1>(main, "btnL2View1");
		Assert.Equal("Started L2 View 1 with MSFT", Status(main));
		Find<TextBox>(main, "tbSymbol").Text = "INTC";
		frmOrderBookView1 intc = Open<frmOrderBookView1>(main, "btnL2View1");
		Assert.Equal("Started L2 View 1 with INTC", Status(main));

		// Bids run highest first and asks lowest first, with equal prices in the order the market
		// makers first quoted. INTC's lists are read without waiting once MSFT's are complete.
		string[] bids = {"GSCO 27.5 400", "MSCO 27.5 100", "NSDQ 27.49 500", "ARCA 27.49 200"};
		Assert.Equal(bids, Await(msft.lvBids, bids));
		string[] asks = {"NSDQ 27.51 300", "ARCA 27.52 400", "GSCO 27.52 200", "MSCO 27.53 200"};
		Assert.Equal(asks, Await(msft.lvAsks, asks));
		// Waits for the last MSFT trade, 50 at 27.51, to reach the label.
		Pump(() => msft.lblLast.Text.Contains("x 50"));
		Assert.Equal("Last 27.51 x 50   Bid 27.51   Ask 27.52", msft.lblLast.Text);
		Assert.Equal(new[] {"NSDQ 20.1 1000", "ARCA 20.09 500"}, Rows(intc.lvBids));
		Assert.Equal(new[] {"NSDQ 20.12 800", "ARCA 20.13 500"}, Rows(intc.lvAsks));
	}

	[Fact]
	public void OrderBookView2SumsPriceLevels() {
		// The view 1 book summed per price: bid 27.5 is GSCO 400 + MSCO 100 = 500 from 2 MMIDs,
		// and ask 27.52 is ARCA 400 + GSCO 200 = 600. Levels stay best first because GroupBy keeps
		// first-appearance order.
		frmOrderBookView1 view = Open<frmOrderBookView2>(Connected("MSFT"), "btnL2View2");
		string[] bids = {"27.5 500 2", "27.49 700 2"};
		Assert.Equal(bids, Await(view.lvBids, bids));
		string[] asks = {"27.51 300 1", "27.52 600 2", "27.53 200 1"};
		Assert.Equal(asks, Await(view.lvAsks, asks));
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace OneUnified.IQFeed.Forms {
	/// <summary>
	/// The order book by price level: per price, the summed size and how many market makers quote it.
	/// </summary>
	public class frmOrderBookView2 : frmOrderBookView1 {
		public frmOrderBookView2() {
			string[] titles = {"Price", "Size", "MMIDs"};
			for (int i = 0; i < titles.Length; i++) {
				lvBids.Columns[i].Text = titles[i];
				lvAsks.Columns[i].Text = titles[i];
			}
		}

		protected override void FillList(ListView lv, IEnumerable<Tuple<string, double, int>> quotes) {
			lv.Items.Clear();
			foreach (IGrouping<double, Tuple<string, double, int>> level in quotes.GroupBy(q => q.Item2)) {
				lv.Items.Add(new ListViewItem(new string[] {level.Key.ToString(), level.Sum(q => q.Item3).ToString(), level.Count().ToString()}));
			}
		}
	}
}

// Form1.KasaKapsamlari.cs'ten taşındı: sayfaların kullanılmayan kapanış ikizleri (af, ax); derlemeye girmez.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Label = System.Windows.Forms.Label;
using MessageBox = System.Windows.Forms.MessageBox;
using ProgressBar = System.Windows.Forms.ProgressBar;
using SystemIO = System.IO.File;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Keeps the customer grid, the search box and a cached filter together. Every action ends
        /// by calling ss, so the grid is rebuilt after any dialog that may have changed customers.
        /// </summary>
        private sealed class ax
        {
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            /// <summary>
            /// Filter used by ss. While it is null, ss stores st here on first use. Because st
            /// reads txtAra.Text on every call, the cached delegate always matches against the
            /// current search text.
            /// </summary>
            public System.Func<VeresiyeMusteri, bool> sr;

            internal void ss()
            {
                // Rebuilds the grid from scratch. It keeps customers that pass the filter and
                // orders them descending by af.lg.nv. Each balance is shown with two decimals and
                // coloured red when positive, otherwise green. For example, a balance of 150.5
                // shows as 150,50 ₺ (under a Turkish culture) in red, and 0 shows in green.
                dgv.Rows.Clear(); foreach (var c in MarketVeritabani.Veri.Musteriler.Where(sr ?? (sr = st)).OrderByDescending(af.lg.nv)) { int r=dgv.Rows.Add(c.ID,c.AdSoyad,c.Telefon,c.AdresNot,$"{c.Bakiye:N2} ₺"); dgv.Rows[r].Cells["Bakiye"].Style.ForeColor=c.Bakiye>0?Form1.RenkKirmizi:Form1.RenkYesil; }
            }
            internal bool st(VeresiyeMusteri x)
            {
                // The name match lower-cases both sides with the current culture, while the phone
                // match is case-sensitive and uses the raw text. An empty search box matches every
                // customer, because Contains with an empty string is true.
                return x.AdSoyad.ToLower().Contains(txtAra.Text.ToLower()) || x.Telefon.Contains(txtAra.Text);
            }
            internal void su()
            {
                // Takes the ID cell of the first selected row and opens the first customer with
                // that ID in a modal dialog, then refreshes. Nothing happens if no row is selected
                // or no customer has that ID.
                if (dgv.SelectedRows.Count > 0) { var c = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value)); if (c != null) { new MusteriCariMerkeziForm(c).ShowDialog(); ss(); } }
            }
            internal void sw(object s, System.EventArgs e)
            {
                // The aging dialog is modal, so the refresh runs only after it closes.
                new VeresiyeYaslandirmaForm().ShowDialog(); ss();
            }
            /// <summary>
            /// Both the double-click and the button route to su, so they act on the selected row,
            /// not on the clicked cell.
            /// </summary>
            internal void sx(object s, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                su();
            }
            internal void sy(object s, System.EventArgs e)
            {
                su();
            }
            internal void sz(object s, System.EventArgs e)
            {
                // Only reruns ss; the new search text is picked up through st.
                ss();
            }
            internal void ta(object s, System.EventArgs e)
            {
                // Opens the customer dialog with a null argument and refreshes after it closes.
                new MarketMusteriForm(null).ShowDialog(); ss();
            }
        }

        private sealed partial class af
        {
            /// <summary>
            /// Collapses one product-and-unit group into a single summary. It sums net quantity,
            /// total and profit, counts the rows and takes the latest date. For example, two rows
            /// with quantities 2 and 3 and totals 20 and 30 give 5, 50 and a count of 2. GroupBy
            /// never yields an empty group, so Max always has a value.
            /// </summary>
            internal n<string, string, decimal, decimal, decimal, int, System.DateTime> ov(System.Linq.IGrouping<l<string, string>, j<System.DateTime, string, string, string, decimal, decimal, decimal, string>> g)
            {
                return new n<string, string, decimal, decimal, decimal, int, System.DateTime>(
                    g.Key.UrunAdi,
                    g.Key.Birim, 
                    System.Linq.Enumerable.Sum(g, x => x.NetMiktar), 
                    System.Linq.Enumerable.Sum(g, x => x.Toplam), 
                    System.Linq.Enumerable.Sum(g, x => x.Kar), 
                    System.Linq.Enumerable.Count(g), 
                    System.Linq.Enumerable.Max(g, x => x.Tarih));
            }
            /// <summary>
            /// Key selector on the summary's total quantity.
            /// </summary>
            internal decimal pa(n<string, string, decimal, decimal, decimal, int, System.DateTime> x)
            {
                return x.ToplamMiktar;
            }
            /// <summary>
            /// Exact complement of pf, so every row falls into exactly one of the two sets. Kg, kg
            /// and KG all count as kilograms.
            /// </summary>
            internal bool pc(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return !x.Birim.Equals("Kg", System.StringComparison.OrdinalIgnoreCase);
            }
            /// <summary>
            /// Returns the same value as pg and pk.
            /// </summary>
            internal decimal pe(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.NetMiktar;
            }
            internal bool pf(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Birim.Equals("Kg", System.StringComparison.OrdinalIgnoreCase);
            }
            internal decimal pg(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.NetMiktar;
            }
            /// <summary>
            /// Returns the same value as pm.
            /// </summary>
            internal System.DateTime ph(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Tarih;
            }
            /// <summary>
            /// Returns the same value as pj.
            /// </summary>
            internal string pi(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.UrunAdi;
            }
            internal string pj(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.UrunAdi;
            }
            internal decimal pk(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.NetMiktar;
            }
            /// <summary>
            /// Key selector on the row total.
            /// </summary>
            internal decimal pl(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Toplam;
            }
            internal System.DateTime pm(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Tarih;
            }
        }
    }
}

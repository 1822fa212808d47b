/*
 * Drives the cash-report screen and the settings page of the main form through small helper
 * classes that hold the state their handlers share. xt reacts to filter changes and quick-range
 * buttons by resetting the date pickers and hour combos, then calling bdc. It also prints the
 * report from the last computed totals and opens a modal dialog that records an expense and calls
 * bdc again once it succeeds. xv, xw and xx supply the predicates and row projection for filtering
 * receipts and movements by time and matching them up. yb keeps the staff grid in step with
 * MarketVeritabani.Veri.Kullanicilar, and yd saves receipt settings, restores or uploads backups
 * and opens the add-on and licence forms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private sealed partial class xt
        {
            /// <summary>
            /// These five handlers and bdd..bdh only forward to bdc, so any control wired to them
            /// re-runs it with whatever dtpBas, dtpBit and the hour combos hold at that moment.
            /// </summary>
            internal void bdd(object s, System.EventArgs e) { bdc(); }
            internal void bde(object s, System.EventArgs e) { bdc(); }
            internal void bdf(object s, System.EventArgs e) { bdc(); }
            internal void bdg(object s, System.EventArgs e) { bdc(); }
            internal void bdh(object s, System.EventArgs e) { bdc(); }
            /// <summary>
            /// Sets both pickers to today and the hour combos to their first item and their 24th
            /// item (index 23), so the range covers the whole day; the combos must hold at least 24
            /// items or the index assignment throws.
            /// </summary>
            internal void bdi(object s, System.EventArgs e) { dtpBas.Value = System.DateTime.Today; dtpBit.Value = System.DateTime.Today; cmbBasSaat.SelectedIndex = 0; cmbBitSaat.SelectedIndex = 23; bdc(); }
            /// <summary>
            /// Same as the previous handler but shifted back one day: both pickers get yesterday,
            /// with the first and 24th hour items.
            /// </summary>
            internal void bdj(object s, System.EventArgs e) { dtpBas.Value = System.DateTime.Today.AddDays(-1); dtpBit.Value = System.DateTime.Today.AddDays(-1); cmbBasSaat.SelectedIndex = 0; cmbBitSaat.SelectedIndex = 23; bdc(); }
            /// <summary>
            /// Builds the first day of the current month from today's year and month, so the range
            /// runs from that day to today; on the first of a month both pickers hold the same day.
            /// </summary>
            internal void bdk(object s, System.EventArgs e) { dtpBas.Value = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1); dtpBit.Value = System.DateTime.Today; cmbBasSaat.SelectedIndex = 0; cmbBitSaat.SelectedIndex = 23; bdc(); }
            /// <summary>
            /// Prints from the son* fields and the picker values as they stand, so it reflects the
            /// last bdc run rather than recomputing totals.
            /// </summary>
            internal void bdl(object s, System.EventArgs e) { bda.HtmlZRaporuYazdir(sonNakitSatis, sonKartSatis, sonVeresiyeSatis, sonTahsilat, sonGider, sonNetKasa, sonCiro, sonFisSayisi, dtpBas.Value, dtpBit.Value); }
            /// <summary>
            /// Builds a borderless modal expense dialog entirely in code, waits for it, and calls
            /// bdc only when it closes with OK; the form is disposed in finally because ShowDialog
            /// does not dispose it.
            /// </summary>
            internal void bdm(object s, System.EventArgs e)
            {
                // FormBorderStyle.None removes the system frame and title bar, which is why the
                // dialog paints its own border and adds its own header and close button below.
                System.Windows.Forms.Form frmGider = new System.Windows.Forms.Form { Text = va.aff.kG(), Size = new System.Drawing.Size(460, 435), StartPosition = System.Windows.Forms.FormStartPosition.CenterParent, FormBorderStyle = System.Windows.Forms.FormBorderStyle.None, BackColor = System.Drawing.Color.White };
                try
                {
                    // Draws a 2-pixel rectangle inset by one pixel on each edge, so the frame
                    // stays inside the client area whatever size the form has.
                    frmGider.Paint += (s2, e2) => {
                        using (System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Color.FromArgb(203, 213, 225), 2)) e2.Graphics.DrawRectangle(p, 1, 1, frmGider.Width - 2, frmGider.Height - 2);
                    };

                    System.Windows.Forms.Panel pnlBaslik = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 54, BackColor = System.Drawing.Color.FromArgb(15, 23, 42), Padding = new System.Windows.Forms.Padding(16, 0, 12, 0) };
                    pnlBaslik.Controls.Add(new System.Windows.Forms.Label { Text = va.aff.LE(), Font = new System.Drawing.Font(va.aff.K(), 11F, System.Drawing.FontStyle.Bold), ForeColor = System.Drawing.Color.White, Dock = System.Windows.Forms.DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft });
                    // The header close button sets DialogResult to Cancel, which ends the modal
                    // loop the same way the Cancel button does.
                    System.Windows.Forms.Button btnX = new System.Windows.Forms.Button { Text = va.aff.ag(), Dock = System.Windows.Forms.DockStyle.Right, Width = 40, FlatStyle = System.Windows.Forms.FlatStyle.Flat, ForeColor = System.Drawing.Color.FromArgb(148, 163, 184), BackColor = System.Drawing.Color.Transparent, Font = new System.Drawing.Font(va.aff.K(), 11F, System.Drawing.FontStyle.Bold), Cursor = System.Windows.Forms.Cursors.Hand };
                    btnX.FlatAppearance.BorderSize = 0;
                    btnX.Click += (s2, e2) => { frmGider.DialogResult = System.Windows.Forms.DialogResult.Cancel; };
                    pnlBaslik.Controls.Add(btnX);

                    System.Windows.Forms.Panel pnlIcerik = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, Padding = new System.Windows.Forms.Padding(22, 16, 22, 10) };
                    System.Windows.Forms.Label lblTutarBaslik = new System.Windows.Forms.Label { Text = va.aff.Le(), Font = new System.Drawing.Font(va.aff.K(), 8.5F, System.Drawing.FontStyle.Bold), ForeColor = System.Drawing.Color.FromArgb(71, 85, 105), Location = new System.Drawing.Point(22, 14), AutoSize = true };
                    System.Windows.Forms.Panel pnlTutarKutu = new System.Windows.Forms.Panel { Location = new System.Drawing.Point(22, 36), Size = new System.Drawing.Size(416, 46), BackColor = System.Drawing.Color.FromArgb(254, 242, 242), Padding = new System.Windows.Forms.Padding(10, 6, 10, 6) };
                    pnlTutarKutu.Paint += (s2, e2) => { using (System.Drawing.Pen penK = new System.Drawing.Pen(Form1.RenkKirmizi, 1.5f)) e2.Graphics.DrawRectangle(penK, 0, 0, pnlTutarKutu.Width - 1, pnlTutarKutu.Height - 1); };
                    // The amount box starts with the text from va.aff.LF(); the Shown handler
                    // selects all of it so the first keystroke replaces it.
                    System.Windows.Forms.TextBox txtGiderTutar = new System.Windows.Forms.TextBox { Text = va.aff.LF(), Dock = System.Windows.Forms.DockStyle.Fill, Font = new System.Drawing.Font(va.aff.ah(), 18F, System.Drawing.FontStyle.Bold), BackColor = System.Drawing.Color.FromArgb(254, 242, 242), ForeColor = Form1.RenkKirmizi, BorderStyle = System.Windows.Forms.BorderStyle.None, TextAlign = System.Windows.Forms.HorizontalAlignment.Right };
                    pnlTutarKutu.Controls.Add(txtGiderTutar);

                    System.Windows.Forms.FlowLayoutPanel flpHizli = new System.Windows.Forms.FlowLayoutPanel { Location = new System.Drawing.Point(22, 88), Size = new System.Drawing.Size(416, 34), Margin = new System.Windows.Forms.Padding(0) };
                    // Each quick button writes its own amount; foreach gives every iteration a
                    // fresh t, so the button showing 200 writes 200 rather than the last value of
                    // the loop.
                    foreach (int t in new int[] { 50, 100, 200, 500, 1000 })
                    {
                        System.Windows.Forms.Button btnH = new System.Windows.Forms.Button { Text = t + va.aff.cd(), Size = new System.Drawing.Size(78, 28), Margin = new System.Windows.Forms.Padding(0, 0, 6, 0), BackColor = System.Drawing.Color.FromArgb(241, 245, 249), ForeColor = System.Drawing.Color.FromArgb(30, 41, 59), Font = new System.Drawing.Font(va.aff.K(), 8.5F, System.Drawing.FontStyle.Bold), FlatStyle = System.Windows.Forms.FlatStyle.Flat, Cursor = System.Windows.Forms.Cursors.Hand };
                        btnH.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(203, 213, 225);
                        // Focus and SelectAll after filling let the user overwrite the quick
                        // amount at once or confirm it with Enter.
                        btnH.Click += (s2, e2) => { txtGiderTutar.Text = t.ToString(); txtGiderTutar.Focus(); txtGiderTutar.SelectAll(); };
                        flpHizli.Controls.Add(btnH);
                    }

                    System.Windows.Forms.Label lblGiderTipi = new System.Windows.Forms.Label { Text = va.aff.Lf(), Font = new System.Drawing.Font(va.aff.K(), 8.5F, System.Drawing.FontStyle.Bold), ForeColor = System.Drawing.Color.FromArgb(71, 85, 105), Location = new System.Drawing.Point(22, 132), AutoSize = true };
                    System.Windows.Forms.FlowLayoutPanel flpGiderTipi = new System.Windows.Forms.FlowLayoutPanel { Location = new System.Drawing.Point(22, 154), Size = new System.Drawing.Size(416, 68) };
                    System.Windows.Forms.TextBox txtAciklama = new System.Windows.Forms.TextBox { Text = va.aff.LG(), Font = new System.Drawing.Font(va.aff.K(), 11F, System.Drawing.FontStyle.Bold), BackColor = System.Drawing.Color.White, ForeColor = System.Drawing.Color.FromArgb(15, 23, 42), BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle, Location = new System.Drawing.Point(22, 250), Size = new System.Drawing.Size(416, 32) };
                    foreach (string tip in new string[] { va.aff.Lg(), va.aff.LH(), va.aff.Lh(), va.aff.LI(), va.aff.Li(), va.aff.LJ() })
                    {
                        System.Windows.Forms.Button btnGT = new System.Windows.Forms.Button { Text = tip, Size = new System.Drawing.Size(133, 29), Margin = new System.Windows.Forms.Padding(0, 0, 5, 5), BackColor = System.Drawing.Color.FromArgb(30, 41, 59), ForeColor = System.Drawing.Color.White, Font = new System.Drawing.Font(va.aff.K(), 8F, System.Drawing.FontStyle.Bold), FlatStyle = System.Windows.Forms.FlatStyle.Flat, Cursor = System.Windows.Forms.Cursors.Hand };
                        btnGT.FlatAppearance.BorderSize = 0;
                        // Copies the type text after its first space into the description, for
                        // example "A B C" gives "B C"; with no space, or a space only at position
                        // 0, the whole text is used.
                        btnGT.Click += (s2, e2) => { int i = tip.IndexOf(' '); txtAciklama.Text = i > 0 ? tip.Substring(i + 1) : tip; txtAciklama.Focus(); };
                        flpGiderTipi.Controls.Add(btnGT);
                    }
                    System.Windows.Forms.Label lblAcik = new System.Windows.Forms.Label { Text = va.aff.Lj(), Font = new System.Drawing.Font(va.aff.K(), 8.5F, System.Drawing.FontStyle.Bold), ForeColor = System.Drawing.Color.FromArgb(71, 85, 105), Location = new System.Drawing.Point(22, 228), AutoSize = true };
                    pnlIcerik.Controls.AddRange(new System.Windows.Forms.Control[] { lblTutarBaslik, pnlTutarKutu, flpHizli, lblGiderTipi, flpGiderTipi, lblAcik, txtAciklama });
                    System.Windows.Forms.Panel pnlAlt = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 64, BackColor = System.Drawing.Color.FromArgb(248, 250, 252), Padding = new System.Windows.Forms.Padding(22, 10, 22, 12) };
                    System.Windows.Forms.Button btnIptal = bda.BarButon(va.aff.Gp(), System.Drawing.Color.FromArgb(100, 116, 139), 120);
                    btnIptal.Dock = System.Windows.Forms.DockStyle.Left;
                    btnIptal.Click += (s2, e2) => { frmGider.DialogResult = System.Windows.Forms.DialogResult.Cancel; };
                    System.Windows.Forms.Button btnOnay = bda.BarButon(va.aff.LK(), Form1.RenkKirmizi, 280);
                    btnOnay.Dock = System.Windows.Forms.DockStyle.Right;
                    btnOnay.Font = new System.Drawing.Font(va.aff.K(), 10F, System.Drawing.FontStyle.Bold);
                    btnOnay.Click += (s2, e2) =>
                    {
                        decimal t;
                        // Replaces va.aff.Cu() with va.aff.CL() before parsing with the current
                        // culture; empty, non-numeric, zero or negative amounts all fall through
                        // to the warning branch.
                        if (decimal.TryParse(txtGiderTutar.Text.Replace(va.aff.Cu(), va.aff.CL()), out t) && t > 0)
                        {
                            // A blank description falls back to va.aff.LG(), the same text the
                            // description box starts with, so an untouched box and an emptied one
                            // store the same value.
                            string aciklama = string.IsNullOrWhiteSpace(txtAciklama.Text) ? va.aff.LG() : txtAciklama.Text.Trim();
                            // The movement is stored with 0 as its first argument and is written
                            // before the log entry; if either call throws, DialogResult is not set
                            // and the dialog stays open.
                            MarketVeritabani.CariHareketEkle(0, va.aff.kH(), va.aff.kG(), aciklama, t, Form1.AktifKullanici.AdSoyad);
                            MarketVeritabani.LogEkle(va.aff.kG(), t.ToString(va.aff.cD()) + va.aff.LO() + aciklama + va.aff.Lo(), va.aff.BM());
                            // Setting DialogResult on a modal form closes it, and ShowDialog then
                            // returns OK to the caller below.
                            frmGider.DialogResult = System.Windows.Forms.DialogResult.OK;
                        }
                        else { System.Windows.Forms.MessageBox.Show(va.aff.LP(), va.aff.Lp(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning); txtGiderTutar.Focus(); }
                    };
                    // Each bottom button is docked to its own side of pnlAlt, so the order in
                    // which they are added does not affect where they sit.
                    pnlAlt.Controls.Add(btnOnay);
                    pnlAlt.Controls.Add(btnIptal);
                    // The Fill panel is added before the Bottom and Top panels, so docking lays
                    // out the header and footer first and the content takes only the space left
                    // between them.
                    frmGider.Controls.Add(pnlIcerik);
                    frmGider.Controls.Add(pnlAlt);
                    frmGider.Controls.Add(pnlBaslik);
                    // Enter triggers the confirm handler and Escape triggers the Cancel button,
                    // whose handler sets DialogResult to Cancel.
                    frmGider.AcceptButton = btnOnay;
                    frmGider.CancelButton = btnIptal;
                    frmGider.Shown += (s2, e2) => { txtGiderTutar.Focus(); txtGiderTutar.SelectAll(); };
                    // bdc runs only after a successful save; cancelling or closing through the
                    // header leaves the report as it was.
                    if (frmGider.ShowDialog() == System.Windows.Forms.DialogResult.OK) bdc();
                }
                finally { if (frmGider != null) frmGider.Dispose(); }
            }
        }

        /// <summary>
        /// Predicate holder that matches a Toptanci whose ID equals tId; tId must be set before bdn
        /// is passed to a search.
        /// </summary>
        private sealed class xu 
        { 
            public int tId; 
            internal bool bdn(Toptanci x) { return x.ID == tId; } 
        }
        /// <summary>
        /// Time-window predicates; b1 and b2 are both inclusive bounds and must be set before any
        /// method is used.
        /// </summary>
        private sealed class xv
        {
            public System.DateTime b1;
            public System.DateTime b2;
            internal bool bdo(SatisFisi x) { return x.Tarih >= b1 && x.Tarih <= b2; }
            /// <summary>
            /// The exclusion test on va.aff.ID() ignores case, but the two inclusion tests use the
            /// default ordinal comparison of string.Contains and so are case-sensitive; a row
            /// passes if it contains either va.aff.IA() or va.aff.Ib().
            /// </summary>
            internal bool bdp(CariHareket x) { return x.Tarih >= b1 && x.Tarih <= b2 && !x.IslemTuru.Contains(va.aff.ID(), System.StringComparison.OrdinalIgnoreCase) && (x.IslemTuru.Contains(va.aff.IA()) || x.IslemTuru.Contains(va.aff.Ib())); }
            /// <summary>
            /// Needs an exact, case-sensitive match with va.aff.kG(), the same string the expense
            /// dialog passes to CariHareketEkle.
            /// </summary>
            internal bool bdq(CariHareket x) { return x.Tarih >= b1 && x.Tarih <= b2 && x.IslemTuru == va.aff.kG(); }
            /// <summary>
            /// A supplier movement counts only if its IslemTuru contains both va.aff.Ib() and
            /// va.aff.BC() and none of the eight excluded strings, all compared ignoring case;
            /// adding a new movement type means checking it against every exclusion here.
            /// </summary>
            internal bool bdr(ToptanciHareket x) { return x.Tarih >= b1 && x.Tarih <= b2 && x.IslemTuru.Contains(va.aff.Ib(), System.StringComparison.OrdinalIgnoreCase) && x.IslemTuru.Contains(va.aff.BC(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.Lk(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.LL(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.Ll(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.LM(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.Lm(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.Kp(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.KQ(), System.StringComparison.OrdinalIgnoreCase) && !x.IslemTuru.Contains(va.aff.LN(), System.StringComparison.OrdinalIgnoreCase); }
        }
        /// <summary>
        /// Pairs a CariHareket with the supplier payment in tOdeme by absolute amount and time, so
        /// sign differences between the two ledgers are ignored.
        /// </summary>
        private sealed class xw
        {
            public ToptanciHareket tOdeme;
            /// <summary>
            /// The time gap must be strictly under 5 seconds: a payment of -200 and an entry of 200
            /// written 3 seconds later match, while one written 5 seconds later does not.
            /// </summary>
            internal bool bds(CariHareket g) { return System.Math.Abs(g.Tutar) == System.Math.Abs(tOdeme.Tutar) && System.Math.Abs((g.Tarih - tOdeme.Tarih).TotalSeconds) < 5; }
        }
        /// <summary>
        /// Projects one basket line of receipt f into a vc row; on a return, quantity, line total
        /// and profit are negated but the cash, card and credit amounts are copied as they are, and
        /// profit is (BirimFiyat − AlisFiyati) × signed quantity, for example price 12, cost 9,
        /// quantity 2 on a return gives 3 × −2 = −6.
        /// </summary>
        private sealed class xx { public SatisFisi f; internal vc<System.DateTime, string, string, string, decimal, decimal, decimal, decimal, decimal, string, decimal, string> bdt(SepetKalemi k) { return new vc<System.DateTime, string, string, string, decimal, decimal, decimal, decimal, decimal, string, decimal, string>(f.Tarih, string.IsNullOrEmpty(f.MusteriAdi) ? va.aff.Ln() : f.MusteriAdi, k.UrunAdi, string.IsNullOrWhiteSpace(k.Birim) ? va.aff.Hy() : k.Birim, f.IadeMi ? -k.Miktar : k.Miktar, f.IadeMi ? -k.Toplam : k.Toplam, f.NakitTutar, f.KartTutar, f.VeresiyeTutar, f.OdemeTuru ?? va.aff.h(), (k.BirimFiyat - k.AlisFiyati) * (f.IadeMi ? -k.Miktar : k.Miktar), f.KasiyerAdi); } }
        /// <summary>
        /// Holds the expense dialog and the controls its handlers touch, with the same border
        /// painting, cancel, validation, save and focus logic as bdm reading these fields instead
        /// of local variables.
        /// </summary>
        private sealed class xy
        {
            public System.Windows.Forms.Form frmGider;
            public System.Windows.Forms.Panel pnlTutarKutu;
            public System.Windows.Forms.TextBox txtGiderTutar;
            public System.Windows.Forms.TextBox txtAciklama;
            internal void bdu(object s2, System.Windows.Forms.PaintEventArgs e2) {
                using (System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Color.FromArgb(203, 213, 225), 2)) e2.Graphics.DrawRectangle(p, 1, 1, frmGider.Width - 2, frmGider.Height - 2);
            }
            internal void bdv(object s2, System.EventArgs e2) { frmGider.DialogResult = System.Windows.Forms.DialogResult.Cancel; }
            internal void bdw(object s2, System.Windows.Forms.PaintEventArgs e2) { using (System.Drawing.Pen penK = new System.Drawing.Pen(Form1.RenkKirmizi, 1.5f)) e2.Graphics.DrawRectangle(penK, 0, 0, pnlTutarKutu.Width - 1, pnlTutarKutu.Height - 1); }
            internal void bdx(object s2, System.EventArgs e2) { frmGider.DialogResult = System.Windows.Forms.DialogResult.Cancel; }
            /// <summary>
            /// Same rules as the confirm handler in bdm: the amount must parse after the
            /// va.aff.Cu() replacement and be above zero, or a warning is shown and the dialog
            /// stays open.
            /// </summary>
            internal void bdy(object s2, System.EventArgs e2)
            {
                decimal t;
                if (decimal.TryParse(txtGiderTutar.Text.Replace(va.aff.Cu(), va.aff.CL()), out t) && t > 0)
                {
                    string aciklama = string.IsNullOrWhiteSpace(txtAciklama.Text) ? va.aff.LG() : txtAciklama.Text.Trim();
                    MarketVeritabani.CariHareketEkle(0, va.aff.kH(), va.aff.kG(), aciklama, t, Form1.AktifKullanici.AdSoyad);
                    MarketVeritabani.LogEkle(va.aff.kG(), t.ToString(va.aff.cD()) + va.aff.LO() + aciklama + va.aff.Lo(), va.aff.BM());
                    frmGider.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else { System.Windows.Forms.MessageBox.Show(va.aff.LP(), va.aff.Lp(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning); txtGiderTutar.Focus(); }
            }
            internal void bdz(object s2, System.EventArgs e2) { txtGiderTutar.Focus(); txtGiderTutar.SelectAll(); }
        }
        /// <summary>
        /// Quick-amount handler holder; t is the amount written, and bea must point to the xy whose
        /// txtGiderTutar is filled.
        /// </summary>
        private sealed class xz 
        { 
            public int t; 
            public Form1.xy bea;
            internal void beb(object s2, System.EventArgs e2)
            {
                bea.txtGiderTutar.Text = t.ToString();
                bea.txtGiderTutar.Focus();
                bea.txtGiderTutar.SelectAll();
            }
        }
        /// <summary>
        /// Expense-type handler holder; bed keeps only the text after the first space of tip, using
        /// the same rule as the type buttons in bdm.
        /// </summary>
        private sealed class ya 
        { 
            public string tip; 
            public Form1.xy bec;
            internal void bed(object s2, System.EventArgs e2)
            {
                int i = tip.IndexOf(' ');
                bec.txtAciklama.Text = i > 0 ? tip.Substring(i + 1) : tip;
                bec.txtAciklama.Focus();
            }
        }
        
        /// <summary>
        /// Drives the staff grid; bee caches the lookup predicate on first use and reads
        /// dgv.SelectedRows each time it runs, so it always follows the current selection.
        /// </summary>
        private sealed class yb { public System.Windows.Forms.DataGridView dgv; public System.Func<Kullanici, bool> bee;
            internal void bef()
            {
                // Rebuilds every row from MarketVeritabani.Veri.Kullanicilar; the permission
                // column always starts with va.aff.aF(), then adds one entry per granted flag, so
                // a user with YetkiIadeAlma and YetkiZRaporu gets three entries joined by
                // va.aff.kX().
                dgv.Rows.Clear(); foreach (Kullanici k in MarketVeritabani.Veri.Kullanicilar) { System.Collections.Generic.List<string> l = new System.Collections.Generic.List<string>(); l.Add(va.aff.aF()); if (k.YetkiIadeAlma) l.Add(va.aff.KP()); if (k.YetkiFiyatIndirim) l.Add(va.aff.LQ()); if (k.YetkiStokYonetimi) l.Add(va.aff.Lq()); if (k.YetkiVeresiyeDefteri) l.Add(va.aff.Bd()); if (k.YetkiZRaporu) l.Add(va.aff.LR()); dgv.Rows.Add(k.ID, k.KullaniciAdi, k.AdSoyad, k.Rol, string.Join(va.aff.kX(), l)); }
            }
            /// <summary>
            /// Passing null opens the staff form with no existing user; the grid is rebuilt
            /// afterwards whatever the dialog returned.
            /// </summary>
            internal void beg(object s, System.EventArgs e) { using (PersonelYetkiForm frm = new PersonelYetkiForm(null)) frm.ShowDialog(); bef(); }
            /// <summary>
            /// Looks up the selected row's ID from the va.aff.cX() column and opens that user's
            /// form; nothing happens with no selection or when no user has that ID.
            /// </summary>
            internal void beh(object s, System.EventArgs e) { if (dgv.SelectedRows.Count > 0) { Kullanici u = System.Linq.Enumerable.FirstOrDefault(MarketVeritabani.Veri.Kullanicilar, bee ?? (bee = (x => x.ID == System.Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value)))); if (u != null) { using (PersonelYetkiForm frm = new PersonelYetkiForm(u)) frm.ShowDialog(); bef(); } } }
            /// <summary>
            /// Same test as the cached bee lambda; Convert.ToInt32 throws if the cell holds a value
            /// that is not a number.
            /// </summary>
            internal bool bei(Kullanici x) { return x.ID == System.Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value); }
            internal void bej(object s, System.EventArgs e)
            {
                if (dgv.SelectedRows.Count > 0)
                {
                    int id = System.Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value);
                    // The user with ID 1 is never deleted here; a message is shown and the method
                    // returns before any lookup.
                    if (id == 1) { System.Windows.Forms.MessageBox.Show(va.aff.Lr()); return; }
                    Kullanici u = System.Linq.Enumerable.FirstOrDefault(MarketVeritabani.Veri.Kullanicilar, x => x.ID == id);
                    // Removes the user from the in-memory list, then persists with Kaydet and
                    // rebuilds the grid, so the grid only changes after the save call.
                    if (u != null) { MarketVeritabani.Veri.Kullanicilar.Remove(u); MarketVeritabani.Kaydet(); bef(); }
                }
            }
        }
        /// <summary>
        /// Predicate holder that matches a Kullanici whose ID equals id.
        /// </summary>
        private sealed class yc
        {
            public int id;
            internal bool bek(Kullanici x) { return x.ID == id; }
        }
        private sealed partial class yd {
            /// <summary>
            /// Settings-page state: these controls are read when saving, bel is the main form that
            /// gets reloaded and refreshed, and btnBulut is handed to the cloud upload.
            /// </summary>
            public System.Windows.Forms.ComboBox cmbPosModu, cmbKagit;
            public System.Windows.Forms.TextBox tAltNot, tKayan;
            public System.Windows.Forms.CheckBox chkFisteKdv;
            public Form1 bel;
            public System.Windows.Forms.Button btnBulut;
            internal void bem(object s, System.EventArgs e)
            {
                // Index 1 stores va.aff.BQ(); every other index, including −1 with no selection,
                // stores va.aff.hI().
                MarketVeritabani.Veri.PosEkranModu = cmbPosModu.SelectedIndex == 1 ? va.aff.BQ() : va.aff.hI();
                // The paper size is taken from the combo's Text rather than an index, so typed
                // text is stored too; the notes are trimmed before saving.
                MarketVeritabani.Veri.FisAltNotu = tAltNot.Text.Trim(); MarketVeritabani.Veri.MusteriEkraniKayanYazi = tKayan.Text.Trim(); MarketVeritabani.Veri.FisKagitBoyutu = cmbKagit.Text;
                MarketVeritabani.Veri.FisteKdvGoster = chkFisteKdv.Checked; MarketVeritabani.Kaydet(); System.Windows.Forms.MessageBox.Show(va.aff.LS(), va.aff.h());
            }
            /// <summary>
            /// Overwrites the database file at MarketVeritabani.DosyaYolu with the chosen file,
            /// reloads it with Yukle, then runs bel's checks and shows the va.aff.aF() page, in
            /// that order; cancelling the picker changes nothing.
            /// </summary>
            internal void ben(object s, System.EventArgs e) { using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog { Filter = va.aff.Kq() }) { if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK) { System.IO.File.Copy(ofd.FileName, MarketVeritabani.DosyaYolu, true); MarketVeritabani.Yukle(); bel.KopyaKorumaKontrol(); bel.SayfaGoster(va.aff.aF()); } } }
            internal async void beo(object s, System.EventArgs e)
            {
                // async void lets the click handler await the upload without blocking the UI
                // thread; the result tuple supplies the caption as Item1 and the message as Item2.
                var r = await BulutYedekYonetici.BulutaYukleAsync(btnBulut);
                System.Windows.Forms.MessageBox.Show(r.Item2, r.Item1);
            }
            /// <summary>
            /// When CokluKasaModuluAktif is false, the lock form must return OK and set Onaylandi
            /// or the method stops; CheckFileExists = false lets the user choose a path that does
            /// not exist yet, and after switching, bel's protection check, licence badge and page
            /// are refreshed.
            /// </summary>
            internal void bep(object s, System.EventArgs e) { if (!MarketVeritabani.Veri.CokluKasaModuluAktif) { ServisModulKilitForm f = new ServisModulKilitForm(va.aff.Ls(), va.aff.LT()); if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK || !f.Onaylandi) return; } System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog { Filter = va.aff.Lt(), CheckFileExists = false, FileName = va.aff.IK() }; if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK) { MarketVeritabani.VeritabaniYolunuDegistir(ofd.FileName); bel.KopyaKorumaKontrol(); bel.LisansRozetGuncelle(); bel.SayfaGoster(va.aff.ax()); System.Windows.Forms.MessageBox.Show(va.aff.LU()); } }
            /// <summary>
            /// Uses the same gate as the previous handler, but on TeraziModuluAktif, before opening
            /// the scale settings, then shows the va.aff.ax() page again.
            /// </summary>
            internal void beq(object s, System.EventArgs e) { if (!MarketVeritabani.Veri.TeraziModuluAktif) { ServisModulKilitForm f = new ServisModulKilitForm(va.aff.Lu(), va.aff.LV()); if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK || !f.Onaylandi) return; } new TeraziAyarlariForm().ShowDialog(); bel.SayfaGoster(va.aff.ax()); }
            /// <summary>
            /// Uses the same gate, on YazarkasaModuluAktif, before opening the register integration
            /// form, then shows the va.aff.ax() page.
            /// </summary>
            internal void ber(object s, System.EventArgs e) { if (!MarketVeritabani.Veri.YazarkasaModuluAktif) { ServisModulKilitForm f = new ServisModulKilitForm(va.aff.Lv(), va.aff.LW()); if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK || !f.Onaylandi) return; } new YazarkasaEntegrasyonForm().ShowDialog(); bel.SayfaGoster(va.aff.ax()); }
            /// <summary>
            /// Opens the e-invoice form without any module check, then shows the va.aff.ax() page
            /// again.
            /// </summary>
            internal void bes(object s, System.EventArgs e) { new Form1.EFaturaEntegrasyonForm().ShowDialog(); bel.SayfaGoster(va.aff.ax()); }
            /// <summary>
            /// After the licence form closes, updates the badge and rebuilds the window title from
            /// the market name, tax number and active user's name, so it reflects any data changed
            /// in that form.
            /// </summary>
            internal void bet(object s, System.EventArgs e) { new MarketLisansForm().ShowDialog(); bel.LisansRozetGuncelle(); bel.Text = va.aff.Lw() + MarketVeritabani.Veri.MarketAdi + va.aff.al() + MarketVeritabani.Veri.MarketVergiNo + va.aff.LX() + Form1.AktifKullanici.AdSoyad + va.aff.Lx(); bel.SayfaGoster(va.aff.ax()); }
        }
    }
}

/*
 * Lists every customer with a positive balance, aged by days since their latest account movement,
 * and lets the user filter, search, open an account or send a reminder. The constructor builds the
 * search box, four filter chips, the grid and a summary strip, then wires them all to
 * ListeyiYenile. ListeyiYenile rebuilds every row from MarketVeritabani.Veri on each call, reading
 * the search text and aktifFiltre as shared state. The button column hands the row's customer and
 * day count to WhatsAppHatirlatmaGonder. Double-clicking a row opens the account dialog and
 * refreshes the list after it closes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    /// <summary>
    /// Yoldaki Veresiyeleri Yaşlandırma Listesi (30/60+ gün ödenmemiş müşteri takibi) paneli.
    /// </summary>
    public class VeresiyeYaslandirmaForm : MarketDialogBase
    {
        private DataGridView dgv = null!;
        private TextBox txtAra = null!;
        private Label lblOzet = null!;
    
        /// <summary>
        /// Holds the code of the selected chip and starts equal to the first chip's code, so the
        /// first load keeps every row. ListeyiYenile compares it by string equality against the
        /// chip codes.
        /// </summary>
        private string aktifFiltre = va.aff.oP();

        public VeresiyeYaslandirmaForm()
        {
            this.Kur(va.aff.oO(), va.aff.oo(), 1040, 620, Form1.RenkTuruncu);

            // ── Üst: filtre + arama çubuğu ──
            var pnlTop = new Panel { Dock = DockStyle.Top, Height = 46, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(0, 4, 0, 6) };
            var flpTop = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

            txtAra = new TextBox
            {
                PlaceholderText = va.aff.op(), Width = 220,
                Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), Margin = new Padding(0, 2, 10, 0)
            };
            // The second argument is each chip's filter code, but the button does not carry it.
            // The Click handlers further down assign the same codes to aktifFiltre, so each pair
            // must be kept matching by hand.
            var btnTumu = MakeChip(va.aff.oQ(), va.aff.oP(), Form1.RenkAktifTab);
            var btnGec30 = MakeChip(va.aff.oq(), va.aff.oR(), Form1.RenkTuruncu);
            var btnGec60 = MakeChip(va.aff.or(), va.aff.oS(), Form1.RenkKirmizi);
            var btnLimit = MakeChip(va.aff.os(), va.aff.oT(), Form1.RenkMor);

            flpTop.Controls.AddRange(new Control[] { txtAra, btnTumu, btnGec30, btnGec60, btnLimit });
            pnlTop.Controls.Add(flpTop);

            // ── Alt: özet şeridi ──
            var pnlOzet = new Panel { Dock = DockStyle.Bottom, Height = 36, BackColor = Form1.RenkKoyuBar, Padding = new Padding(12, 6, 12, 6) };
            lblOzet = new Label
            {
                Text = va.aff.ot(), Dock = DockStyle.Fill,
                Font = new Font(va.aff.ah(), 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21),
                TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false
            };
            pnlOzet.Controls.Add(lblOzet);

            // ── Ortadaki ızgara ──
            dgv = Form1.ModernGrid();
            // Column names are the keys used later to read and colour cells. The order of these
            // Add calls must match the value order passed to Rows.Add in ListeyiYenile. FillWeight
            // values only set relative widths.
            dgv.Columns.Add(va.aff.cX(), va.aff.cx());
            dgv.Columns[va.aff.cX()].FillWeight = 35f;
            dgv.Columns.Add(va.aff.Ds(), va.aff.oU());
            dgv.Columns[va.aff.Ds()].FillWeight = 135f;
            dgv.Columns.Add(va.aff.Dt(), va.aff.Dt());
            dgv.Columns[va.aff.Dt()].FillWeight = 85f;
            dgv.Columns.Add(va.aff.ou(), va.aff.oV());
            dgv.Columns[va.aff.ou()].FillWeight = 85f;
            dgv.Columns.Add(va.aff.ov(), va.aff.oW());
            dgv.Columns[va.aff.ov()].FillWeight = 65f;
            dgv.Columns.Add(va.aff.ow(), va.aff.oX());
            dgv.Columns[va.aff.ow()].FillWeight = 95f;
            dgv.Columns.Add(va.aff.ox(), va.aff.oY());
            dgv.Columns[va.aff.ox()].FillWeight = 100f;
            dgv.Columns.Add(va.aff.Dv(), va.aff.oy());
            dgv.Columns[va.aff.Dv()].FillWeight = 80f;

            // Shows the same fixed text in every row, and CellContentClick recognises a click on
            // it by this column's name.
            dgv.Columns.Add(new DataGridViewButtonColumn
            {
                Name = va.aff.oZ(), HeaderText = va.aff.oz(), Text = va.aff.PA(), UseColumnTextForButtonValue = true,
                FillWeight = 75f, FlatStyle = FlatStyle.Flat
            });
            dgv.CellContentClick += (s, e) =>
            {
                // Clicks on the header row arrive with RowIndex -1 and are ignored.
                if (e.RowIndex < 0) return;
                if (dgv.Columns[e.ColumnIndex].Name == va.aff.oZ())
                {
                    int id = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells[va.aff.cX()].Value);
                    var musteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == id);
                    if (musteri != null)
                    {
                        // Recovers the day count from the displayed text by keeping only its
                        // digits. If no number can be parsed, 0 is used, so the message takes the
                        // under-30 wording.
                        int gecen = int.TryParse(new string((dgv.Rows[e.RowIndex].Cells[va.aff.ov()].Value?.ToString() ?? va.aff.bm()).Where(char.IsDigit).ToArray()), out int g) ? g : 0;
                        VeresiyeYaslandirmaForm.WhatsAppHatirlatmaGonder(musteri, gecen);
                    }
                }
            };
            dgv.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                int id = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells[va.aff.cX()].Value);
                var musteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == id);
                if (musteri != null)
                {
                    // ShowDialog blocks until the account dialog closes, and the list is then
                    // rebuilt so changed balances and movements show up.
                    using (var cariForm = new MusteriCariMerkeziForm(musteri)) cariForm.ShowDialog();
                    ListeyiYenile();
                }
            };

            // ── Olaylar ──
            txtAra.TextChanged += (s, e) => ListeyiYenile();
            btnTumu.Click += (s, e) => { aktifFiltre = va.aff.oP(); ListeyiYenile(); };
            btnGec30.Click += (s, e) => { aktifFiltre = va.aff.oR(); ListeyiYenile(); };
            btnGec60.Click += (s, e) => { aktifFiltre = va.aff.oS(); ListeyiYenile(); };
            btnLimit.Click += (s, e) => { aktifFiltre = va.aff.oT(); ListeyiYenile(); };

            // ── Önce Fill olan dgv, sonra üst ve alt paneller
            PnlGovde.Controls.Add(dgv);
            PnlGovde.Controls.Add(pnlTop);
            PnlGovde.Controls.Add(pnlOzet);

            // Must run after dgv, txtAra and lblOzet exist, because ListeyiYenile writes to all
            // three.
            ListeyiYenile();

            var btnKapat = AltButonlar(va.aff.Jo(), 0, Form1.RenkKoyuBar);
            btnKapat.Click += (s, e) => Close();
        }

        private void ListeyiYenile()
        {
            // Each refresh is a full rebuild, so rows never accumulate across filter or search
            // changes.
            dgv.Rows.Clear();
            // The name is compared in lower case, but the phone is compared with the raw query, so
            // a phone search must match the stored format.
            string q = txtAra.Text.Trim().ToLower();

            // Only customers whose balance is above zero are aged, so settled accounts never
            // appear.
            var liste = MarketVeritabani.Veri.Musteriler
                .Where(m => m.Bakiye > 0)
                .Where(m => string.IsNullOrEmpty(q) || m.AdSoyad.ToLower().Contains(q) || m.Telefon.Contains(q))
                .Select(m =>
                {
                    // A movement counts if it has the customer's ID.
                    // The newest Tarih wins, and ties go to the highest movement ID. All movements
                    // are scanned once per customer.
                    var son = MarketVeritabani.Veri.CariHareketler
                        .Where(h => h.MusteriID == m.ID)
                        .OrderByDescending(h => h.Tarih)
                        .ThenByDescending(h => h.ID)
                        .FirstOrDefault();
                    // With no movement, today is used, so the customer shows 0 days while the date
                    // column shows fixed text.
                    DateTime sonTarih = son?.Tarih ?? DateTime.Today;
                    // Counts whole calendar days, and future dates clamp to 0. For example, a last
                    // movement on the 1st with today the 15th gives 14.
                    int gun = Math.Max(0, (int)(DateTime.Today - sonTarih.Date).TotalDays);
                    // Bands are 60 and over, 30–59, 15–29 and under 15. For example, 45 days falls
                    // into the second band.
                    string dilim = gun >= 60 ? va.aff.UU() : gun >= 30 ? va.aff.Ut() : gun >= 15 ? va.aff.UT() : va.aff.Us();
                    // Limit use in percent: a balance of 800 against a limit of 1000 gives 80,
                    // which meets the near-limit rule. A zero limit gives 0.
                    double doluluk = m.KrediLimiti > 0 ? (double)(m.Bakiye / m.KrediLimiti) * 100d : 0d;
                    string limitMetin = m.KrediLimiti > 0
                        ? m.Bakiye.ToString(va.aff.UV()) + va.aff.ks() + m.KrediLimiti.ToString(va.aff.UV()) + va.aff.Uv() + doluluk.ToString(va.aff.bm()) + va.aff.aP()
                        : va.aff.Uu();
                    return new
                    {
                        Musteri = m,
                        SonTarihStr = son != null ? son.Tarih.ToString(va.aff.eG()) : va.aff.bh(),
                        GecenGun = gun,
                        Dilim = dilim,
                        Doluluk = doluluk,
                        LimitMetin = limitMetin
                    };
                })
                .Where(x =>
                {
                    // The three codes keep 30+ days, 60+ days, or a limit-bearing account at 80%
                    // or more. Any other code keeps the row.
                    if (aktifFiltre == va.aff.oR()) return x.GecenGun >= 30;
                    if (aktifFiltre == va.aff.oS()) return x.GecenGun >= 60;
                    if (aktifFiltre == va.aff.oT()) return x.Musteri.KrediLimiti > 0 && x.Doluluk >= 80d;
                    return true;
                })
                .OrderByDescending(x => x.GecenGun)
                .ThenByDescending(x => x.Musteri.Bakiye)
                .ToList();

            foreach (var x in liste)
            {
                // Values follow the column order, and the final value fills the button column's
                // cell.
                int satir = dgv.Rows.Add(
                    x.Musteri.ID,
                    x.Musteri.AdSoyad,
                    x.Musteri.Telefon,
                    x.SonTarihStr,
                    x.GecenGun + va.aff.BP(),
                    x.Dilim,
                    x.LimitMetin,
                    x.Musteri.Bakiye.ToString(va.aff.cD()) + va.aff.cd(),
                    va.aff.PA());

                // The days cell uses the same 60 and 30 thresholds as the filters: red, then
                // orange, otherwise green.
                dgv.Rows[satir].Cells[va.aff.Dv()].Style.ForeColor = Form1.RenkKirmizi;
                if (x.GecenGun >= 60)
                    dgv.Rows[satir].Cells[va.aff.ov()].Style.ForeColor = Form1.RenkKirmizi;
                else if (x.GecenGun >= 30)
                    dgv.Rows[satir].Cells[va.aff.ov()].Style.ForeColor = Form1.RenkTuruncu;
                else
                    dgv.Rows[satir].Cells[va.aff.ov()].Style.ForeColor = Form1.RenkYesil;

                // Highlights the limit cell under exactly the same condition as the near-limit
                // filter.
                if (x.Musteri.KrediLimiti > 0 && x.Doluluk >= 80d)
                    dgv.Rows[satir].Cells[va.aff.ox()].Style.ForeColor = Form1.RenkMor;
            }

            // Totals cover only the filtered rows. With the 60-day filter active, the overdue
            // count equals the row count.
            decimal toplam = liste.Sum(x => x.Musteri.Bakiye);
            int gecikmis = liste.Count(x => x.GecenGun >= 30);
            lblOzet.Text = va.aff.UW() + toplam.ToString(va.aff.cD()) + va.aff.Uw() + gecikmis + va.aff.UX() + liste.Count;
        }

        /// <summary>
        /// Builds a flat, borderless, auto-width button with white bold text on the given colour.
        /// </summary>
        internal static  Button MakeChip(string metin, string kod, Color renk)
        {
            var b = new Button
            {
                Text = metin, AutoSize = true, Height = 32, Margin = new Padding(0, 1, 6, 0),
                BackColor = renk, ForeColor = Color.White,
                Font = new Font(va.aff.K(), 8.25f, FontStyle.Bold), UseMnemonic = false
            };
            b.FlatStyle = FlatStyle.Flat;
            b.Cursor = Cursors.Hand;
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        internal static  void WhatsAppHatirlatmaGonder(VeresiyeMusteri m, int gecenGun)
        {
            // Keeps only the digits of the stored phone. A number beginning with one fixed prefix
            // gets another prefix prepended, and a 10-digit number without that second prefix gets
            // it added.
            string tel = new string(m.Telefon.Where(char.IsDigit).ToArray());
            if (tel.StartsWith(va.aff.bm())) tel = va.aff.CH() + tel;
            else if (!tel.StartsWith(va.aff.Pa()) && tel.Length == 10) tel = va.aff.Pa() + tel;

            // A phone with no digits left produces a warning naming the customer, and nothing is
            // opened.
            if (string.IsNullOrWhiteSpace(tel))
            {
                MessageBox.Show(va.aff.CT() + m.AdSoyad + va.aff.PB(),
                    va.aff.Pb(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string k;
            // Under 30 days uses one fixed phrase. From 30 days on, the phrase embeds the day
            // count.
            if (gecenGun < 30) k = va.aff.h();
            else k = va.aff.PC() + gecenGun + va.aff.Pc();

            string mesaj = va.aff.PD() + m.AdSoyad + va.aff.Pd() + MarketVeritabani.Veri.MarketAdi + va.aff.PE() + m.Bakiye.ToString(va.aff.cD()) + va.aff.Pe() + k + va.aff.PF();
            // Uri.EscapeDataString encodes spaces and symbols so the whole message survives as one
            // value in the link.
            string link = va.aff.Pf() + tel + va.aff.PG() + Uri.EscapeDataString(mesaj);

            // UseShellExecute must be true so the system opens the link with its registered
            // handler instead of trying to run it as a program.
            try { Process.Start(new ProcessStartInfo(link) { UseShellExecute = true }); }
            catch (Exception ex) { /* Tarayıcı/WhatsApp açılamadıysa sessizce (UI bozulmasın) */ }
        }
    }
}

/*
 * Lists customers who still owe money, with the number of days since their latest account
 * movement, an age band and how full their credit limit is. Listele rebuilds the grid each time
 * the search text or filter changes, and after the customer detail window closes. The grid is
 * ordered by days waiting and then by debt, and a summary line totals only the rows shown. Each
 * row's button builds a reminder message and opens it as a WhatsApp link for the customer's
 * normalised phone number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    // [YENİ v41.8 - VERESİYE YAŞLANDIRMA & VADE (AGING) MERKEZİ]
    // Bakiyesi 0'dan büyük olan müşterileri; son alışverişten / tahsilattan bu yana geçen güne göre renklendirir, geciken borçları limit doluluğu ile raporlar.
    public class VeresiyeYaslandirmaForm : MarketDialogBase
    {
        /// <summary>
        /// aktifFiltre holds one of "TUMU", "30GUN", "60GUN" or "LIMIT". The filter buttons set it
        /// and Listele reads it.
        /// </summary>
        DataGridView dgv; TextBox txtAra; string aktifFiltre = "TUMU"; Label lblOzet;

        public VeresiyeYaslandirmaForm()
        {
            Kur("⏳ Veresiye Yaşlandırma & Vade Hatırlatma", "Borçlu müşterilerin son hareket gününü, limit doluluğunu ve vade durumunu takip edin", 1040, 620, Form1.RenkTuruncu);

            Panel pnlUst = new Panel { Dock = DockStyle.Top, Height = 46, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(0, 4, 0, 6) };
            FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            txtAra = new TextBox { PlaceholderText = "🔍 Müşteri veya telefon ara...", Width = 220, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), Margin = new Padding(0, 2, 10, 0) };
            Button btnTumu = FiltreButonu("📋 Borçlu Tümü", "TUMU", Form1.RenkAktifTab);
            Button btn30 = FiltreButonu("⚠️ 30+ Gün", "30GUN", Form1.RenkTuruncu);
            Button btn60 = FiltreButonu("🚨 60+ Gün Riskli", "60GUN", Form1.RenkKirmizi);
            Button btnLimit = FiltreButonu("📊 Limite Yakın (%80+)", "LIMIT", Form1.RenkMor);
            flow.Controls.AddRange(new Control[] { txtAra, btnTumu, btn30, btn60, btnLimit });
            pnlUst.Controls.Add(flow);

            Panel pnlAlt = new Panel { Dock = DockStyle.Bottom, Height = 36, BackColor = Form1.RenkKoyuBar, Padding = new Padding(12, 6, 12, 6) };
            lblOzet = new Label { Text = $"Toplam Alacak: 0,00 ₺  |  30+ Gün Geciken: 0 Müşteri", Dock = DockStyle.Fill, Font = new Font("Consolas", 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false };
            pnlAlt.Controls.Add(lblOzet);

            dgv = Form1.ModernGrid();
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35;
            dgv.Columns.Add("AdSoyad", "Müşteri Adı Soyadı"); dgv.Columns["AdSoyad"].FillWeight = 135;
            dgv.Columns.Add("Telefon", "Telefon"); dgv.Columns["Telefon"].FillWeight = 85;
            dgv.Columns.Add("SonIslem", "Son Hareket"); dgv.Columns["SonIslem"].FillWeight = 85;
            dgv.Columns.Add("GecenGun", "Geçen Gün"); dgv.Columns["GecenGun"].FillWeight = 65;
            dgv.Columns.Add("Durum", "Vade / Yaş Dilimi"); dgv.Columns["Durum"].FillWeight = 95;
            dgv.Columns.Add("LimitBilgi", "Limit / Doluluk"); dgv.Columns["LimitBilgi"].FillWeight = 100;
            dgv.Columns.Add("Bakiye", "Güncel Borç"); dgv.Columns["Bakiye"].FillWeight = 80;
            dgv.Columns.Add(new DataGridViewButtonColumn { Name = "Whatsapp", HeaderText = "Hatırlatma", Text = "💬 WhatsApp", UseColumnTextForButtonValue = true, FillWeight = 75, FlatStyle = FlatStyle.Flat });
            // The day count is read back from the cell text by keeping only its digits, so "45
            // Gün" gives 45. A customer is only looked up and messaged when the click lands in the
            // button column.
            dgv.CellContentClick += (s, e) => { if (e.RowIndex < 0) return; if (dgv.Columns[e.ColumnIndex].Name == "Whatsapp") { int id = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["ID"].Value); var m = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == id); if (m != null) { int gecen; int.TryParse(new string((dgv.Rows[e.RowIndex].Cells["GecenGun"].Value?.ToString() ?? "0").Where(char.IsDigit).ToArray()), out gecen); VadeHatirlatmaGonder(m, gecen); } } };
            // The detail window is modal, so Listele runs only after it closes and picks up any
            // balance changes made there.
            dgv.CellDoubleClick += (s, e) => { if (e.RowIndex < 0) return; int id = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["ID"].Value); var m = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == id); if (m != null) { using (var pencere = new MusteriCariMerkeziForm(m)) pencere.ShowDialog(); Listele(); } };
            txtAra.TextChanged += (s, e) => Listele();
            btnTumu.Click += (s, e) => { aktifFiltre = "TUMU"; Listele(); };
            btn30.Click += (s, e) => { aktifFiltre = "30GUN"; Listele(); };
            btn60.Click += (s, e) => { aktifFiltre = "60GUN"; Listele(); };
            btnLimit.Click += (s, e) => { aktifFiltre = "LIMIT"; Listele(); };

            // The grid is added first so that the two docked panels take the top and bottom edges
            // and the grid's fill docking gets the space left between them.
            PnlGovde.Controls.Add(dgv); PnlGovde.Controls.Add(pnlUst); PnlGovde.Controls.Add(pnlAlt);
            Listele();
            AltButonlar("✓ KAPAT", 0, Form1.RenkKoyuBar).Click += (s, e) => Close();
        }

        /// <summary>
        /// Builds a flat coloured button with no border. Callers attach their own Click handler.
        /// </summary>
        internal static Button FiltreButonu(string metin, string kod, Color renk)
        {
            Button b = new Button { Text = metin, AutoSize = true, Height = 32, Margin = new Padding(0, 1, 6, 0), BackColor = renk, ForeColor = Color.White, Font = new Font("Segoe UI", 8.25f, FontStyle.Bold) };
            b.FlatStyle = FlatStyle.Flat; b.Cursor = Cursors.Hand; b.UseMnemonic = false;
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        void Listele()
        {
            dgv.Rows.Clear();
            // The lower-cased query is matched against the lower-cased name, but against the phone
            // text as stored.
            string q = txtAra.Text.Trim().ToLower();
            var liste = MarketVeritabani.Veri.Musteriler
                .Where(m => m.Bakiye > 0)
                .Where(m => string.IsNullOrEmpty(q) || m.AdSoyad.ToLower().Contains(q) || m.Telefon.Contains(q))
                .Select(m =>
                {
                    // The newest movement wins, and among movements on the same date the one with
                    // the higher ID wins.
                    var sonHareket = MarketVeritabani.Veri.CariHareketler.Where(h => h.MusteriID == m.ID).OrderByDescending(h => h.Tarih).ThenByDescending(h => h.ID).FirstOrDefault();
                    // A customer with no movements is treated as active today, so they show 0 days
                    // and "-" as the date.
                    DateTime sonTarih = sonHareket?.Tarih ?? DateTime.Today;
                    // Clamped at zero so a future-dated movement does not give negative days. A
                    // movement 45 days ago gives 45.
                    int gun = Math.Max(0, (int)(DateTime.Today - sonTarih.Date).TotalDays);
                    // 45 days falls into the 30-59 band. Band edges are inclusive at 15, 30 and
                    // 60.
                    string dilim = gun >= 60 ? "🚨 60+ Gün (Riskli)" : (gun >= 30 ? "⚠️ 30-59 Gün (Gecikmiş)" : (gun >= 15 ? "🕒 15-29 Gün (Takip)" : "✅ 0-14 Gün (Yeni)"));
                    // With a debt of 800 and a limit of 1000, doluluk is 80, shown as "%80", and
                    // the customer qualifies for the LIMIT filter. A limit of zero gives 0 and the
                    // label "Limitsiz".
                    double doluluk = m.KrediLimiti > 0 ? (double)(m.Bakiye / m.KrediLimiti) * 100 : 0;
                    string limitMetin = m.KrediLimiti > 0 ? $"{m.Bakiye:N0} / {m.KrediLimiti:N0} ₺ (%{doluluk:0})" : "Limitsiz";
                    return new { Musteri = m, SonTarihStr = sonHareket != null ? sonHareket.Tarih.ToString("dd.MM.yyyy") : "-", GecenGun = gun, Dilim = dilim, Doluluk = doluluk, LimitMetin = limitMetin };
                })
                .Where(x => aktifFiltre switch { "30GUN" => x.GecenGun >= 30, "60GUN" => x.GecenGun >= 60, "LIMIT" => x.Musteri.KrediLimiti > 0 && x.Doluluk >= 80.0, _ => true })
                .OrderByDescending(x => x.GecenGun).ThenByDescending(x => x.Musteri.Bakiye)
                .ToList();

            foreach (var x in liste)
            {
                // The values follow the order in which the columns were added in the constructor.
                int idx = dgv.Rows.Add(x.Musteri.ID, x.Musteri.AdSoyad, x.Musteri.Telefon, x.SonTarihStr, $"{x.GecenGun} Gün", x.Dilim, x.LimitMetin, $"{x.Musteri.Bakiye:N2} ₺", "💬 WhatsApp");
                dgv.Rows[idx].Cells["Bakiye"].Style.ForeColor = Form1.RenkKirmizi;
                if (x.GecenGun >= 60) dgv.Rows[idx].Cells["GecenGun"].Style.ForeColor = Form1.RenkKirmizi;
                else if (x.GecenGun >= 30) dgv.Rows[idx].Cells["GecenGun"].Style.ForeColor = Form1.RenkTuruncu;
                else dgv.Rows[idx].Cells["GecenGun"].Style.ForeColor = Form1.RenkYesil;
                if (x.Musteri.KrediLimiti > 0 && x.Doluluk >= 80) dgv.Rows[idx].Cells["LimitBilgi"].Style.ForeColor = Form1.RenkMor;
            }

            // The totals use only the filtered list, so searching or filtering changes the summary
            // figures.
            decimal toplamAlacak = liste.Sum(x => x.Musteri.Bakiye);
            int gecikmiscNo = liste.Count(x => x.GecenGun >= 30);
            lblOzet.Text = $"Listelenen Borç: {toplamAlacak:N2} ₺  |  30+ Gün Geciken: {gecikmiscNo} Müşteri  |  Kayıt: {liste.Count}";
        }

        // [YENİ v41.8 - MÜŞTERİ VADE HATIRLATMA WA MESAJI]
        internal static void VadeHatirlatmaGonder(VeresiyeMusteri m, int gecenGun)
        {
            // Non-digits are stripped first. "0532 123 45 67" becomes "05321234567" and then
            // "905321234567", and a 10-digit "5321234567" also becomes "905321234567". Other
            // lengths are left as they are.
            string tel = new string(m.Telefon.Where(char.IsDigit).ToArray());
            if (tel.StartsWith("0")) tel = "9" + tel; else if (!tel.StartsWith("90") && tel.Length == 10) tel = "90" + tel;
            // This runs after normalisation, so a phone with no digits at all ends up empty and is
            // caught here.
            if (string.IsNullOrWhiteSpace(tel)) { MessageBox.Show($"'{m.AdSoyad}' müşterisinin telefon numarası kayıtlı değil!", "Telefon Eksik", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

            // The day count is mentioned only for debts with 30 or more days since the last
            // movement.
            string gunMesaji = gecenGun >= 30 ? $" (Son hareket üzerinden {gecenGun} gün geçmiştir)" : "";
            string metin = $"Sayın *{m.AdSoyad}*, *{MarketVeritabani.Veri.MarketAdi}* nezdindeki güncel veresiye bakiyeniz *{m.Bakiye:N2} TL*'dir{gunMesaji}. Müsait olduğunuzda hesap durumunu görüşmek isteriz. İyi günler dileriz.";
            // The message is escaped so that spaces, asterisks and Turkish letters survive in the
            // query string.
            string url = "https://wa.me/" + tel + "?text=" + Uri.EscapeDataString(metin);
            // The link is opened through the shell's default handler. Any exception is caught and
            // ignored, so a failure shows no message.
            try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true }); } catch { }
        }
    }
}

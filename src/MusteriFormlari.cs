/*
 * Two dialogs built on MarketDialogBase share one pattern: each calls Kur first, builds its
 * controls, binds local functions to events, and adds the bottom button through AltButonlar. The
 * first lets the user pick a customer from MarketVeritabani.Veri.Musteriler in a live-filtered
 * grid. It can add a new customer and preselect it, and it exposes the choice through
 * SecilenMusteri with DialogResult.OK. The second raises or lowers SatisFiyati in place for one
 * product or for every product, by a percentage or a fixed amount.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace RalroRa
{
    // 1. VERESİYE MÜŞTERİ SEÇİM FORMU (ÇOKLU CARİ)
    public class VeresiyeMusteriSecForm : MarketDialogBase
    {
        /// <summary>
        /// Stays null until Onayla finds the selected row's ID in Musteriler, and it is set only
        /// together with DialogResult.OK.
        /// </summary>
        public VeresiyeMusteri SecilenMusteri { get; private set; }

        public VeresiyeMusteriSecForm(decimal tutar, bool iadeMi)
        {
            base.Kur(iadeMi ? "↩️ Veresiye İade - Müşteri Seçimi" : "📒 Veresiye Satış - Müşteri Seçimi", $"İşlenecek Tutar: {tutar:N2} ₺  |  İsim veya telefon yazarak hızlıca filtreleyin", 580, 490, Form1.RenkTuruncu);

            // ÜST ARAMA VE EKLEME BARI
            Panel pAra = new Panel { Dock = DockStyle.Top, Height = 36, BackColor = Color.Transparent };
            TextBox txtAra = new TextBox { PlaceholderText = "🔍 Müşteri adı veya telefon numarası yazın...", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 11f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };

            Button btnYeniMusteri = new Button { Text = "➕ Yeni Müşteri", Dock = DockStyle.Right, Width = 145, BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnYeniMusteri.FlatAppearance.BorderSize = 0;

            Panel bosluk = new Panel { Dock = DockStyle.Right, Width = 8, BackColor = Color.Transparent };

            // Docking is laid out from the last-added control backwards, so the button takes the
            // right edge, the 8px spacer sits left of it, and the text box fills what remains.
            pAra.Controls.Add(txtAra);
            pAra.Controls.Add(bosluk);
            pAra.Controls.Add(btnYeniMusteri);

            // Metinkutusunun dibine nefes payı bırakıyoruz
            Panel padding = new Panel { Dock = DockStyle.Top, Height = 8, BackColor = Color.Transparent };

            DataGridView dgv = Form1.ModernGrid();
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 30;
            dgv.Columns.Add("AdSoyad", "Müşteri Adı Soyadı"); dgv.Columns["AdSoyad"].FillWeight = 140;
            dgv.Columns.Add("Tel", "Telefon"); dgv.Columns["Tel"].FillWeight = 85;
            dgv.Columns.Add("Bakiye", "Güncel Borç"); dgv.Columns["Bakiye"].FillWeight = 80;

            void Filtrele(int? secilecekId = null)
            {
                dgv.Rows.Clear();
                // The name is compared lowercased, but the phone is matched against the raw query.
                // An empty query lists everyone, and only the first 100 by name are shown, so
                // later customers appear only after typing.
                string q = txtAra.Text.Trim().ToLower();
                var sorgu = MarketVeritabani.Veri.Musteriler
                    .Where(x => string.IsNullOrEmpty(q) || x.AdSoyad.ToLower().Contains(q) || x.Telefon.Contains(q))
                    .OrderBy(x => x.AdSoyad)
                    .Take(100);

                foreach (var c in sorgu)
                {
                    int r = dgv.Rows.Add(c.ID, c.AdSoyad, c.Telefon, $"{c.Bakiye:N2} ₺");
                    // A positive balance is shown red, and a zero or negative balance green.
                    dgv.Rows[r].Cells["Bakiye"].Style.ForeColor = c.Bakiye > 0 ? Form1.RenkKirmizi : Form1.RenkYesil;

                    // For example, after adding customer 42, that row is selected and scrolled
                    // into view. If it falls outside the first 100, nothing is selected.
                    if (secilecekId.HasValue && c.ID == secilecekId.Value)
                    {
                        dgv.ClearSelection();
                        dgv.Rows[r].Selected = true;
                        dgv.FirstDisplayedScrollingRowIndex = r;
                    }
                }
            }

            void Onayla()
            {
                if (dgv.SelectedRows.Count == 0) { MessageBox.Show("Lütfen listeden bir müşteri seçin!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                // The customer is read from the ID cell rather than the row index, because the
                // grid holds a filtered, sorted subset. If the lookup returns null, the dialog
                // simply stays open.
                int id = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                SecilenMusteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == id);
                if (SecilenMusteri != null) { this.DialogResult = DialogResult.OK; this.Close(); }
            }

            btnYeniMusteri.Click += (s, e) => {
                // The new customer is detected by comparing the highest ID before and after
                // MarketMusteriForm. If the maximum did not grow, Filtrele gets null and nothing
                // is preselected.
                int onceki = MarketVeritabani.Veri.Musteriler.Count > 0 ? MarketVeritabani.Veri.Musteriler.Max(x => x.ID) : 0;
                using var musteriForm = new MarketMusteriForm(null);
                if (musteriForm.ShowDialog() == DialogResult.OK)
                {
                    int yeni = MarketVeritabani.Veri.Musteriler.Count > 0 ? MarketVeritabani.Veri.Musteriler.Max(x => x.ID) : 0;
                    // Clearing a non-empty box fires TextChanged, which refills the grid without a
                    // selection. The explicit call that follows refills it again and selects the
                    // new ID.
                    txtAra.Clear(); Filtrele(yeni > onceki ? yeni : null);
                }
            };

            txtAra.TextChanged += (s, e) => Filtrele();
            dgv.CellDoubleClick += (s, e) => Onayla();

            // pAra ends up topmost, with the padding strip beneath it and the grid below both.
            base.PnlGovde.Controls.Add(dgv);
            base.PnlGovde.Controls.Add(padding);
            base.PnlGovde.Controls.Add(pAra);

            Filtrele();

            // Enter triggers the same Onayla as a double-click on a row.
            var vBtn = base.AltButonlar("✓ SEÇİLİ MÜŞTERİNİN CARİSİNE İŞLE", 0, Form1.RenkTuruncu);
            this.AcceptButton = vBtn;
            vBtn.Click += (s, e) => Onayla();

            // Focus is set on Shown because the text box cannot take focus before the form is
            // visible.
            this.Shown += (s, e) => txtAra.Focus();
        }
    }

    // 2. TOPLU ZAM / İNDİRİM FORMU
    public class MarketZamForm : MarketDialogBase
    {
        public MarketZamForm(MarketUrun tekUrun)
        {
            base.Kur(tekUrun != null ? "🏷️ " + tekUrun.UrunAdi : "📊 Toplu Zam / İndirim", "Yüzde (%) veya TL (₺) olarak uygulayın", 460, 310, Form1.RenkMor);

            var rbYuzde = new RadioButton { Text = "Yüzde (%)", Location = new Point(20, 15), AutoSize = true, Checked = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) };
            var rbTl = new RadioButton { Text = "Sabit TL (₺)", Location = new Point(190, 15), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) };
            TextBox txtDeger = Alan("Değer (% veya ₺):", 52, "10");

            Button bz = new Button { Text = "📈 ZAM (+)", Location = new Point(20, 120), Size = new Size(195, 44), BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat };
            Button bi = new Button { Text = "📉 İNDİRİM (-)", Location = new Point(225, 120), Size = new Size(195, 44), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat };

            void Uygula(bool zam)
            {
                // Dots become commas so a value typed with a dot parses where the comma is the
                // decimal separator. Zero, negative or unparseable input returns silently and
                // leaves the form open.
                if (!decimal.TryParse(txtDeger.Text.Replace(".", ","), out decimal d) || d <= 0) return;
                var hedefler = tekUrun == null ? MarketVeritabani.Veri.Urunler : new System.Collections.Generic.List<MarketUrun> { tekUrun };
                foreach (var p in hedefler)
                {
                    // For example, 10% on 50 gives art 5, so a raise makes 55.00. A fixed 60 ₺
                    // discount on 50 is clamped to 0 by Math.Max.
                    decimal art = rbYuzde.Checked ? p.SatisFiyati * (d / 100) : d;
                    p.SatisFiyati = zam ? Math.Round(p.SatisFiyati + art, 2) : Math.Max(0, Math.Round(p.SatisFiyati - art, 2));
                }
                // Prices are already changed in place at this point. The form closes without
                // setting a DialogResult.
                MarketVeritabani.LogEkle("Toplu Fiyat Güncelleme", $"{(zam ? "Zam" : "İndirim")} uygulandı ({d}{(rbYuzde.Checked ? "%" : " ₺")}).", "Uyari"); this.Close();
            }

            bz.Click += (s, e) => Uygula(true); bi.Click += (s, e) => Uygula(false);
            // rbTl needs no handler, since only rbYuzde.Checked is read when applying.
            base.PnlGovde.Controls.AddRange(new Control[] { rbYuzde, rbTl, bz, bi });
            // Closes without touching any price.
            base.AltButonlar("Kapat", 0, Color.Gray).Click += (s, e) => this.Close();
        }
    }
}

/*
 * Provides two screens for the main form: a borderless modal dialog that records a cash-drawer
 * expense, and the wiring for a staff grid with add, edit and delete buttons. In the expense
 * dialog, the amount box, the quick-amount buttons and the topic buttons only fill in fields.
 * Saving happens only when the confirm button validates the amount, writes a ledger movement and a
 * log entry, and closes the dialog with OK; only then does the caller's refresh delegate run. The
 * staff grid is rebuilt from MarketVeritabani.Veri.Kullanicilar by one local routine, and each
 * button handler calls that routine after it changes data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Returns the placeholder "Belirtilmemiş" for null, empty or whitespace-only text, and
        /// otherwise the text unchanged and untrimmed: "  " gives the placeholder, while " a "
        /// stays " a ".
        /// </summary>
        private string STRService(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? "Belirtilmemiş" : text;
        }

        /// <summary>
        /// Builds the dialog, shows it modally and disposes it through the using block. A null
        /// yenile is allowed because it is called with ?.Invoke, and it runs only when the user
        /// confirmed a valid expense.
        /// </summary>
        private void KasaGiderCikisiFormuAc(Action yenile)
        {
            using (Form frmGider = new Form())
            {
                frmGider.Text = "Kasa Gider Çıkışı";
                frmGider.Size = new Size(460, 435);
                frmGider.StartPosition = FormStartPosition.CenterParent;
                // With no window frame, the Paint handler below draws the only visible outline,
                // and the header's ✕ button is the only close control apart from the Esc key.
                frmGider.FormBorderStyle = FormBorderStyle.None;
                frmGider.BackColor = Color.White;
                frmGider.Paint += (s2, e2) =>
                {
                    using (Pen kenar = new Pen(Color.FromArgb(203, 213, 225), 2f))
                    {
                        e2.Graphics.DrawRectangle(kenar, 1, 1, frmGider.Width - 2, frmGider.Height - 2);
                    }
                };

                Panel pnlBaslik = new Panel { Dock = DockStyle.Top, Height = 54, BackColor = Color.FromArgb(15, 23, 42), Padding = new Padding(16, 0, 12, 0) };
                Label lblBaslik = new Label { Text = "📤 KASADAN GİDER / MASRAF ÇIKIŞI", Font = new Font("Segoe UI", 11f, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
                Button btnKapat = new Button { Text = "✕", Dock = DockStyle.Right, Width = 40 };
                btnKapat.FlatStyle = FlatStyle.Flat;
                btnKapat.ForeColor = Color.FromArgb(148, 163, 184);
                btnKapat.BackColor = Color.Transparent;
                btnKapat.Font = new Font("Segoe UI", 11f, FontStyle.Bold);
                btnKapat.Cursor = Cursors.Hand;
                btnKapat.FlatAppearance.BorderSize = 0;
                // Setting DialogResult on a modal form closes it, so ShowDialog returns Cancel and
                // yenile is not called.
                btnKapat.Click += (s2, e2) => { frmGider.DialogResult = DialogResult.Cancel; };
                pnlBaslik.Controls.Add(lblBaslik);
                pnlBaslik.Controls.Add(btnKapat);

                Panel pnlIcerik = new Panel { Dock = DockStyle.Fill, Padding = new Padding(22, 16, 22, 10) };
                Label lblTutar = new Label { Text = "💸 KASADAN ÇIKAN TUTAR (₺)", Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105), Location = new Point(22, 14), AutoSize = true };
                Panel pnlTutarKutu = new Panel { Location = new Point(22, 36), Size = new Size(416, 46), BackColor = Color.FromArgb(254, 242, 242), Padding = new Padding(10, 6, 10, 6) };
                pnlTutarKutu.Paint += (s2, e2) =>
                {
                    using (Pen kenar = new Pen(RenkKirmizi, 1.5f))
                    {
                        e2.Graphics.DrawRectangle(kenar, 0, 0, pnlTutarKutu.Width - 1, pnlTutarKutu.Height - 1);
                    }
                };
                TextBox txtGiderTutar = new TextBox { Text = "100", Dock = DockStyle.Fill, Font = new Font("Consolas", 18f, FontStyle.Bold), BackColor = Color.FromArgb(254, 242, 242), ForeColor = RenkKirmizi };
                txtGiderTutar.BorderStyle = BorderStyle.None;
                txtGiderTutar.TextAlign = HorizontalAlignment.Right;
                pnlTutarKutu.Controls.Add(txtGiderTutar);

                FlowLayoutPanel pnlHizliTutar = new FlowLayoutPanel { Location = new Point(22, 88), Size = new Size(416, 34), Margin = new Padding(0) };
                // Each button's handler captures its own loop value, so clicking "200 ₺" writes
                // "200".
                foreach (int tutar in new[] { 50, 100, 200, 500, 1000 })
                {
                    Button btnTutar = new Button { Text = $"{tutar} ₺", Size = new Size(78, 28), Margin = new Padding(0, 0, 6, 0), BackColor = RenkArkaPlan, ForeColor = Color.FromArgb(30, 41, 59), Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
                    btnTutar.FlatStyle = FlatStyle.Flat;
                    btnTutar.Cursor = Cursors.Hand;
                    btnTutar.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
                    btnTutar.Click += (s2, e2) =>
                    {
                        txtGiderTutar.Text = tutar.ToString();
                        txtGiderTutar.Focus();
                        // Selecting the text lets the user overwrite the chosen amount by simply
                        // typing.
                        txtGiderTutar.SelectAll();
                    };
                    pnlHizliTutar.Controls.Add(btnTutar);
                }

                Label lblKonu = new Label { Text = "⚡ HIZLI GİDER KONUSU SEÇİN VEYA AŞAĞIYA YAZIN", Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105), Location = new Point(22, 132), AutoSize = true };
                FlowLayoutPanel pnlKonular = new FlowLayoutPanel { Location = new Point(22, 154), Size = new Size(416, 68) };
                TextBox txtAciklama = new TextBox { Text = "Günlük Market Gideri", Font = new Font("Segoe UI", 11f, FontStyle.Bold), BackColor = Color.White, ForeColor = Color.FromArgb(15, 23, 42) };
                txtAciklama.BorderStyle = BorderStyle.FixedSingle;
                txtAciklama.Location = new Point(22, 250);
                txtAciklama.Size = new Size(416, 32);

                string[] konular = { "🍔 Yemek & Çay", "🥖 Ekmek / Fırın", "🚛 Toptancı Ödeme", "⚡ Fatura / Kira", "👤 Personel Avans", "🧹 Temizlik / Poşet" };
                foreach (string tip in konular)
                {
                    Button btnKonu = new Button { Text = tip, Size = new Size(133, 29), Margin = new Padding(0, 0, 5, 5), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.White, Font = new Font("Segoe UI", 8f, FontStyle.Bold) };
                    btnKonu.FlatStyle = FlatStyle.Flat;
                    btnKonu.Cursor = Cursors.Hand;
                    btnKonu.FlatAppearance.BorderSize = 0;
                    btnKonu.Click += (s2, e2) =>
                    {
                        // Drops the icon prefix by keeping the text after the first space, so "🚛
                        // Toptancı Ödeme" becomes "Toptancı Ödeme". If there is no space, or the
                        // space is at index 0, the whole label is used.
                        int bosluk = tip.IndexOf(' ');
                        txtAciklama.Text = bosluk > 0 ? tip.Substring(bosluk + 1) : tip;
                        txtAciklama.Focus();
                    };
                    pnlKonular.Controls.Add(btnKonu);
                }

                Label lblAciklama = new Label { Text = "📝 GİDER AÇIKLAMASI / DETAY", Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105), Location = new Point(22, 228), AutoSize = true };
                // The children use absolute Location values inside pnlIcerik, so moving one
                // control means adjusting the Y positions of the ones below it.
                pnlIcerik.Controls.AddRange(new Control[] { lblTutar, pnlTutarKutu, pnlHizliTutar, lblKonu, pnlKonular, lblAciklama, txtAciklama });

                Panel pnlAlt = new Panel { Dock = DockStyle.Bottom, Height = 64, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(22, 10, 22, 12) };
                Button btnVazgec = BarButon("✖ Vazgeç", Color.FromArgb(100, 116, 139), 120);
                btnVazgec.Dock = DockStyle.Left;
                btnVazgec.Click += (s2, e2) => { frmGider.DialogResult = DialogResult.Cancel; };

                Button btnGiderDus = BarButon("✓ GİDERİ KASADAN DÜŞ", RenkKirmizi, 280);
                btnGiderDus.Dock = DockStyle.Right;
                btnGiderDus.Font = new Font("Segoe UI", 10f, FontStyle.Bold);
                btnGiderDus.Click += (s2, e2) =>
                {
                    // Only a non-null decimal above zero passes. Unparseable text, zero or a
                    // negative amount falls through to the warning, and the dialog stays open.
                    if (MarketVeritabani.GuvenliTutarOku(txtGiderTutar.Text) is decimal tutar && tutar > 0m)
                    {
                        // A blank description is replaced by the default "Günlük Market Gideri";
                        // any other text is trimmed before it is stored and logged.
                        string aciklama = string.IsNullOrWhiteSpace(txtAciklama.Text) ? "Günlük Market Gideri" : txtAciklama.Text.Trim();
                        // The ledger movement is written first, with the current user's full name,
                        // and the log entry follows. Both happen before the dialog closes.
                        MarketVeritabani.CariHareketEkle(0, "Kasa Masraf", "Kasa Gider Çıkışı", aciklama, tutar, AktifKullanici.AdSoyad);
                        MarketVeritabani.LogEkle("Kasa Gider Çıkışı", $"{tutar:N2} ₺ gider çıkışı yapıldı ({aciklama}).", "Uyari");
                        frmGider.DialogResult = DialogResult.OK;
                        // Returning here skips the warning below once the expense has been
                        // recorded.
                        return;
                    }
                    MessageBox.Show("Lütfen geçerli bir gider tutarı girin!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtGiderTutar.Focus();
                };
                pnlAlt.Controls.Add(btnGiderDus);
                pnlAlt.Controls.Add(btnVazgec);

                // WinForms lays out docked controls from the last-added one backwards. Adding the
                // Fill panel first therefore lets it take only the space left between the header
                // and the footer.
                frmGider.Controls.Add(pnlIcerik);
                frmGider.Controls.Add(pnlAlt);
                frmGider.Controls.Add(pnlBaslik);
                // Enter triggers the save handler; Esc triggers Vazgeç, which closes the dialog
                // with Cancel.
                frmGider.AcceptButton = btnGiderDus;
                frmGider.CancelButton = btnVazgec;
                // Focus is set in Shown because controls cannot take focus reliably before the
                // form is visible.
                frmGider.Shown += (s2, e2) =>
                {
                    txtGiderTutar.Focus();
                    txtGiderTutar.SelectAll();
                };

                if (frmGider.ShowDialog() == DialogResult.OK)
                {
                    yenile?.Invoke();
                }
            }
        }

        /// <summary>
        /// Attaches new Click handlers on every call, so calling it twice for the same buttons
        /// would run each action twice per click. The grid must already have five columns in the
        /// order used by Rows.Add below.
        /// </summary>
        private void PersonelListesiniBagla(DataGridView dgv, Button btnEkle, Button btnDuzenle, Button btnSil)
        {
            // Clears all rows and rebuilds them from the in-memory user list, so any change made
            // elsewhere shows up after a call.
            void Yenile()
            {
                dgv.Rows.Clear();
                foreach (Kullanici k in MarketVeritabani.Veri.Kullanicilar)
                {
                    // POS is always listed first, and the granted extras are joined with " + ",
                    // for example "POS + İade + Z Raporu".
                    List<string> yetkiler = new List<string> { "POS" };
                    if (k.YetkiIadeAlma) yetkiler.Add("İade");
                    if (k.YetkiFiyatIndirim) yetkiler.Add("İskonto/Fiyat");
                    if (k.YetkiStokYonetimi) yetkiler.Add("Stok/Toptancı");
                    if (k.YetkiVeresiyeDefteri) yetkiler.Add("Veresiye");
                    if (k.YetkiZRaporu) yetkiler.Add("Z Raporu");
                    dgv.Rows.Add(k.ID, k.KullaniciAdi, k.AdSoyad, k.Rol, string.Join(" + ", yetkiler));
                }
            }

            btnEkle.Click += (s, e) =>
            {
                // Passing null opens the editor for a new user. The grid is refreshed whatever the
                // editor returns.
                using (var frm = new PersonelYetkiForm(null)) frm.ShowDialog();
                Yenile();
            };

            btnDuzenle.Click += (s, e) =>
            {
                // Only the first selected row is used; with no selection the click does nothing.
                if (dgv.SelectedRows.Count > 0)
                {
                    // The user is found by the ID read from the selected row. If no user matches,
                    // no editor opens and the grid is not refreshed.
                    Kullanici secilen = MarketVeritabani.Veri.Kullanicilar.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value));
                    if (secilen != null)
                    {
                        using (var frm = new PersonelYetkiForm(secilen)) frm.ShowDialog();
                        Yenile();
                    }
                }
            };

            btnSil.Click += (s, e) =>
            {
                if (dgv.SelectedRows.Count > 0)
                {
                    int id = Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value);
                    // User ID 1 is refused before any lookup, so it cannot be removed through this
                    // button.
                    if (id == 1)
                    {
                        MessageBox.Show("Ana Admin silinemez!");
                        return;
                    }
                    Kullanici silinecek = MarketVeritabani.Veri.Kullanicilar.FirstOrDefault(x => x.ID == id);
                    if (silinecek != null)
                    {
                        // The user is removed from the in-memory list, then Kaydet persists the
                        // list, and then the grid is rebuilt to drop the row.
                        MarketVeritabani.Veri.Kullanicilar.Remove(silinecek);
                        MarketVeritabani.Kaydet();
                        Yenile();
                    }
                }
            };

            // Fills the grid once at binding time, before any button is pressed.
            Yenile();
        }
    }
}

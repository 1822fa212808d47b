/*
 * Shows the shared system log list in a grid, filtered by date range, cashier, category and
 * free-text search. Every filter control's change event reruns Listele, which rebuilds the grid
 * from MarketVeritabani.Veri.SistemLoglari by chaining Where clauses, then shows the newest 300
 * entries by ID, tinting Kritik rows red and Uyari rows orange. The reset button works only for
 * the Admin role and only after a Yes confirmation; it clears the shared list, then records the
 * clear as a new Kritik entry through LogEkle.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class SistemLogIzlemeForm : Form
    {
        /// <summary>
        /// Filter controls are fields because Listele reads their current values on every rebuild.
        /// </summary>
        DataGridView dgv; DateTimePicker dtpBas, dtpBit; TextBox txtAra; ComboBox cmbKasiyer, cmbKritik;

        public SistemLogIzlemeForm()
        {
            this.Text = "🕵️ Kasiyer & Sistem Hareket Logları (Denetim Merkezi) | ÖRNEK YAZILIM";
            this.Size = new Size(1150, 660);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Form1.RenkArkaPlan;

            Panel ustPanel = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Form1.RenkKoyuBar, Padding = new Padding(18, 12, 18, 12) };
            Label lblBaslik = new Label { Text = "🛡️ KASİYER DENETİM VE İŞLEM LOG KAYITLARI", Font = new Font("Segoe UI", 13F, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Location = new Point(18, 10), AutoSize = true };
            Label lblAlt = new Label { Text = "Sepetten silinen ürünler, özel fiyat indirimleri, fiş iptalleri, çekmece açılışları ve satış hareketleri", Font = new Font("Segoe UI", 8.75F, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(20, 38), AutoSize = true };
            ustPanel.Controls.AddRange(new Control[] { lblBaslik, lblAlt });

            FlowLayoutPanel filtreP = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(12, 10, 12, 8), WrapContents = false };
            // Both pickers start at today, so the first load lists only today's entries.
            dtpBas = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5F), Value = DateTime.Today };
            dtpBit = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5F), Value = DateTime.Today };

            // Personel Filtresi (Hangi kasiyer loga düşmüş)
            cmbKasiyer = new ComboBox { Width = 165, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            // Index 0 is the catch-all entry: Listele applies no cashier filter when SelectedIndex
            // is 0, so real names start at index 1.
            cmbKasiyer.Items.Add("Tüm Kasiyerler");
            // The cashier filter uses a case-insensitive Contains on the log's Kasiyer text, so
            // selecting "Ali" would also match entries by "Ali Veli".
            foreach (var v in MarketVeritabani.Veri.Kullanicilar) cmbKasiyer.Items.Add(v.AdSoyad);
            cmbKasiyer.SelectedIndex = 0;

            // İşlem Kritiklik Filtresi
            cmbKritik = new ComboBox { Width = 175, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            // Item order matters: Listele branches on indexes 1, 2 and 3, so reordering or
            // inserting items changes which filter each one triggers.
            cmbKritik.Items.AddRange(new object[] { "Tüm İşlemler", "🚨 Sadece Kritik & Uyarılar", "🗑️ Sepet & Fiş İptalleri", "🏷️ Fiyat & Ödeme Değişimi" });
            cmbKritik.SelectedIndex = 0;

            txtAra = new TextBox { PlaceholderText = "🔍 Ürün, fiş no veya işlem ara...", Width = 210, Font = new Font("Segoe UI", 9.5F) };

            Button btnGunuSifirla = new Button { Text = "Tüm Günler", Size = new Size(95, 30), BackColor = Form1.RenkMor, ForeColor = Color.White, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnGunuSifirla.FlatAppearance.BorderSize = 0;
            Button btnLogSifirla = new Button { Text = "🗑️ Logları Sıfırla", Size = new Size(125, 30), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnLogSifirla.FlatAppearance.BorderSize = 0;

            filtreP.Controls.AddRange(new Control[] {
                new Label { Text = "📅 Tarih:", AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Margin = new Padding(0,6,2,0) }, dtpBas, dtpBit,
                new Label { Text = "👤 Personel:", AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Margin = new Padding(8,6,2,0) }, cmbKasiyer, cmbKritik, txtAra, btnGunuSifirla, btnLogSifirla
            });

            Panel altPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            dgv = Form1.ModernGrid();
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35;
            dgv.Columns.Add("Tarih", "Tarih / Saat"); dgv.Columns["Tarih"].FillWeight = 85;
            dgv.Columns.Add("Kasiyer", "İşlemi Yapan Kasiyer"); dgv.Columns["Kasiyer"].FillWeight = 105;
            dgv.Columns.Add("Tur", "İşlem Türü"); dgv.Columns["Tur"].FillWeight = 100;
            dgv.Columns.Add("Detay", "İşlem Detayı ve Açıklama"); dgv.Columns["Detay"].FillWeight = 240;
            altPanel.Controls.Add(dgv);

            // Each handler rebuilds the whole grid, including on every keystroke in the search
            // box.
            dtpBas.ValueChanged += (s, e) => Listele();
            dtpBit.ValueChanged += (s, e) => Listele();
            cmbKasiyer.SelectedIndexChanged += (s, e) => Listele();
            cmbKritik.SelectedIndexChanged += (s, e) => Listele();
            txtAra.TextChanged += (s, e) => Listele();
            // Widens the range to two years back; entries older than that stay hidden. Changing
            // each picker value also fires its own ValueChanged, so this can rebuild the grid up
            // to three times.
            btnGunuSifirla.Click += (s, e) => { dtpBas.Value = DateTime.Today.AddYears(-2); dtpBit.Value = DateTime.Today; Listele(); };
            btnLogSifirla.Click += (s, e) => {
                // The role check runs before the confirmation dialog, so non-admins never see the
                // prompt.
                if (Form1.AktifKullanici.Rol != "Admin") { Form1.YetkiUyarisi("Log Kayıtlarını Silme"); return; }
                if (MessageBox.Show("Tüm geçmiş kasiyer log kayıtları silinsin mi?", "Onay", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // Clearing first and logging afterwards keeps the entry that records the reset
                    // in the list.
                    MarketVeritabani.Veri.SistemLoglari.Clear();
                    MarketVeritabani.LogEkle("Log Temizliği", "Yönetici tarafından geçmiş log kayıtları sıfırlandı.", "Kritik");
                    Listele();
                }
            };

            // Works before the controls are added because all the fields are already created. The
            // Fill panel is added first and the Top panels after, so docking reserves the top
            // strips before the grid takes the rest, and ustPanel, added last, sits above filtreP.
            Listele();
            this.Controls.Add(altPanel);
            this.Controls.Add(filtreP);
            this.Controls.Add(ustPanel);
        }

        private void Listele()
        {
            // Layout is suspended while rows are cleared and re-added, and resumed at the end.
            dgv.SuspendLayout();
            dgv.Rows.Clear();
            // Covers from midnight of the start day up to, but not including, midnight after the
            // end day. For example, 05.03 to 05.03 includes 05.03 00:00:00 through 23:59:59. A
            // start date after the end date yields no rows.
            var filtrelenmis = MarketVeritabani.Veri.SistemLoglari.Where(x => x.Tarih >= dtpBas.Value.Date && x.Tarih < dtpBit.Value.Date.AddDays(1));

            // 1. Kasiyer Filtresi
            if (cmbKasiyer.SelectedIndex > 0) {
                // Reads the selected name once into a local, so the query compares against the
                // name chosen on this run.
                string seciliKas = cmbKasiyer.Text;
                filtrelenmis = filtrelenmis.Where(x => x.Kasiyer.Contains(seciliKas, StringComparison.OrdinalIgnoreCase));
            }

            // 2. Kritiklik ve Tür Filtresi
            if (cmbKritik.SelectedIndex == 1) filtrelenmis = filtrelenmis.Where(x => x.Kritiklik == "Kritik" || x.Kritiklik == "Uyari");
            else if (cmbKritik.SelectedIndex == 2) filtrelenmis = filtrelenmis.Where(x => x.IslemTuru.Contains("İptal") || x.IslemTuru.Contains("Sil") || x.IslemTuru.Contains("Temizle") || x.IslemTuru.Contains("İade"));
            else if (cmbKritik.SelectedIndex == 3) filtrelenmis = filtrelenmis.Where(x => x.IslemTuru.Contains("Fiyat") || x.IslemTuru.Contains("Ödeme"));

            // 3. Metin Arama Filtresi
            string q = txtAra.Text.Trim();
            if (!string.IsNullOrEmpty(q)) {
                // The search checks only Detay and IslemTuru, ignoring case; it does not match
                // cashier names.
                filtrelenmis = filtrelenmis.Where(x => x.Detay.Contains(q, StringComparison.OrdinalIgnoreCase) || x.IslemTuru.Contains(q, StringComparison.OrdinalIgnoreCase));
            }

            // The deferred query runs here. It sorts by ID descending before taking 300 rows, so
            // the newest 300 matches show and older ones are dropped.
            foreach (var s in filtrelenmis.OrderByDescending(x => x.ID).Take(300))
            {
                // Rows.Add returns the new row's index, which the styling below uses.
                int r = dgv.Rows.Add(s.ID, s.Tarih.ToString("dd.MM.yyyy HH:mm:ss"), s.Kasiyer, s.IslemTuru, s.Detay);
                // Kritikliğe göre satır renklendirme
                if (s.Kritiklik == "Kritik")
                {
                    // Kritik rows get a pale red background plus red text in the type and detail
                    // cells. Uyari rows tint only the type cell orange, and any other level keeps
                    // the grid's default style.
                    dgv.Rows[r].DefaultCellStyle.BackColor = Color.FromArgb(254, 242, 242);
                    dgv.Rows[r].Cells["Tur"].Style.ForeColor = Form1.RenkKirmizi;
                    dgv.Rows[r].Cells["Detay"].Style.ForeColor = Form1.RenkKirmizi;
                }
                else if (s.Kritiklik == "Uyari")
                {
                    dgv.Rows[r].DefaultCellStyle.BackColor = Color.FromArgb(254, 252, 232);
                    dgv.Rows[r].Cells["Tur"].Style.ForeColor = Form1.RenkTuruncu;
                }
            }
            dgv.ResumeLayout();
        }
    }
}

/*
 * Builds the sales receipts page: a top bar with a date range and action buttons over a grid of
 * receipts in that range. SayfaSatisFisleriCiz creates a SatisFisleriListesi, hands it the pickers
 * and grid, wires each control event to one of its handlers and fills the grid once before adding
 * the panels. The handlers read and change MarketVeritabani.Veri directly and finish by calling
 * FisleriListele, so the grid shows the result. KasaRaporu holds the cash report's controls and
 * its last computed totals, and lays out that report's detail columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        // Toptancı listesi işlemleri (eksik kopya: Form1.ToptanciListesi.disarida.cs)

        // Satış fişleri sayfası: Form1.SqlFisVeRaporSayfalari.cs'teki düzen, işleyicileri SatisFisleriListesi'nde
        private void SayfaSatisFisleriCiz()
        {
            // The back-reference lets the print handler call FisTasarimiOlustur on this form.
            var liste = new SatisFisleriListesi { form = this };
            FlowLayoutPanel barPanel = UstBarOlustur();

            // Both pickers start at today, so the first listing shows only today's receipts.
            liste.dtpBas = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5f), Value = DateTime.Today, Margin = new Padding(0, 5, 6, 0) };
            liste.dtpBit = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5f), Value = DateTime.Today, Margin = new Padding(0, 5, 8, 0) };
            Button btnBugun = BarButon("Bugün", Color.FromArgb(71, 85, 105), 65);
            Button btnDun = BarButon("Dün", Color.FromArgb(71, 85, 105), 55);
            Button btnTumuFis = BarButon("Tüm Fişler", RenkMor, 85);
            Button btnOdemeTuruDegistir = BarButon("🔄 Ödeme Türü Değiştir (Nakit/Kart/Cari)", RenkTuruncu, 280);
            Button btnFisBasGeri = BarButon("🖨️ Bilgi Fişi Bas", RenkAktifTab, 140);
            Button btnIade = BarButon("↩️ Fişi İptal / İade Al", RenkKirmizi, 165);

            // FlowLayoutPanel places controls in collection order, so this array sets the
            // left-to-right order of the bar.
            barPanel.Controls.AddRange(new Control[] { new Label { Text = "📅 Başlangıç:", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, liste.dtpBas, new Label { Text = "Bitiş:", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, liste.dtpBit, btnBugun, btnDun, btnTumuFis, btnOdemeTuruDegistir, btnFisBasGeri, btnIade });

            Panel pnlTable = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            liste.dgv = ModernGrid();
            // The column names are the keys the handlers read through Cells["ID"] and
            // Cells["Tutar"], so renaming a column breaks those lookups.
            liste.dgv.Columns.Add("ID", "No"); liste.dgv.Columns["ID"].FillWeight = 35;
            liste.dgv.Columns.Add("FisNo", "Fiş No"); liste.dgv.Columns["FisNo"].FillWeight = 85;
            liste.dgv.Columns.Add("Tarih", "Tarih / Saat"); liste.dgv.Columns["Tarih"].FillWeight = 80;
            liste.dgv.Columns.Add("Kasiyer", "Kasiyer"); liste.dgv.Columns["Kasiyer"].FillWeight = 75;
            liste.dgv.Columns.Add("Tur", "İşlem / Ödeme (Çift Tıkla Değiştir)"); liste.dgv.Columns["Tur"].FillWeight = 95;
            liste.dgv.Columns.Add("Musteri", "Müşteri"); liste.dgv.Columns["Musteri"].FillWeight = 100;
            liste.dgv.Columns.Add("Icerik", "Satılan Kalemler"); liste.dgv.Columns["Icerik"].FillWeight = 150;
            liste.dgv.Columns.Add("Tutar", "Net Tutar (₺)"); liste.dgv.Columns["Tutar"].FillWeight = 80;

            liste.dtpBas.ValueChanged += liste.Baslangic_ValueChanged;
            liste.dtpBit.ValueChanged += liste.Bitis_ValueChanged;
            btnBugun.Click += liste.Bugun_Click;
            btnDun.Click += liste.Dun_Click;
            btnTumuFis.Click += liste.Tumu_Click;
            btnOdemeTuruDegistir.Click += liste.OdemeTuru_Click;
            liste.dgv.CellDoubleClick += liste.Grid_CellDoubleClick;
            btnFisBasGeri.Click += liste.Yazdir_Click;
            btnIade.Click += liste.Iade_Click;

            liste.FisleriListele();
            pnlTable.Controls.Add(liste.dgv);
            // The fill panel is added before the top bar, so the bar claims its strip first and
            // the table fills only the remaining space.
            pnlContent.Controls.Add(pnlTable);
            pnlContent.Controls.Add(barPanel);
        }

        // Satış fişleri listesi işlemleri
        private sealed class SatisFisleriListesi
        {
            /// <summary>
            /// All four fields are assigned by SayfaSatisFisleriCiz before any handler is wired,
            /// and the handlers use them without null checks.
            /// </summary>
            public DataGridView dgv;
            public DateTimePicker dtpBas;
            public DateTimePicker dtpBit;
            public Form1 form;

            internal void FisleriListele()
            {
                dgv.Rows.Clear();
                DateTime baslangic = dtpBas.Value.Date;
                // Stretches the end date to the last second of that day. For example, an end of
                // 05.03 becomes 05.03 23:59:59, so receipts from the whole end day are included.
                DateTime bitis = dtpBit.Value.Date.AddDays(1d).AddSeconds(-1d);

                // Ordering by ID descending before Take(200) keeps the 200 highest-numbered
                // receipts in the range; older ones in a busy range are not listed.
                foreach (SatisFisi fis in MarketVeritabani.Veri.SatisFisleri
                    .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis)
                    .OrderByDescending(x => x.ID)
                    .Take(200))
                {
                    // The 0.## format drops needless decimals: quantity 2 shows as 2x, 1.5 as
                    // 1.5x, and 0.125 rounds to 0.13x. The items are joined with commas.
                    string urunler = string.Join(", ", fis.Kalemler.Select(k => $"{k.Miktar:0.##}x {k.UrunAdi}"));
                    int satir = dgv.Rows.Add(
                        fis.ID,
                        fis.FisNo,
                        fis.Tarih.ToString("dd.MM.yyyy HH:mm"),
                        fis.KasiyerAdi,
                        fis.OdemeTuru,
                        fis.MusteriAdi,
                        urunler,
                        $"{fis.ToplamTutar:N2} ₺");
                    // Refunds are checked first and shown in red. Otherwise a payment type
                    // containing Veresiye (case-sensitive) is orange, and all others are green.
                    dgv.Rows[satir].Cells["Tutar"].Style.ForeColor = fis.IadeMi ? Form1.RenkKirmizi : fis.OdemeTuru.Contains("Veresiye") ? Form1.RenkTuruncu : Form1.RenkYesil;
                }
            }

            internal void OdemeTuruDegistir()
            {
                if (dgv.SelectedRows.Count == 0)
                {
                    return;
                }
                // Reads the ID column, which holds the receipt's database ID, not the receipt
                // number shown next to it.
                int id = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                SatisFisi fis = MarketVeritabani.Veri.SatisFisleri.FirstOrDefault(x => x.ID == id);
                if (fis == null)
                {
                    return;
                }
                // The using declaration disposes the dialog when the method ends. The grid is
                // rebuilt only when the dialog returns OK, so a cancelled change leaves it as is.
                using var pencere = new FisOdemeTuruDegistirForm(fis); if (pencere.ShowDialog() == DialogResult.OK)
                {
                    FisleriListele();
                }
            }

            internal void Baslangic_ValueChanged(object s, EventArgs e)
            {
                FisleriListele();
            }

            internal void Bitis_ValueChanged(object s, EventArgs e)
            {
                FisleriListele();
            }

            internal void Bugun_Click(object s, EventArgs e)
            {
                // Assigning Value also raises ValueChanged on each picker.
                dtpBas.Value = DateTime.Today;
                dtpBit.Value = DateTime.Today;
                FisleriListele();
            }

            internal void Dun_Click(object s, EventArgs e)
            {
                dtpBas.Value = DateTime.Today.AddDays(-1d);
                dtpBit.Value = DateTime.Today.AddDays(-1d);
                FisleriListele();
            }

            internal void Tumu_Click(object s, EventArgs e)
            {
                // The All Receipts button covers only the last five years, and the listing is
                // still capped at 200 rows.
                dtpBas.Value = DateTime.Today.AddYears(-5);
                dtpBit.Value = DateTime.Today;
                FisleriListele();
            }

            internal void OdemeTuru_Click(object s, EventArgs e)
            {
                OdemeTuruDegistir();
            }

            /// <summary>
            /// The event arguments are ignored and the selected row is used. Because selection is
            /// full-row, double-clicking any cell acts on that row's receipt.
            /// </summary>
            internal void Grid_CellDoubleClick(object s, DataGridViewCellEventArgs e)
            {
                OdemeTuruDegistir();
            }

            internal void Yazdir_Click(object s, EventArgs e)
            {
                if (dgv.SelectedRows.Count > 0)
                {
                    // Prints nothing if no row is selected or the receipt is no longer in the
                    // data.
                    SatisFisi fis = MarketVeritabani.Veri.SatisFisleri.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value));
                    if (fis != null)
                    {
                        form.FisTasarimiOlustur(fis);
                    }
                }
            }

            internal void Iade_Click(object s, EventArgs e)
            {
                // The permission check comes first, so a user without the refund right only sees
                // the warning, whatever is selected.
                if (!Form1.AktifKullanici.YetkiIadeAlma)
                {
                    Form1.YetkiUyarisi("Fiş İptal ve İade Alma");
                    return;
                }
                if (dgv.SelectedRows.Count == 0)
                {
                    return;
                }
                SatisFisi fis = MarketVeritabani.Veri.SatisFisleri.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value));
                if (fis != null && MessageBox.Show(fis.FisNo + " nolu fiş iade alınsın mı?", "Onay", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    foreach (SepetKalemi kalem in fis.Kalemler)
                    {
                        MarketUrun urun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == kalem.UrunID);
                        if (urun != null)
                        {
                            // Undoes the receipt's stock effect. A normal sale of 3 units adds 3
                            // back to stock, while a receipt already flagged as a refund subtracts
                            // 3. Items whose product no longer exists are skipped.
                            urun.StokMiktari += fis.IadeMi ? -kalem.Miktar : kalem.Miktar;
                        }
                    }
                    // Runs only for a receipt linked to a customer with a non-zero credit amount.
                    // A credit amount of 120 lowers a balance of 500 to 380 and records a ledger
                    // entry of -120. The ledger entry is written even when the customer record is
                    // not found.
                    if (fis.MusteriID > 0 && fis.VeresiyeTutar != decimal.Zero)
                    {
                        VeresiyeMusteri musteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == fis.MusteriID);
                        if (musteri != null)
                        {
                            musteri.Bakiye -= fis.VeresiyeTutar;
                        }
                        MarketVeritabani.CariHareketEkle(fis.MusteriID, fis.MusteriAdi, "Fiş İadesi", fis.FisNo + " İadesi", -fis.VeresiyeTutar, Form1.AktifKullanici.AdSoyad);
                    }
                    MarketVeritabani.LogEkle("Fiş İptal / İade", $"{fis.FisNo} nolu ({fis.ToplamTutar:N2} ₺) satış fişi iptal/iade edildi.", "Kritik");
                    // The receipt is removed from the list rather than flagged, so it disappears
                    // from later listings. A single Kaydet call then persists the stock, balance,
                    // log and removal changes together.
                    MarketVeritabani.Veri.SatisFisleri.Remove(fis);
                    MarketVeritabani.Kaydet();
                    FisleriListele();
                }
            }
        }

        // Kasa raporu
        private sealed partial class KasaRaporu
        {
            /// <summary>
            /// The son* fields keep the figures of the last report calculation. Cash, card and
            /// transfer collections are held apart from the combined sonTahsilat.
            /// </summary>
            public DataGridView dgv;
            public DateTimePicker dtpBas;
            public ComboBox cmbBasSaat;
            public DateTimePicker dtpBit;
            public ComboBox cmbBitSaat;
            public int sonFisSayisi;
            public decimal sonNakitSatis;
            public decimal sonKartSatis;
            public decimal sonVeresiyeSatis;
            public decimal sonCiro;
            public decimal sonTahsilat;
            public decimal nakitTahsilat;
            public decimal kartTahsilat;
            public decimal havaleTahsilat;
            public decimal sonGider;
            public decimal sonNetKasa;
            public decimal sonNetKar;
            public TableLayoutPanel tlpKartlar;
            public Form1 form;
            public DataGridView dgvUrunToplam;
            public ComboBox cmbSiralama;
            public Label lblSagBaslik;
            public Label lblTabloOzetBilgi;
            public Label lblTabloNetToplam;

            /// <summary>
            /// Clearing first means a repeat call leaves the same eight columns instead of adding
            /// duplicates. FillWeight values are relative: Detay at 165 gets 2.75 times the width
            /// of Saat at 60.
            /// </summary>
            internal void KolonlariOlustur()
            {
                dgv.Columns.Clear();
                dgv.Columns.Add("Saat", "Saat");
                dgv.Columns["Saat"].FillWeight = 60f;
                dgv.Columns.Add("Grup", "İşlem Grubu");
                dgv.Columns["Grup"].FillWeight = 95f;
                dgv.Columns.Add("Kimden", "Müşteri / Kişi");
                dgv.Columns["Kimden"].FillWeight = 100f;
                dgv.Columns.Add("Detay", "Ürün Açıklaması / Detay");
                dgv.Columns["Detay"].FillWeight = 165f;
                dgv.Columns.Add("Miktar", "Net Miktar");
                dgv.Columns["Miktar"].FillWeight = 80f;
                dgv.Columns.Add("Tutar", "Tutar ₺");
                dgv.Columns["Tutar"].FillWeight = 75f;
                dgv.Columns.Add("EkBilgi", "Kâr / Ek Durum");
                dgv.Columns["EkBilgi"].FillWeight = 75f;
                dgv.Columns.Add("Kasiyer", "Kasiyer");
                dgv.Columns["Kasiyer"].FillWeight = 80f;
            }
        }
    }
}

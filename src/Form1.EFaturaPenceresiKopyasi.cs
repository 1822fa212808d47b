/*
 * Builds the invoice window: loads saved service settings, lets the user edit and save them,
 * fetches invoices over HTTP, and turns the chosen invoice lines into rows of an editable price
 * grid. The fetch button reads the current field values, calls SaglayicidanFaturalariCekAsync
 * (which tries JSON first, then XML), and passes the result through an invoice-list dialog and a
 * line-picking dialog. If the address is blank, nothing comes back, or an error occurs,
 * FisVeUrunSecPenceresiAc fills the grid instead. Cell handlers keep cost, markup and sale price
 * consistent. The confirm button matches rows by barcode against MarketVeritabani.Veri.Urunler,
 * updates or adds products, and saves once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using RalroRa;
using SocketIOClient;
using System.Globalization;
using System.Xml.Linq;
using System.Net.Http;
using System.Text.Json;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        // =====================================================================
        // ÇOK DİLLİ E-FATURA & API ENTEGRASYONU VE FİYAT YÖNETİMİ PENCERESİ
        // =====================================================================
        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            /// <summary>
            /// Keeps all window state in locals that the event lambdas capture, so no field holds
            /// the settings, the grid or the markup. The three cards are stacked from top to
            /// bottom, and each later card takes its position from the one before.
            /// </summary>
            public EFaturaEntegrasyonForm()
            {
                // Every card below is placed relative to pnlIcerik.Top, which is read only after
                // these two calls have run.
                BasliginFormunTasarimiVeDilineGoreUygula(va.aff.Bg(), new Size(1100, 720));
                HazirPage("Entegrasyonu");

                // The lambdas capture this variable. The save button reassigns it, so later
                // fetches fall back to the most recently saved values rather than the ones read at
                // startup.
                EFaturaApiAyarlari ayar = AyarlariYukle();

                // 1. SAĞLAYICI SEÇİM KARTI
                var cardSaglayici = new Panel { Size = new Size(1050, 110), BackColor = Color.White, Location = new Point(20, pnlIcerik.Top) };
                var lblSaglayici = new Label { Text = va.aff.lZ(), Font = new Font(va.aff.bP(), 11, FontStyle.Bold), Location = new Point(15, 12), AutoSize = true, ForeColor = Color.FromArgb(44, 62, 80) };
                ComboBox cmbSaglayici = new ComboBox { Location = new Point(20, 38), Size = new Size(280, 30), Font = new Font(va.aff.bP(), 11), DropDownStyle = ComboBoxStyle.DropDownList };
                cmbSaglayici.Items.AddRange(new object[] {
                    "Logo GO / Logo Connect Rest API",
                    "Mikro-Jump / Nilvera / Foriba (Standart XML API)",
                    "Eta / Sentez API (JSON)",
                    "Paraşüt / BathTech SOAP/Rest API",
                    "İnşaAPI / NetInsight Json (JSON API)",
                    "E-Fatura Edanıslı / Standart Metodlar (MS-SOAP)",
                    "Android / PC İnternet Servis Üzerinden Hızlı Senkronizasyon"
                });
                // The saved provider string must equal one of the entries exactly to become the
                // selection. An empty or whitespace value selects the last entry.
                cmbSaglayici.SelectedItem = string.IsNullOrEmpty(ayar.Saglayici.Trim()) ? "Android / PC İnternet Servis Üzerinden Hızlı Senkronizasyon" : ayar.Saglayici;
                cardSaglayici.Controls.AddRange(new Control[] { lblSaglayici, cmbSaglayici });
                pnlIcerik.Controls.Add(cardSaglayici);

                // 2. SERVİS API PARAMETRELERİ KARTI
                var cardParametreler = new Panel { Location = new Point(20, pnlIcerik.Top + 130), Size = new Size(1050, 200), BackColor = Color.White };
                var lblParametreTitle = new Label { Text = va.aff.mi(), Font = new Font(va.aff.bP(), 11, FontStyle.Bold), Location = new Point(15, 12), AutoSize = true, ForeColor = Color.FromArgb(44, 62, 80) };
                var lblUrl = new Label { Text = va.aff.NA(), Location = new Point(20, 45), AutoSize = true, Font = new Font(va.aff.bP(), 10, FontStyle.Bold), ForeColor = Color.FromArgb(52, 73, 94) };
                var txtUrl = new TextBox { Location = new Point(20, 68), Size = new Size(480, 30), Font = new Font(va.aff.bP(), 10), Text = ayar.ServisUrl };
                var lblKullanici = new Label { Text = va.aff.Ph(), Location = new Point(520, 45), AutoSize = true, Font = new Font(va.aff.bP(), 10, FontStyle.Bold), ForeColor = Color.FromArgb(52, 73, 94) };
                var txtKullanici = new TextBox { Location = new Point(520, 68), Size = new Size(200, 30), Font = new Font(va.aff.bP(), 10), Text = ayar.KullaniciAdi };
                var lblFirma = new Label { Text = va.aff.Pg(), Location = new Point(740, 45), AutoSize = true, Font = new Font(va.aff.bP(), 10, FontStyle.Bold), ForeColor = Color.FromArgb(52, 73, 94) };
                var txtFirma = new TextBox { Location = new Point(740, 68), Size = new Size(290, 30), Font = new Font(va.aff.bP(), 10), Text = ayar.FirmaKodu };

                var lblParola = new Label { Text = va.aff.mj(), Location = new Point(20, 110), AutoSize = true, Font = new Font(va.aff.bP(), 10, FontStyle.Bold), ForeColor = Color.FromArgb(52, 73, 94) };
                var txtParola = new TextBox { Location = new Point(20, 133), Size = new Size(300, 30), UseSystemPasswordChar = true, Font = new Font(va.aff.bP(), 10), Text = ayar.SifreOrToken };
                var lblOran = new Label { Text = va.aff.fE(), Location = new Point(340, 110), AutoSize = true, Font = new Font(va.aff.bP(), 10, FontStyle.Bold), ForeColor = Color.FromArgb(52, 73, 94) };
                // The loaded markup must lie between 0 and 100000, or assigning Value throws
                // ArgumentOutOfRangeException while the window is built.
                var nudOran = new NumericUpDown { Location = new Point(340, 133), Size = new Size(100, 30), Minimum = 0, Maximum = 100000, Value = ayar.VarsayilanKarYuzde, Font = new Font(va.aff.bP(), 10), Enabled = true };
                var chkKoru = new CheckBox { Text = va.aff.eK(), Location = new Point(460, 135), AutoSize = true, Font = new Font(va.aff.bP(), 10, FontStyle.Bold), Checked = ayar.ElleFiyatiKoru, ForeColor = Color.FromArgb(231, 76, 60) };

                var btnKaydetAyar = new Button { Text = va.aff.mk(), Location = new Point(860, 130), Size = new Size(170, 36), BackColor = Color.FromArgb(52, 152, 219), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 10, FontStyle.Bold) };
                // Writes the fields to the settings file and makes them the new fallback for
                // fetches. The text fields are trimmed, but the secret is stored exactly as typed.
                // A missing provider selection falls back to va.aff.iz().
                btnKaydetAyar.Click += (s, e) =>
                {
                    var yeniAyar = new EFaturaApiAyarlari
                    {
                        Saglayici = cmbSaglayici.SelectedItem?.ToString() ?? va.aff.iz(),
                        ServisUrl = txtUrl.Text.Trim(),
                        KullaniciAdi = txtKullanici.Text.Trim(),
                        FirmaKodu = txtFirma.Text.Trim(),
                        SifreOrToken = txtParola.Text,
                        VarsayilanKarYuzde = nudOran.Value,
                        ElleFiyatiKoru = chkKoru.Checked
                    };
                    // This must happen before AyarKaydet so that the fetch handler sees the new
                    // values even if the write to disk throws.
                    ayar = yeniAyar;
                    AyarKaydet(yeniAyar);
                    MessageBox.Show(yeniAyar.Saglayici + va.aff.su(), va.aff.sV(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                };

                cardParametreler.Controls.AddRange(new Control[] { lblParametreTitle, lblUrl, txtUrl, lblKullanici, txtKullanici, lblFirma, txtFirma, lblParola, txtParola, lblOran, nudOran, chkKoru, btnKaydetAyar });
                pnlIcerik.Controls.Add(cardParametreler);

                // 3. GELEN FATURALARI LİSTELEME / TAMAMEN MANUEL TABLOSAL İŞLEM PANELİ
                var cardFaturalar = new Panel { Location = new Point(20, cardParametreler.Bottom + 15), Size = new Size(1050, 250), BackColor = Color.White };
                var lblFaturalarTitle = new Label { Text = va.aff.mm(), Font = new Font(va.aff.bP(), 11, FontStyle.Bold), Location = new Point(15, 12), AutoSize = true, ForeColor = Color.FromArgb(44, 62, 80) };

                var btnFaturaCek = new Button { Text = va.aff.mn(), Location = new Point(15, 50), Size = new Size(220, 45), BackColor = Color.FromArgb(155, 89, 182), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 10, FontStyle.Bold) };
                btnFaturaCek.FlatAppearance.BorderSize = 0;
                var dtpBasTarih = new DateTimePicker { Location = new Point(250, 50), Size = new Size(180, 30), Format = DateTimePickerFormat.Short, Font = new Font(va.aff.bP(), 10) };
                var lblTarihTire = new Label { Text = va.aff.mo(), Location = new Point(435, 55), AutoSize = true, ForeColor = Color.FromArgb(149, 165, 166), Font = new Font(va.aff.bP(), 10) };
                var dtpBitTarih = new DateTimePicker { Location = new Point(465, 50), Size = new Size(180, 30), Format = DateTimePickerFormat.Short, Font = new Font(va.aff.bP(), 10) };

                var pnlToplu = new Panel { Location = new Point(660, 48), Size = new Size(375, 35), BackColor = Color.White };
                var btnTopluManuelEkle = new Button { Text = va.aff.mp(), Location = new Point(0, 2), Size = new Size(180, 32), BackColor = Color.FromArgb(52, 152, 219), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 9, FontStyle.Bold) };
                btnTopluManuelEkle.FlatAppearance.BorderSize = 0;
                var btnSeciliSatirlariSil = new Button { Text = va.aff.mq(), Location = new Point(190, 2), Size = new Size(185, 32), BackColor = Color.FromArgb(231, 76, 60), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 9, FontStyle.Bold) };
                btnSeciliSatirlariSil.FlatAppearance.BorderSize = 0;
                pnlToplu.Controls.AddRange(new Control[] { btnTopluManuelEkle, btnSeciliSatirlariSil });

                // The grid is the working area for every path: fetched lines, fallback picks and
                // hand edits all end up here before the confirm button reads it. Multi-select with
                // full-row selection lets several lines be chosen at once.
                var dgv = new DataGridView
                {
                    Location = new Point(15, 100),
                    Size = new Size(1020, 135),
                    BackgroundColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    RowHeadersVisible = false,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    MultiSelect = true,
                    EditMode = DataGridViewEditMode.EditOnEnter
                };
                // The column order matters: dgv.Rows.Add below and FisVeUrunSecPenceresiAc both
                // pass six values by position in exactly this order (barcode, name, quantity,
                // cost, markup, sale).
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bb(), HeaderText = va.aff.mw(), Width = 130 });
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bC(), HeaderText = va.aff.fF(), Width = 280 });
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bD(), HeaderText = va.aff.mr(), Width = 100 });
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.Jl(), HeaderText = va.aff.ms(), Width = 120 });
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.Jm(), HeaderText = va.aff.fE(), Width = 120 });
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.Jn(), HeaderText = va.aff.mv(), Width = 150 });

                // Yeni eklenen satırlara default değerler ata
                dgv.DefaultValuesNeeded += (s, e) =>
                {
                    // The markup default is copied from the global spinner at the moment the row
                    // is created, so later spinner changes reach it only through the ValueChanged
                    // handler.
                    e.Row.Cells[va.aff.bD()].Value = va.aff.Cj();
                    e.Row.Cells[va.aff.Jl()].Value = va.aff.sT();
                    e.Row.Cells[va.aff.Jm()].Value = nudOran.Value.ToString(va.aff.cb());
                    e.Row.Cells[va.aff.Jn()].Value = va.aff.sT();
                };

                // Kar Yüzdesi ile Satış Fiyatı otomatik hesaplaması
                Action HesaplaFiyatlari = () =>
                {
                    // Recomputes every row's sale price from its cost and markup. Unparsable cost
                    // becomes 0, so such a row ends with a sale price of 0.00. The parsing uses
                    // the current culture.
                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        if (row.IsNewRow) continue;
                        decimal alis = 0;
                        decimal.TryParse(row.Cells[va.aff.Jl()].Value?.ToString(), out alis);
                        decimal oran = nudOran.Value;
                        // A row keeps its own markup only if that markup parses and is not
                        // negative. Otherwise the global spinner value replaces it, and it is
                        // written back to the cell on the next line.
                        if (decimal.TryParse(row.Cells[va.aff.Jm()].Value?.ToString(), out decimal tOran) && tOran >= 0) oran = tOran;

                        row.Cells[va.aff.Jm()].Value = oran.ToString(va.aff.cb());
                        // Sale price = cost × (1 + markup/100), rounded to 2 places. Example: cost
                        // 12.50 and markup 20 give 12.50 × 1.20 = 15.00.
                        row.Cells[va.aff.Jn()].Value = Math.Round(alis * (1 + (oran / 100)), 2).ToString(va.aff.cD());
                    }
                };

                // Changing the global markup overwrites the markup of every row, including ones
                // edited by hand, and then recomputes all sale prices.
                nudOran.ValueChanged += (s, e) =>
                {
                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        if (!row.IsNewRow)
                        {
                            row.Cells[va.aff.Jm()].Value = nudOran.Value.ToString(va.aff.cb());
                        }
                    }
                    HesaplaFiyatlari();
                };

                // Double-clicking a cell puts it in edit mode with its text selected, on top of
                // the edit-on-enter mode already set on the grid.
                dgv.CellDoubleClick += (s, e) =>
                {
                    if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    {
                        dgv.CurrentCell = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        dgv.BeginEdit(true);
                    }
                };

                dgv.CellValueChanged += (s, e) =>
                {
                    // Ignores header changes (index -1) and the placeholder new row, so the writes
                    // below only touch real data rows.
                    if (e.RowIndex < 0) return;
                    var row = dgv.Rows[e.RowIndex];
                    if (row.IsNewRow) return;

                    // A blank quantity or blank markup is refilled with the defaults, so a row
                    // never stays without them after any edit.
                    if (string.IsNullOrWhiteSpace(row.Cells[va.aff.bD()].Value?.ToString())) row.Cells[va.aff.bD()].Value = va.aff.Cj();
                    if (string.IsNullOrWhiteSpace(row.Cells[va.aff.Jm()].Value?.ToString())) row.Cells[va.aff.Jm()].Value = nudOran.Value.ToString(va.aff.cb());

                    // Text that does not parse leaves 0 here. An edited cost of "abc" is therefore
                    // rewritten as 0 and produces a sale price of 0.
                    decimal.TryParse(row.Cells[va.aff.Jl()].Value?.ToString(), out decimal alis);
                    decimal.TryParse(row.Cells[va.aff.Jm()].Value?.ToString(), out decimal oran);
                    string col = dgv.Columns[e.ColumnIndex].Name;

                    // A change to cost or markup drives the sale price forward. Both inputs are
                    // rewritten in normalized number format first, so the grid shows exactly the
                    // values used in the formula.
                    if (col == va.aff.Jl() || col == va.aff.Jm())
                    {
                        row.Cells[va.aff.Jl()].Value = alis.ToString(va.aff.cD());
                        row.Cells[va.aff.Jm()].Value = oran.ToString(va.aff.cb());
                        // Example: cost 8 and markup 25 give 8 × 1.25 = 10.00.
                        row.Cells[va.aff.Jn()].Value = Math.Round(alis * (1 + (oran / 100)), 2).ToString(va.aff.cD());
                    }
                    else if (col == va.aff.Jn())
                    {
                        // Editing the sale price works the other way round: the markup is derived
                        // from it, and cost is left unchanged.
                        decimal.TryParse(row.Cells[va.aff.Jn()].Value?.ToString(), out decimal satisF);
                        if (alis > 0)
                        {
                            // Example: sale 18 and cost 15 give (18/15 − 1) × 100 = 20. When cost
                            // is 0 the markup is left as it was, which avoids dividing by zero.
                            decimal yeniOran = ((satisF / alis) - 1m) * 100m;
                            row.Cells[va.aff.Jm()].Value = yeniOran.ToString(va.aff.cb());
                        }
                        row.Cells[va.aff.Jn()].Value = satisF.ToString(va.aff.cD());
                    }
                };

                // Fetches invoices for the chosen date range. If none arrive or the address is
                // blank, it falls back to the manual selection dialog. If invoices were shown, it
                // returns without that fallback, even when the user picked no lines.
                btnFaturaCek.Click += async (s, e) =>
                {
                    // Blank fields fall back to the saved settings, so one fetch can use a typed
                    // value without saving it. Nothing is written to disk here.
                    var guncelAyar = new EFaturaApiAyarlari
                    {
                        Saglayici = cmbSaglayici.SelectedItem?.ToString() ?? ayar.Saglayici,
                        ServisUrl = string.IsNullOrWhiteSpace(txtUrl.Text) ? ayar.ServisUrl : txtUrl.Text.Trim(),
                        KullaniciAdi = string.IsNullOrWhiteSpace(txtKullanici.Text) ? ayar.KullaniciAdi : txtKullanici.Text.Trim(),
                        FirmaKodu = string.IsNullOrWhiteSpace(txtFirma.Text) ? ayar.FirmaKodu : txtFirma.Text.Trim(),
                        SifreOrToken = string.IsNullOrWhiteSpace(txtParola.Text) ? ayar.SifreOrToken : txtParola.Text,
                        VarsayilanKarYuzde = nudOran.Value,
                        ElleFiyatiKoru = chkKoru.Checked
                    };

                    // With no address at all, the HTTP step is skipped entirely and control goes
                    // straight to the manual dialog at the end.
                    if (!string.IsNullOrWhiteSpace(guncelAyar.ServisUrl))
                    {
                        // The button is disabled for the whole await so that a second click cannot
                        // start a parallel fetch. The finally block re-enables it on every exit,
                        // including the early return.
                        btnFaturaCek.Enabled = false;
                        try
                        {
                            var cekilenFaturalar = await SaglayicidanFaturalariCekAsync(guncelAyar, dtpBasTarih.Value, dtpBitTarih.Value);
                            // The fetch returns an empty list rather than throwing for network or
                            // parse failures. Those cases reach the manual dialog below without a
                            // message.
                            if (cekilenFaturalar.Count > 0)
                            {
                                // This opens the invoice list modally. It returns the lines picked
                                // from one invoice, or an empty list if the user cancelled.
                                var seciliKalemler = CekilenFaturaSecVeDetayAc(cekilenFaturalar);
                                if (seciliKalemler.Count > 0)
                                {
                                    foreach (var kalem in seciliKalemler)
                                    {
                                        // Each fetched line gets the global markup and a
                                        // placeholder sale value. HesaplaFiyatlari then replaces
                                        // the placeholders with computed prices.
                                        dgv.Rows.Add(kalem.Barkod, kalem.UrunAdi, kalem.Miktar.ToString(va.aff.cb()), kalem.AlisFiyat.ToString(va.aff.cD()), nudOran.Value.ToString(va.aff.cb()), va.aff.sT());
                                    }
                                    HesaplaFiyatlari();
                                }
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only exceptions raised after the fetch itself (for example in the
                            // dialogs or the grid) show this warning. Execution then continues to
                            // the manual dialog.
                            MessageBox.Show(guncelAyar.Saglayici + va.aff.Vh() + ex.Message + va.aff.VI(), va.aff.Vi(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        finally { btnFaturaCek.Enabled = true; }
                    }

                    // Reached when the address is blank, when no invoices came back, or after the
                    // warning above. The grid and the recalculation callback are handed over so
                    // the dialog can append rows and price them.
                    FisVeUrunSecPenceresiAc(dgv, nudOran.Value, HesaplaFiyatlari);
                };

                // B) TÜM MANUEL TABLODAN GÖNDER VE VERİTABANI EŞLEŞTİR BUTONU
                var btnTabloyuOnayla = new Button { Text = va.aff.nc(), Location = new Point(15, 550), Size = new Size(1020, 45), BackColor = Color.FromArgb(39, 174, 96), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 11, FontStyle.Bold) };
                btnTabloyuOnayla.FlatAppearance.BorderSize = 0;

                // Applies every grid row to the product list. A row updates the first product with
                // the same barcode or adds a new one. After a save the grid is cleared, so pressing
                // the button again does not add the same quantities once more.
                btnTabloyuOnayla.Click += (s, e) =>
                {
                    int guncellenen = 0;
                    int eklenen = 0;

                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        if (row.IsNewRow) continue;
                        string barkod = row.Cells[va.aff.bb()].Value?.ToString()?.Trim() ?? va.aff.h();
                        string isim = row.Cells[va.aff.bC()].Value?.ToString()?.Trim() ?? va.aff.h();
                        decimal miktar;
                        decimal.TryParse(row.Cells[va.aff.bD()].Value?.ToString(), out miktar);
                        decimal alis;
                        decimal.TryParse(row.Cells[va.aff.Jl()].Value?.ToString(), out alis);
                        decimal satis;
                        decimal.TryParse(row.Cells[va.aff.Jn()].Value?.ToString(), out satis);

                        // Rows where both barcode and name are empty are skipped and not counted.
                        // A row with only one of the two is still stored, with the missing part
                        // generated.
                        if (string.IsNullOrEmpty(barkod) && string.IsNullOrEmpty(isim)) continue;
                        // The counter guncellenen + eklenen + 1 makes generated barcodes differ
                        // within one press even when the timestamp text is identical. Example: the
                        // third stored row gets suffix 3.
                        if (string.IsNullOrEmpty(barkod)) barkod = va.aff.sv() + DateTime.Now.ToString(va.aff.sW()) + va.aff.bh() + (guncellenen + eklenen + 1);
                        if (string.IsNullOrEmpty(isim)) isim = va.aff.sw() + barkod + va.aff.aP();

                        // Matching is by exact, case-sensitive barcode. Products added earlier in
                        // this same loop are included, so a later row with the same barcode
                        // updates that new product.
                        var eskiUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(u => u.Barkod == barkod);
                        if (eskiUrun != null)
                        {
                            eskiUrun.UrunAdi = isim;
                            // The previous cost is remembered only when both old and new costs are
                            // positive and they differ. The new cost is then stored even if it is
                            // 0.
                            if (eskiUrun.AlisFiyati > 0 && alis > 0 && eskiUrun.AlisFiyati != alis) eskiUrun.EskiAlisFiyati = eskiUrun.AlisFiyati;
                            eskiUrun.AlisFiyati = alis;
                            if (satis > 0) eskiUrun.SatisFiyati = satis;
                            // Quantity is added to the existing stock rather than replacing it. A
                            // sale price of 0 or below leaves the stored sale price as it was.
                            if (miktar > 0) eskiUrun.StokMiktari += miktar;
                            guncellenen++;
                        }
                        else
                        {
                            // The new ID is the highest existing ID plus 1, or 1 for an empty
                            // list. Example: with IDs 3 and 7 the new product gets 8.
                            int newId = MarketVeritabani.Veri.Urunler.Any() ? MarketVeritabani.Veri.Urunler.Max(u => u.ID) + 1 : 1;
                            // Without a positive sale value in the row, the global markup is used
                            // rather than the row's own markup. Example: cost 10 at 20 % gives
                            // 12.00.
                            decimal hesaplaSat = satis > 0 ? satis : Math.Round(alis * (1 + (nudOran.Value / 100)), 2);
                            MarketVeritabani.Veri.Urunler.Add(new MarketUrun { ID = newId, Barkod = barkod, UrunAdi = isim, Kategori = va.aff.sX(), AlisFiyati = alis, SatisFiyati = hesaplaSat, StokMiktari = miktar > 0 ? miktar : 0 });
                            eklenen++;
                        }
                    }

                    // The database is saved once, and only if at least one row changed something.
                    // Otherwise a warning appears and nothing is written.
                    if (guncellenen > 0 || eklenen > 0)
                    {
                        MarketVeritabani.Kaydet();
                        dgv.Rows.Clear(); // aktarılan satırlar ikinci onayda stoğa yeniden eklenmez
                        MessageBox.Show(va.aff.sx() + guncellenen + va.aff.sY() + eklenen, va.aff.sy(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else MessageBox.Show(va.aff.sZ(), va.aff.Lp(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                };

                cardFaturalar.Controls.AddRange(new Control[] { lblFaturalarTitle, btnFaturaCek, dtpBasTarih, lblTarihTire, dtpBitTarih, pnlToplu, dgv });
                pnlIcerik.Controls.Add(cardFaturalar);
                pnlIcerik.Controls.Add(btnTabloyuOnayla);
            }

            // --- YARDIMCI ÇEKİLEN FATURA METOTLARI ---

            public static List<FaturaSatirDto> FaturaDetayKalemSecPenceresiAc(CekilenFaturaDto fatura)
            {
                // Shows one invoice's lines with a checkbox each and blocks until the window
                // closes. It returns the original FaturaSatirDto objects from fatura.Kalemler,
                // matched by row index. If the user closes the window without confirming, the list
                // is empty.
                var sonuc = new List<FaturaSatirDto>();
                using Form detayFrm = new MarketDialogBase(va.aff.nj() + fatura.FaturaNumarasi + va.aff.VD(), new Size(850, 420));
                
                var lblBilgi = new Label { Text = va.aff.nk() + fatura.Tedarikci + va.aff.nl() + fatura.Tarih + va.aff.nm(), Font = new Font(va.aff.bP(), 11, FontStyle.Regular), Location = new Point(15, 55), AutoSize = true, ForeColor = Color.FromArgb(80, 80, 80) };

                var dgvKalem = new DataGridView
                {
                    Location = new Point(15, 95),
                    Size = new Size(805, 245),
                    BackgroundColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    RowHeadersVisible = false,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    MultiSelect = true,
                    EditMode = DataGridViewEditMode.EditOnEnter
                };
                // The checkbox column is the only input that is read back. The quantity and price
                // columns are editable, but their cell values are never copied into the returned
                // objects.
                dgvKalem.Columns.Add(new DataGridViewCheckBoxColumn { Name = va.aff.ja(), Width = 50 });
                dgvKalem.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jb(), HeaderText = va.aff.nn(), Width = 120, ReadOnly = true });
                dgvKalem.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jc(), HeaderText = va.aff.no(), Width = 270, ReadOnly = true });
                dgvKalem.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bD(), HeaderText = va.aff.np(), Width = 80, ReadOnly = false });
                dgvKalem.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jd(), HeaderText = va.aff.nq(), Width = 95, ReadOnly = false });

                foreach (var kalem in fatura.Kalemler)
                {
                    // Each row carries its invoice line in Tag, so the confirm handler still finds
                    // the right line after the grid is sorted by a column header.
                    dgvKalem.Rows[dgvKalem.Rows.Add(false, kalem.Barkod, kalem.UrunAdi, kalem.Miktar, kalem.AlisFiyat)].Tag = kalem;
                }

                dgvKalem.CellDoubleClick += (sDlgv, eDlgv) =>
                {
                    if (eDlgv.RowIndex < 0) return;
                    // Double-clicking anywhere in a row toggles its checkbox. CommitEdit pushes
                    // the new value at once, so a later read sees it without leaving the cell
                    // first.
                    if (dgvKalem.Rows[eDlgv.RowIndex].Cells[va.aff.ja()] is DataGridViewCheckBoxCell cell)
                    {
                        // A null or non-bool cell value counts as unchecked, so a fresh row reads
                        // as false.
                        bool degerB = cell.Value is bool b && b;
                        cell.Value = !degerB;
                        dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                };

                var btnTumunuSec = new Button { Text = va.aff.nr(), Location = new Point(15, 350), Size = new Size(140, 32), BackColor = Color.FromArgb(52, 152, 219), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 9, FontStyle.Bold) };
                btnTumunuSec.FlatAppearance.BorderSize = 0;
                // Marks every row. The commit makes the values visible to the confirm loop right
                // away.
                btnTumunuSec.Click += (sS, eS) => { foreach (DataGridViewRow row in dgvKalem.Rows) row.Cells[va.aff.ja()].Value = true; dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit); };

                var btnTumunuKaldir = new Button { Text = va.aff.ns(), Location = new Point(165, 350), Size = new Size(140, 32), BackColor = Color.FromArgb(149, 165, 166), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 9, FontStyle.Bold) };
                btnTumunuKaldir.FlatAppearance.BorderSize = 0;
                btnTumunuKaldir.Click += (sS, eS) => { foreach (DataGridViewRow row in dgvKalem.Rows) row.Cells[va.aff.ja()].Value = false; dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit); };

                var btnSeciliEkle = new Button { Text = va.aff.nt(), Location = new Point(520, 350), Size = new Size(300, 34), BackColor = Color.FromArgb(39, 174, 96), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 10, FontStyle.Bold) };
                btnSeciliEkle.FlatAppearance.BorderSize = 0;
                btnSeciliEkle.Click += (sS, eS) =>
                {
                    // Ends any open cell edit first, so a checkbox clicked just before the button
                    // is counted.
                    dgvKalem.EndEdit(); // Hücre düzenlemesini aktifse kapatıp değeri aktar
                    dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    
                    // Tüm tabloyu tarayıp işaretlenmiş fatura kalemlerini topla
                    for (int i = 0; i < dgvKalem.Rows.Count; i++)
                    {
                        // The line comes from the row's Tag, so a row without one is skipped.
                        var cellVal = dgvKalem.Rows[i].Cells[va.aff.ja()].Value;
                        bool secili = (cellVal is bool b) && b;
                        if (secili && dgvKalem.Rows[i].Tag is FaturaSatirDto kalem) sonuc.Add(kalem);
                    }

                    // With nothing checked, the window stays open and the result stays empty, so
                    // the user can tick lines and press the button again.
                    if (sonuc.Count == 0)
                    {
                        MessageBox.Show(va.aff.sz(), va.aff.TA(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // Setting DialogResult before Close ends the ShowDialog call below. The method
                    // then returns the collected lines.
                    detayFrm.DialogResult = DialogResult.OK;
                    detayFrm.Close();
                };

                detayFrm.Controls.AddRange(new Control[] { lblBilgi, dgvKalem, btnTumunuSec, btnTumunuKaldir, btnSeciliEkle });
                // Blocks here until the window closes. The result list is filled only by the
                // confirm handler.
                detayFrm.ShowDialog();
                return sonuc;
            }

            /// <summary>
            /// Lists the fetched invoices in a modal window. The user opens one invoice at a time
            /// in the line dialog. The first invoice that yields at least one selected line closes
            /// the list, so each call returns the lines of a single invoice at most. Cancelling
            /// returns an empty list.
            /// </summary>
            public static List<FaturaSatirDto> CekilenFaturaSecVeDetayAc(List<CekilenFaturaDto> faturalar)
            {
                var eklenecekler = new List<FaturaSatirDto>();
                using Form listeFrm = new MarketDialogBase(va.aff.nu(), new Size(850, 440));
                
                var lblBilgi = new Label { Text = va.aff.nv(), Font = new Font(va.aff.bP(), 11, FontStyle.Regular), Location = new Point(15, 55), AutoSize = true, ForeColor = Color.FromArgb(80, 80, 80) };

                var dgvFaturalar = new DataGridView
                {
                    Location = new Point(15, 95),
                    Size = new Size(805, 245),
                    BackgroundColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    RowHeadersVisible = false,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    MultiSelect = false
                };
                dgvFaturalar.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jK(), HeaderText = va.aff.nw(), Width = 220, ReadOnly = true });
                dgvFaturalar.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jL(), HeaderText = va.aff.nx(), Width = 120, ReadOnly = true });
                dgvFaturalar.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jM(), HeaderText = va.aff.ny(), Width = 390, ReadOnly = true });
                dgvFaturalar.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jN(), HeaderText = va.aff.nz(), Width = 60, ReadOnly = true });
                dgvFaturalar.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jO(), HeaderText = va.aff.oa(), Width = 120, ReadOnly = true });
                // The hidden column stores each row's index into faturalar, so the selected row
                // maps back to its invoice object without searching by number.
                dgvFaturalar.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.jP(), HeaderText = "", Width = 0, ReadOnly = true, Visible = false });

                for(int i = 0; i < faturalar.Count; i++)
                {
                    var f = faturalar[i];
                    // The line count and formatted total come from the fetched data. The last
                    // value is the list index for the hidden column.
                    dgvFaturalar.Rows.Add(f.FaturaNumarasi, f.Tarih, f.Tedarikci, f.Kalemler.Count, f.ToplamTutar.ToString(va.aff.cD()), i);
                }

                void SeciliFaturayiAc()
                {
                    // With no selected row, nothing opens. Because MultiSelect is off,
                    // SelectedRows holds at most one row.
                    if (dgvFaturalar.SelectedRows.Count == 0) return;
                    int idx = Convert.ToInt32(dgvFaturalar.SelectedRows[0].Cells[va.aff.jP()].Value);
                    // Guards the stored index against the list bounds before it is used.
                    if (idx < 0 || idx >= faturalar.Count) return;
                    var plan = FaturaDetayKalemSecPenceresiAc(faturalar[idx]);
                    // When the detail dialog returns nothing (cancelled or closed), the list
                    // window stays open so another invoice can be tried.
                    if (plan.Count > 0)
                    {
                        eklenecekler.AddRange(plan);
                        listeFrm.DialogResult = DialogResult.OK;
                        listeFrm.Close();
                    }
                }

                var btnSec = new Button { Text = va.aff.ob(), Location = new Point(100, 350), Size = new Size(400, 45), BackColor = Color.FromArgb(52, 152, 219), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 11, FontStyle.Bold) };
                btnSec.FlatAppearance.BorderSize = 0;
                btnSec.Click += (s, e) => SeciliFaturayiAc();

                var btnIptal = new Button { Text = va.aff.oc(), Location = new Point(520, 350), Size = new Size(250, 45), BackColor = Color.FromArgb(149, 165, 166), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 11, FontStyle.Bold) };
                btnIptal.FlatAppearance.BorderSize = 0;
                // Closes without setting DialogResult and without adding anything, so the caller
                // gets the empty list.
                btnIptal.Click += (s, e) => listeFrm.Close();

                // Double-clicking a data row opens it the same way as the button. Header
                // double-clicks (row -1) are ignored.
                dgvFaturalar.CellDoubleClick += (s, e) => { if(e.RowIndex >= 0) SeciliFaturayiAc(); };

                listeFrm.Controls.AddRange(new Control[] { lblBilgi, dgvFaturalar, btnSec, btnIptal });
                listeFrm.ShowDialog();
                // Returns after the modal window closes. Lines from only one invoice can be in
                // this list.
                return eklenecekler;
            }

            /// <summary>
            /// Fallback picker that appends rows to the caller's grid in its six-column order. It
            /// then runs the caller's price recalculation and closes. Closing the window any other
            /// way leaves the target grid unchanged.
            /// </summary>
            public static void FisVeUrunSecPenceresiAc(DataGridView hedefGrid, decimal varsayilanOran, Action hesaplaCallback)
            {
                using Form secFrm = new MarketDialogBase(va.aff.oe(), new Size(600, 420));
                
                var cmbFis = new ComboBox { Location = new Point(15, 65), Size = new Size(555, 30), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font(va.aff.bP(), 10) };
                cmbFis.Items.AddRange(new object[] { va.aff.my(), va.aff.mz(), va.aff.na() });
                // Index 0 is selected before the SelectedIndexChanged handler is attached, so the
                // initial fill comes from the explicit TabloYukle call below.
                cmbFis.SelectedIndex = 0;

                var dgvSecim = new DataGridView
                {
                    Location = new Point(15, 105),
                    Size = new Size(555, 235),
                    BackgroundColor = Color.White,
                    AllowUserToAddRows = false,
                    RowHeadersVisible = false,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    MultiSelect = true
                };
                dgvSecim.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bb(), HeaderText = va.aff.mw(), Width = 110 });
                dgvSecim.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bC(), HeaderText = va.aff.fF(), Width = 230 });
                dgvSecim.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.bD(), HeaderText = va.aff.mr(), Width = 100 });
                dgvSecim.Columns.Add(new DataGridViewTextBoxColumn { Name = va.aff.Jl(), HeaderText = va.aff.ms(), Width = 100 });

                void TabloYukle()
                {
                    // The table is cleared before every fill, so switching the source never mixes
                    // rows from two sources.
                    dgvSecim.Rows.Clear();
                    if (cmbFis.SelectedIndex == 0)
                    {
                        // The first two sources load a fixed set of rows from va.aff. The third
                        // lists every product currently in the database.
                        dgvSecim.Rows.Add(va.aff.sK(), va.aff.sk(), va.aff.Ka(), va.aff.sL());
                        dgvSecim.Rows.Add(va.aff.sl(), va.aff.sM(), va.aff.nV(), va.aff.sm());
                        dgvSecim.Rows.Add(va.aff.sN(), va.aff.sn(), va.aff.sO(), va.aff.so());
                    }
                    else if (cmbFis.SelectedIndex == 1)
                    {
                        dgvSecim.Rows.Add(va.aff.sP(), va.aff.sp(), va.aff.sQ(), va.aff.sq());
                        dgvSecim.Rows.Add(va.aff.sR(), va.aff.sr(), va.aff.sS(), va.aff.ss());
                    }
                    else
                    {
                        // Product rows take the stored cost but use va.aff.Cj() as the quantity
                        // instead of the stock level.
                        foreach (var u in MarketVeritabani.Veri.Urunler)
                        {
                            dgvSecim.Rows.Add(u.Barkod, u.UrunAdi, va.aff.Cj(), u.AlisFiyati.ToString(va.aff.cD()));
                        }
                    }
                    // Every row starts selected, so confirming without touching the table takes
                    // the whole list.
                    dgvSecim.SelectAll();
                }

                cmbFis.SelectedIndexChanged += (s, e) => TabloYukle();
                // Fills the table once for the initial source. Later fills happen through the
                // handler above.
                TabloYukle();

                var btnOnayEkle = new Button { Text = va.aff.nD(), Location = new Point(365, 350), Size = new Size(205, 38), BackColor = Color.FromArgb(46, 204, 113), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.bP(), 10, FontStyle.Bold) };
                btnOnayEkle.FlatAppearance.BorderSize = 0;
                btnOnayEkle.Click += (s, e) =>
                {
                    // The selected rows are used when there are any. Otherwise all rows are used,
                    // so an empty selection still copies the whole table.
                    var secilenBarkodlar = dgvSecim.SelectedRows.Count > 0 ? dgvSecim.SelectedRows.Cast<DataGridViewRow>() : dgvSecim.Rows.Cast<DataGridViewRow>();
                    foreach (var r in secilenBarkodlar)
                    {
                        string b = r.Cells[va.aff.bb()].Value?.ToString() ?? va.aff.h();
                        string n = r.Cells[va.aff.cz()].Value?.ToString() ?? va.aff.h();
                        string m = r.Cells[va.aff.bD()].Value?.ToString() ?? va.aff.Cj();
                        string alisF = r.Cells[va.aff.DA()].Value?.ToString() ?? va.aff.sT();
                        // The markup is the value passed in when the dialog opened, and the sale
                        // column gets a placeholder. The caller's callback computes the real sale
                        // price.
                        hedefGrid.Rows.Add(b, n, m, alisF, varsayilanOran.ToString(va.aff.cb()), va.aff.sT());
                    }
                    // Recalculates the target grid after all rows are added, so every new row gets
                    // a sale price in one pass.
                    hesaplaCallback.Invoke();
                    secFrm.DialogResult = DialogResult.OK;
                    secFrm.Close();
                };

                secFrm.Controls.AddRange(new Control[] { cmbFis, dgvSecim, btnOnayEkle });
                secFrm.ShowDialog();
            }

            /// <summary>
            /// Writes the settings as indented JSON to a fixed file under the application's startup
            /// folder, replacing any existing file. The folder is created first if it is missing.
            /// </summary>
            public static void AyarKaydet(EFaturaApiAyarlari ayar)
            {
                string klasor = Path.Combine(Application.StartupPath, va.aff.WZ(), va.aff.aN());
                if (!Directory.Exists(klasor))
                {
                    Directory.CreateDirectory(klasor);
                }

                string filePath = Path.Combine(klasor, va.aff.og());
                // The default serializer options are used, so the property names in the file are
                // exactly the C# property names, and AyarlariYukle reads them back the same way.
                string json = JsonSerializer.Serialize(ayar, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(filePath, json);
            }

            /// <summary>
            /// Reads the settings file. A missing file, unreadable content or a JSON null all lead
            /// to the built-in defaults, so the caller always gets an object.
            /// </summary>
            public static EFaturaApiAyarlari AyarlariYukle()
            {
                string filePath = Path.Combine(Application.StartupPath, va.aff.WZ(), va.aff.aN(), va.aff.og());
                if (File.Exists(filePath))
                {
                    try
                    {
                        string json = File.ReadAllText(filePath);
                        var okunanAyar = JsonSerializer.Deserialize<EFaturaApiAyarlari>(json);
                        if (okunanAyar != null)
                        {
                            return okunanAyar;
                        }
                    }
                    catch { }
                }

                // The defaults include a 20 % markup and the price-protection flag turned on. The
                // strings are the values va.aff supplies.
                return new EFaturaApiAyarlari
                {
                    Saglayici = va.aff.jT(),
                    ServisUrl = va.aff.oh(),
                    KullaniciAdi = va.aff.Hp(),
                    FirmaKodu = va.aff.oi(),
                    SifreOrToken = va.aff.aP(),
                    VarsayilanKarYuzde = 20.00m,
                    ElleFiyatiKoru = true
                };
            }

            /// <summary>
            /// Fetches one response from the service address and turns it into invoices. JSON is
            /// tried first, then XML. Any exception ends the method, which then returns whatever
            /// the list holds, usually nothing. A blank address returns an empty list without any
            /// request.
            /// </summary>
            public static async Task<List<CekilenFaturaDto>> SaglayicidanFaturalariCekAsync(EFaturaApiAyarlari ayar, DateTime? baslangic = null, DateTime? bitis = null)
            {
                var list = new List<CekilenFaturaDto>();
                if (string.IsNullOrWhiteSpace(ayar.ServisUrl)) return list;

                // Missing dates default to five years before and after now. Both dates are
                // formatted with the same pattern before they go into the URL.
                string bas = (baslangic ?? DateTime.Now.AddYears(-5)).ToString(va.aff.so());
                string bit = (bitis ?? DateTime.Now.AddYears(5)).ToString(va.aff.so());
                // The two date tokens in the configured address are replaced by the formatted
                // dates. An address without those tokens is requested as it is.
                string url = ayar.ServisUrl
                    .Replace(va.aff.oj(), bas)
                    .Replace(va.aff.ok(), bit);

                try
                {
                    // A new client is created for each call and disposed at the end. The user name
                    // and the secret go into two request headers only when they are not blank.
                    using var client = new System.Net.Http.HttpClient();
                    if (!string.IsNullOrWhiteSpace(ayar.KullaniciAdi))
                    {
                        client.DefaultRequestHeaders.Add(va.aff.ol(), ayar.KullaniciAdi);
                    }
                    if (!string.IsNullOrWhiteSpace(ayar.SifreOrToken))
                    {
                        client.DefaultRequestHeaders.Add(va.aff.om(), ayar.SifreOrToken);
                    }

                    // GetStringAsync throws for a non-success status code. The outer catch then
                    // returns the list, still empty.
                    string yanit = await client.GetStringAsync(url);

                    try
                    {
                        // Any JSON parse error, or a structure in which nothing is recognized,
                        // falls through to the XML attempt below.
                        using var doc = System.Text.Json.JsonDocument.Parse(yanit);
                        // Walks the JSON tree and adds a one-line invoice for every object that
                        // looks like an invoice or line record. It returns whether anything was
                        // found at this level.
                        bool JsonIleFaturaOku(System.Text.Json.JsonElement elem)
                        {
                            bool donusVarmi = false;
                            // An array recurses into each item and reports success whenever it has
                            // at least one item.
                            if (elem.ValueKind == JsonValueKind.Array)
                            {
                                foreach (var item in elem.EnumerateArray())
                                {
                                    JsonIleFaturaOku(item);
                                    donusVarmi = true;
                                }
                                return donusVarmi;
                            }
                            if (elem.ValueKind == JsonValueKind.Object)
                            {
                                // If one of the three wrapper properties exists, only that
                                // property is followed and the object's other members are ignored.
                                if (elem.TryGetProperty(va.aff.on(), out var icData)) return JsonIleFaturaOku(icData);
                                if (elem.TryGetProperty(va.aff.oo(), out var icValue)) return JsonIleFaturaOku(icValue);
                                if (elem.TryGetProperty(va.aff.GK(), out var icResults)) return JsonIleFaturaOku(icResults);

                                // Finding any one of these keys (case-insensitive) marks the
                                // object as a single record. Nested objects under it are then not
                                // searched.
                                string[] statikAnahtarlar = { "InvoiceId", "HeaderInvoiceNo", "HeaderNumber", "InvoiceNumber", "Number", "SupplierName", "HeaderAccountLTL", "AccountingCustomerParty", "VendorName", "LineDescription", "Description", "ItemDescription", "ProductName", "Quantity", "Amount", "VATAmount", "UnitPrice" };
                                bool isSingleInvoice = false;
                                foreach (var prop in elem.EnumerateObject())
                                {
                                    if (statikAnahtarlar.Any(a => a.Equals(prop.Name, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        isSingleInvoice = true;
                                        break;
                                    }
                                }

                                if (isSingleInvoice)
                                {
                                    string faturaNo = va.aff.h();
                                    // The first of five properties that exists supplies the
                                    // invoice number. A new GUID is used when none of them exists.
                                    if (elem.TryGetProperty(va.aff.op(), out var fNo) || elem.TryGetProperty(va.aff.oq(), out fNo) || elem.TryGetProperty(va.aff.or(), out fNo) || elem.TryGetProperty(va.aff.os(), out fNo) || elem.TryGetProperty(va.aff.ot(), out fNo))
                                        faturaNo = fNo.ToString() ?? Guid.NewGuid().ToString();
                                    else faturaNo = Guid.NewGuid().ToString();

                                    string tedarikci = va.aff.aU();
                                    if (elem.TryGetProperty(va.aff.ou(), out var ted) || elem.TryGetProperty(va.aff.ov(), out ted) || elem.TryGetProperty(va.aff.ow(), out ted) || elem.TryGetProperty(va.aff.ox(), out ted))
                                        tedarikci = ted.ToString() ?? va.aff.aU();

                                    JsonElement subSim;
                                    // This nested three-level path overrides any flat supplier
                                    // name found above.
                                    if (elem.TryGetProperty(va.aff.oy(), out var acp) && acp.TryGetProperty(va.aff.oz(), out var pname) && pname.TryGetProperty(va.aff.oA(), out subSim))
                                        tedarikci = subSim.ToString() ?? va.aff.aU();

                                    // Barcode and name come from the first property that exists in
                                    // each chain. A missing name becomes a prefix plus the
                                    // barcode.
                                    string barkod = elem.TryGetProperty(va.aff.oB(), out var bk1) ? bk1.ToString() :
                                                   elem.TryGetProperty(va.aff.oC(), out var bk2) ? bk2.ToString() :
                                                   elem.TryGetProperty(va.aff.oD(), out var bk3) ? bk3.ToString() :
                                                   elem.TryGetProperty(va.aff.oE(), out var bk4) ? bk4.ToString() : va.aff.h();

                                    string isim = elem.TryGetProperty(va.aff.oF(), out var is1) ? is1.ToString() :
                                                 elem.TryGetProperty(va.aff.oG(), out var is2) ? is2.ToString() :
                                                 elem.TryGetProperty(va.aff.oH(), out var is3) ? is3.ToString() :
                                                 elem.TryGetProperty(va.aff.oI(), out var is4) ? is4.ToString() :
                                                 elem.TryGetProperty(va.aff.oJ(), out var is5) ? is5.ToString() : va.aff.aO() + barkod;

                                    string miktarStr = elem.TryGetProperty(va.aff.oK(), out var mk1) ? mk1.ToString() :
                                                      elem.TryGetProperty(va.aff.oL(), out var mk2) ? mk2.ToString() :
                                                      elem.TryGetProperty(va.aff.oM(), out var mk3) ? mk3.ToString() :
                                                      elem.TryGetProperty(va.aff.oN(), out var mk4) ? mk4.ToString() : va.aff.sT();
                                    // Parsing uses invariant rules first. Only if that gives 0 is
                                    // the text parsed again with the current culture. Example:
                                    // "12.5" gives 12.5 on the first try.
                                    decimal.TryParse(miktarStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal mk);
                                    if (mk == 0) decimal.TryParse(miktarStr, out mk);

                                    string tutarStr = elem.TryGetProperty(va.aff.oO(), out var tt1) ? tt1.ToString() :
                                                     elem.TryGetProperty(va.aff.oP(), out var tt2) ? tt2.ToString() :
                                                     elem.TryGetProperty(va.aff.oQ(), out var tt3) ? tt3.ToString() : va.aff.sT();
                                    decimal.TryParse(tutarStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal tut);
                                    if (tut == 0) decimal.TryParse(tutarStr, out tut);

                                    // Every JSON record becomes its own invoice with exactly one
                                    // line, dated today.
                                    list.Add(new CekilenFaturaDto
                                    {
                                        FaturaNumarasi = faturaNo,
                                        Tarih = DateTime.Today.ToString(va.aff.oR()),
                                        Tedarikci = tedarikci,
                                        ToplamTutar = tut,
                                        Kalemler = new List<FaturaSatirDto>
                                        {
                                            new FaturaSatirDto
                                            {
                                                Barkod = barkod,
                                                UrunAdi = isim,
                                                Miktar = mk > 0 ? mk : 1,
                                                AlisFiyat = tut > 0 && mk > 0 ? Math.Round(tut / mk, 2) : 0
                                            }
                                        }
                                    });
                                    return true;
                                }

                                // Objects that are not records are searched through their nested
                                // objects and arrays. A match at any depth counts as found.
                                bool bulunduVarmi = false;
                                foreach (var prop in elem.EnumerateObject())
                                {
                                    if (prop.Value.ValueKind == JsonValueKind.Array || prop.Value.ValueKind == JsonValueKind.Object)
                                    {
                                        if (JsonIleFaturaOku(prop.Value)) bulunduVarmi = true;
                                    }
                                }
                                return bulunduVarmi;
                            }
                            return false;
                        }

                        // Only a successful JSON walk returns here. Otherwise the same response
                        // text is parsed as XML.
                        if (JsonIleFaturaOku(doc.RootElement))
                        {
                            return list;
                        }
                    }
                    catch { }

                    // Invalid XML throws here, and the outer catch then returns the list, which is
                    // usually still empty.
                    var xdoc = System.Xml.Linq.XDocument.Parse(yanit);

                    // Elements are matched by local name only, so namespace prefixes in the
                    // document do not matter.
                    var invoices = xdoc.Descendants().Where(x => x.Name.LocalName == va.aff.rz()).ToList();

                    // Without invoice elements of the first name, the first element with the
                    // alternative name is taken as the single invoice.
                    if (invoices.Count == 0)
                    {
                        var singleInv = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.TL());
                        if (singleInv != null) invoices.Add(singleInv);
                    }

                    // With still no invoice element, each field is taken from its first match
                    // anywhere in the document, giving one invoice with one line.
                    if (invoices.Count == 0)
                    {
                        var faturaNoLocal = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.FN() || x.Name.LocalName == va.aff.TK() || x.Name.LocalName == va.aff.TJ() || x.Name.LocalName == va.aff.TI() || x.Name.LocalName == va.aff.TH())?.Value ?? Guid.NewGuid().ToString();
                        string formatLocal = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.uP() || x.Name.LocalName == va.aff.uQ() || x.Name.LocalName == va.aff.uR() || x.Name.LocalName == va.aff.uS() || x.Name.LocalName == va.aff.uT() || x.Name.LocalName == va.aff.uU() || x.Name.LocalName == va.aff.uV() || x.Name.LocalName == va.aff.uW() || x.Name.LocalName == va.aff.uX() || x.Name.LocalName == va.aff.uY())?.Value ?? va.aff.uZ();
                        string tedarikciLocal = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.va() || x.Name.LocalName == va.aff.vb() || x.Name.LocalName == va.aff.vc() || x.Name.LocalName == va.aff.vd() || x.Name.LocalName == va.aff.ve())?.Value ?? va.aff.aU();
                        string tarihLocal = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.vf() || x.Name.LocalName == va.aff.vg() || x.Name.LocalName == va.aff.vh() || x.Name.LocalName == va.aff.vi())?.Value ?? DateTime.Today.ToString(va.aff.oR());

                        string barkodLocal = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.TQ() || x.Name.LocalName == va.aff.TP() || x.Name.LocalName == va.aff.TO() || x.Name.LocalName == va.aff.TN() || x.Name.LocalName == va.aff.TM() || x.Name.LocalName == va.aff.TL())?.Value ?? va.aff.h();
                        string isimLocal = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.vj() || x.Name.LocalName == va.aff.vk() || x.Name.LocalName == va.aff.vl() || x.Name.LocalName == va.aff.vm() || x.Name.LocalName == va.aff.vn())?.Value ?? barkodLocal;
                        string miktarLocalStr = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.vo() || x.Name.LocalName == va.aff.vp() || x.Name.LocalName == va.aff.vq() || x.Name.LocalName == va.aff.vr())?.Value ?? va.aff.sT();
                        string fiyatLocalStr = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.vs() || x.Name.LocalName == va.aff.vt() || x.Name.LocalName == va.aff.vu())?.Value ?? va.aff.sT();
                        string tutarLocalStr = xdoc.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.vv() || x.Name.LocalName == va.aff.vw() || x.Name.LocalName == va.aff.vx())?.Value ?? va.aff.sT();

                        decimal tutarLocal = 0, miktarLocalVal = 0, alisFiyatLocal = 0;
                        decimal.TryParse(tutarLocalStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out tutarLocal);
                        decimal.TryParse(miktarLocalStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out miktarLocalVal);
                        decimal.TryParse(fiyatLocalStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out alisFiyatLocal);
                        // Each value is parsed with invariant rules first, and parsed again with
                        // the current culture only if that gives 0.
                        if (tutarLocal == 0) decimal.TryParse(tutarLocalStr, out tutarLocal);
                        if (miktarLocalVal == 0) decimal.TryParse(miktarLocalStr, out miktarLocalVal);
                        if (alisFiyatLocal == 0) decimal.TryParse(fiyatLocalStr, out alisFiyatLocal);

                        list.Add(new CekilenFaturaDto
                        {
                            FaturaNumarasi = faturaNoLocal,
                            Tarih = tarihLocal,
                            Tedarikci = tedarikciLocal,
                            ToplamTutar = tutarLocal,
                            Kalemler = new List<FaturaSatirDto>
                            {
                                new FaturaSatirDto
                                {
                                    Barkod = barkodLocal,
                                    UrunAdi = isimLocal,
                                    Miktar = miktarLocalVal > 0 ? miktarLocalVal : 1,
                                    AlisFiyat = alisFiyatLocal > 0 ? alisFiyatLocal : (tutarLocal > 0 && miktarLocalVal > 0 ? Math.Round(tutarLocal / miktarLocalVal, 2) : 0)
                                }
                            }
                        });
                        return list;
                    }

                    // Every field of an invoice is searched among its own descendants, and the
                    // first match in document order is used.
                    foreach (var inv in invoices)
                    {
                        var invNoEl = inv.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.FN() || x.Name.LocalName == va.aff.TK() || x.Name.LocalName == va.aff.TJ() || x.Name.LocalName == va.aff.TI() || x.Name.LocalName == va.aff.TH() || x.Name.LocalName == va.aff.Id());
                        string invNo = invNoEl?.Value ?? Guid.NewGuid().ToString();

                        var supNameEl = inv.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.va() || x.Name.LocalName == va.aff.TG() || x.Name.LocalName == va.aff.TF() || x.Name.LocalName == va.aff.vd() || x.Name.LocalName == va.aff.ve());
                        string supName = supNameEl?.Value ?? va.aff.aU();

                        var dateEl = inv.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.TE() || x.Name.LocalName == va.aff.TD() || x.Name.LocalName == va.aff.TC() || x.Name.LocalName == va.aff.TB());
                        string dateVal = dateEl?.Value ?? DateTime.Today.ToString(va.aff.oR());

                        var totalEl = inv.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.TA() || x.Name.LocalName == va.aff.Tz() || x.Name.LocalName == va.aff.Ty() || x.Name.LocalName == va.aff.Tx());
                        string totalStr = totalEl?.Value ?? va.aff.sT();

                        decimal.TryParse(totalStr,
                            System.Globalization.NumberStyles.Any,
                            System.Globalization.CultureInfo.InvariantCulture,
                            out decimal totalVal);
                        // The total falls back to the current culture only when the invariant
                        // parse gives 0.
                        if (totalVal == 0) decimal.TryParse(totalStr, out totalVal);

                        // Every descendant with one of the five line names becomes a line,
                        // searched in document order.
                        var lines = inv.Descendants().Where(x => x.Name.LocalName == va.aff.Tw() || x.Name.LocalName == va.aff.Tv() || x.Name.LocalName == va.aff.Tu() || x.Name.LocalName == va.aff.Tt() || x.Name.LocalName == va.aff.Ts()).ToList();
                        var kalemler = new List<FaturaSatirDto>();

                        foreach (var line in lines)
                        {
                            var barcodeEl = line.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.TQ() || x.Name.LocalName == va.aff.TP() || x.Name.LocalName == va.aff.TO() || x.Name.LocalName == va.aff.TN() || x.Name.LocalName == va.aff.TM() || x.Name.LocalName == va.aff.TL());
                            string barkod = barcodeEl?.Value ?? va.aff.h();

                            var descEl = line.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.vj() || x.Name.LocalName == va.aff.vk() || x.Name.LocalName == va.aff.vl() || x.Name.LocalName == va.aff.vm() || x.Name.LocalName == va.aff.vn());
                            string isim = descEl?.Value ?? barkod;

                            var qtyEl = line.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.Tr() || x.Name.LocalName == va.aff.Tq() || x.Name.LocalName == va.aff.Tp() || x.Name.LocalName == va.aff.To());
                            string qtyStr = qtyEl?.Value ?? va.aff.sT();
                            decimal.TryParse(qtyStr,
                                System.Globalization.NumberStyles.Any,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out decimal qtyVal);
                            if (qtyVal == 0) decimal.TryParse(qtyStr, out qtyVal);

                            var lineExtEl = line.Descendants().FirstOrDefault(x => x.Name.LocalName == va.aff.Tn() || x.Name.LocalName == va.aff.Tm() || x.Name.LocalName == va.aff.Tl() || x.Name.LocalName == va.aff.Tk() || x.Name.LocalName == va.aff.Tj() || x.Name.LocalName == va.aff.Ti());
                            string priceStr = lineExtEl?.Value ?? va.aff.sT();
                            decimal.TryParse(priceStr,
                                System.Globalization.NumberStyles.Any,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out decimal priceVal);
                            if (priceVal == 0) decimal.TryParse(priceStr, out priceVal);

                            // The line amount is divided by the quantity to get a unit cost.
                            // Example: 99.90 for 3 gives 33.30. A quantity of 0 gives 0 and is
                            // stored as quantity 1.
                            decimal birimFiyat = qtyVal > 0 ? Math.Round(priceVal / qtyVal, 2) : 0;

                            kalemler.Add(new FaturaSatirDto
                            {
                                Barkod = barkod,
                                UrunAdi = isim,
                                Miktar = qtyVal > 0 ? qtyVal : 1,
                                AlisFiyat = birimFiyat
                            });
                        }

                        // An invoice without any lines still yields one line, keyed by the invoice
                        // number, with quantity 1 at the invoice total.
                        if (kalemler.Count == 0)
                        {
                            kalemler.Add(new FaturaSatirDto
                            {
                                Barkod = invNo,
                                UrunAdi = va.aff.Hv() + invNo + va.aff.VD(),
                                Miktar = 1,
                                AlisFiyat = totalVal
                            });
                        }

                        // The invoices are added in document order, and that order is the index
                        // stored in the list dialog's hidden column.
                        list.Add(new CekilenFaturaDto
                        {
                            FaturaNumarasi = invNo,
                            Tarih = dateVal,
                            Tedarikci = supName,
                            ToplamTutar = totalVal,
                            Kalemler = kalemler
                        });
                    }
                }
                catch
                {
                }

                // Reached after the XML path or after any swallowed exception.
                return list;
            }
        }
    }
}

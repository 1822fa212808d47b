/*
 * Provides three stock tools for the point of sale: sending raw bytes to a Windows printer through
 * the spooler, moving stock from the warehouse figure to the shop figure of one product, and a
 * count session that writes counted amounts back to stock. The two dialogs build their controls in
 * their constructors and wire them with local functions and lambdas that share captured local
 * variables, so all the state lives in those locals rather than in fields. Both dialogs read and
 * change products in MarketVeritabani.Veri.Urunler directly. They call MarketVeritabani.Kaydet to
 * persist and LogEkle to log, and then close with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Wraps the winspool spooler calls needed to hand a byte block to a printer as one raw
        /// job. SetLastError is set on each import, so after a false return the Win32 reason can be
        /// read with Marshal.GetLastWin32Error.
        /// </summary>
        public static class RawPrinterHelper
        {
            [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool ClosePrinter(IntPtr hPrinter);
            [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] ref DOCINFO di);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool EndDocPrinter(IntPtr hPrinter);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool StartPagePrinter(IntPtr hPrinter);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool EndPagePrinter(IntPtr hPrinter);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

            /// <summary>
            /// Sequential Unicode layout matching the level-1 document info the spooler expects:
            /// document name, output file and data type, in this order. Reordering the fields would
            /// break the marshalled structure.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct DOCINFO
            {
                [MarshalAs(UnmanagedType.LPWStr)] public string pDocName;
                [MarshalAs(UnmanagedType.LPWStr)] public string pOutputFile;
                /// <summary>
                /// Set to RAW in SendBytesToPrinter, so the spooler passes the bytes to the printer
                /// without rendering them.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)] public string pDataType;
            }

            /// <summary>
            /// Runs open, start document, start page, write, end page, end document and close as
            /// nested steps. Each End or Close is reached only when its matching Open or Start
            /// succeeded. The result is true only when WritePrinter itself returned true; any
            /// earlier failure leaves it false.
            /// </summary>
            public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, int dwCount)
            {
                IntPtr hPrinter = IntPtr.Zero;
                DOCINFO di = new DOCINFO();
                bool success = false;
                di.pDocName = "SafeGuard Klasik"; di.pDataType = "RAW";
                // The printer name is Unicode-normalized before lookup, and the document info
                // passed next is level 1, matching the DOCINFO layout above.
                if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
                {
                    if (StartDocPrinter(hPrinter, 1, ref di))
                    {
                        if (StartPagePrinter(hPrinter))
                        {
                            int written = 0;
                            // Only WritePrinter's return value decides success; the written count
                            // is not compared with dwCount.
                            success = WritePrinter(hPrinter, pBytes, dwCount, out written);
                            EndPagePrinter(hPrinter);
                        }
                        EndDocPrinter(hPrinter);
                    }
                    ClosePrinter(hPrinter);
                }
                return success;
            }

            /// <summary>
            /// Copies the first nLength bytes of data into unmanaged memory so the pointer overload
            /// can pass them to WritePrinter. The buffer is freed after the send returns, so data
            /// must hold at least nLength bytes.
            /// </summary>
            public static bool SendBytesToPrinter(string szPrinterName, byte[] data, int nLength)
            {
                IntPtr pUnmanagedBytes = Marshal.AllocHGlobal(nLength);
                Marshal.Copy(data, 0, pUnmanagedBytes, nLength);
                bool bSuccess = SendBytesToPrinter(szPrinterName, pUnmanagedBytes, nLength);
                Marshal.FreeHGlobal(pUnmanagedBytes);
                return bSuccess;
            }
        }

        /// <summary>
        /// Dialog for moving stock of one product from DepoStok to StokMiktari, with a search grid
        /// to pick the product. The optional argument preselects a product.
        /// </summary>
        public class DepoTransferForm : MarketDialogBase
        {
            public DepoTransferForm(MarketUrun baslangicUrunu = null)
            {
                Kur("📦 Market ↔ Stok Transferi (Depo)", "📦 Mal Kabulleri · Stok Transferi", 640, 470, RenkTeal);
                // The currently chosen product, shared by the grid handlers, the info label and
                // the transfer button; null means nothing is chosen and the button does nothing.
                MarketUrun secili = baslangicUrunu;

                TextBox txtAra = new TextBox { PlaceholderText = "🔎 Ürün ara / Barkod...", Location = new Point(20, 12), Width = 595, Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
                DataGridView dgv = ModernGrid(); dgv.Dock = DockStyle.None; dgv.Location = new Point(20, 48); dgv.Size = new Size(595, 175);
                dgv.RowTemplate.Height = 30; dgv.ColumnHeadersHeight = 32;
                dgv.Columns.Add("ID", "ID"); dgv.Columns["ID"].FillWeight = 35;
                dgv.Columns.Add("Barkod", "Barkod"); dgv.Columns["Barkod"].FillWeight = 85;
                dgv.Columns.Add("Urun", "Ürün"); dgv.Columns["Urun"].FillWeight = 165;
                dgv.Columns.Add("Magaza", "Mağaza"); dgv.Columns["Magaza"].FillWeight = 75;
                dgv.Columns.Add("Depo", "Depo"); dgv.Columns["Depo"].FillWeight = 75;
                Label lblBilgi = new Label { Text = "Seçili: -", Location = new Point(20, 232), Size = new Size(595, 24), Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = RenkAktifTab };
                Label lblMik = new Label { Text = "⬇ Depodan Markete Aktarılacak Miktar:", Location = new Point(20, 264), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
                TextBox txtMiktar = new TextBox { Text = "1", Location = new Point(20, 286), Width = 220, Font = new Font("Segoe UI", 13f, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = RenkYesil };

                PnlGovde.Controls.AddRange(new Control[] { txtAra, dgv, lblBilgi, lblMik, txtMiktar });

                // Refreshes the label from the selected product's current shop and warehouse
                // amounts. It does nothing when no product is selected.
                void StokuGuncelle() { if (secili == null) return; lblBilgi.Text = $"Seçili: {secili.UrunAdi} | Mağaza: {secili.StokMiktari:0.##} {secili.Birim} | Depo: {secili.DepoStok:0.##} {secili.Birim}"; }
                // Rebuilds the grid from products whose name or barcode contains the search text,
                // ignoring case, capped at 80 rows; an empty search lists the first 80 products.
                // When the grid has rows, secili is set to the first listed product, replacing any
                // earlier choice.
                void Listele()
                {
                    dgv.Rows.Clear();
                    string q = txtAra.Text.Trim();
                    var kay = MarketVeritabani.Veri.Urunler.Where(u => string.IsNullOrEmpty(q) || u.UrunAdi.Contains(q, StringComparison.OrdinalIgnoreCase) || u.Barkod.Contains(q, StringComparison.OrdinalIgnoreCase)).Take(80).ToList();
                    foreach (var k in kay)
                    {
                        int r = dgv.Rows.Add(k.ID, k.Barkod, k.UrunAdi, $"{k.StokMiktari:0.##} {k.Birim}", $"{k.DepoStok:0.##} {k.Birim}");
                        // The warehouse cell is teal when stock is above zero, otherwise red; zero
                        // and negative amounts are both red.
                        dgv.Rows[r].Cells["Depo"].Style.ForeColor = k.DepoStok > 0 ? RenkTeal : RenkKirmizi;
                    }
                    if (dgv.Rows.Count > 0) { int id = Convert.ToInt32(dgv.Rows[0].Cells["ID"].Value); secili = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id); StokuGuncelle(); }
                }
                // The ID column of the selected row is used to look the product up again in the
                // database list, so secili always points at the live object the transfer will
                // modify.
                dgv.SelectionChanged += (s, e) => { if (dgv.SelectedRows.Count == 0) return; int id = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value); secili = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id); StokuGuncelle(); };
                txtAra.TextChanged += (s, e) => Listele();
                if (baslangicUrunu != null) { secili = baslangicUrunu; }
                // Listele and the grid's first showing select the first row, so the preselected
                // product's row is made current once the window is shown.
                Listele();
                Shown += (s, e) => { foreach (DataGridViewRow r in dgv.Rows) if (Convert.ToInt32(r.Cells["ID"].Value) == baslangicUrunu?.ID) dgv.CurrentCell = r.Cells["ID"]; };
                StokuGuncelle();

                Button btnAl = AltButonlar("⬆ AKTAR (DEPODAN → MARKETE)", 0, RenkYesil);
                // Pressing Enter in the dialog triggers the transfer.
                this.AcceptButton = btnAl;
                btnAl.Click += (s, e) => {
                    if (secili == null) return;
                    // Amount parsed by the database helper; anything that comes back not above
                    // zero is rejected below.
                    decimal m = MarketVeritabani.GuvenliTutarOku(txtMiktar.Text);
                    if (m <= 0) { MessageBox.Show("Geçerli miktar girin.", "Eksik", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    // The transfer must not take the warehouse below zero: with DepoStok 3 and an
                    // amount of 4 it stops here and nothing changes.
                    if (secili.DepoStok < m) { MessageBox.Show($"Depoda yeterli stok yok!\n\nMevcut Depo: {secili.DepoStok:0.##} {secili.Birim}", "Stok Yetersiz", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    // Example: DepoStok 10 and StokMiktari 3 with an amount of 4 give DepoStok 6
                    // and StokMiktari 7. The total stays the same, and both sides change before
                    // Kaydet persists them.
                    secili.DepoStok -= m;
                    secili.StokMiktari += m;
                    MarketVeritabani.Kaydet();
                    string md = "DEPO";
                    MarketVeritabani.LogEkle(md, $"DEPO TRANSFERI | {secili.Barkod} - {secili.UrunAdi} | Aktarilan: {m:0.##} {secili.Birim}", "MARKET KASA");
                    MessageBox.Show($"✔ {m:0.##} {secili.Birim} miktarındaki stok DEPODAN MAĞAZAYA aktarıldı!\nÜrün: {secili.UrunAdi}", "Transfer Başarılı", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    DialogResult = DialogResult.OK; Close();
                };
            }
        }

        public partial class StokSayimForm : MarketDialogBase
        {
            /// <summary>
            /// One basket row: the product, its stock at the chosen location when it was added, and
            /// the counted amount the user enters.
            /// </summary>
            private sealed class SayimSatiri
            {
                public MarketUrun Urun { get; set; }
                public decimal SistemStok { get; set; }
                public decimal SayilanStok { get; set; }
                /// <summary>
                /// Positive means more was counted than the system holds, negative means less.
                /// </summary>
                public decimal Fark => SayilanStok - SistemStok;
                /// <summary>
                /// Cost effect at purchase price, rounded to two places. Example: counted 8 against
                /// a system amount of 10 at a price of 12.50 gives -2 × 12.50 = -25.00.
                /// </summary>
                public decimal MaliyetFarki => Math.Round(Fark * Urun.AlisFiyati, 2);
            }

            /// <summary>
            /// Prefixes positive differences with a green marker and a plus sign. Negatives keep
            /// the minus sign from the format, and zero shows a neutral marker.
            /// </summary>
            private static string FarkiBicimle(decimal fark)
            {
                if (fark > 0) return $"🟢 +{fark:0.##}";
                if (fark < 0) return $"{fark:0.##}";
                return "⚪ 0";
            }

            /// <summary>
            /// Same sign rules as FarkiBicimle, but always with two decimals and the lira sign.
            /// </summary>
            private static string TutariBicimle(decimal tutar)
            {
                if (tutar > 0) return $"🟢 +{tutar:0.00}₺";
                if (tutar < 0) return $"{tutar:0.00}₺";
                return "⚪ 0.00₺";
            }

            /// <summary>
            /// Count session dialog. Products are added by scanning or by typing a name, counted
            /// amounts are edited per row, and on saving every row's counted amount is written to
            /// the chosen location.
            /// </summary>
            public StokSayimForm()
            {
                Kur("✅ Envanter / Stok Sayım Seti", "✔ Sayım Modülü", 1060, 650, RenkAktifTab);
                // Basket keyed by product ID, so scanning the same product again reuses its
                // existing row instead of adding a second one.
                var satirlari = new Dictionary<int, SayimSatiri>();
                // ID of the row being edited; null or an ID that is not in the basket both mean no
                // selection.
                int? aktifSeciliId = null;

                // ── ÜST PANEL: Yer seçimi + Barkod/Arama + Sıfırla ──
                Panel pnlUst = new Panel { Dock = DockStyle.Top, Height = 46, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(4, 6, 4, 6) };
                // Index 0 counts the shop shelf (StokMiktari) and index 1 counts the warehouse
                // (DepoStok); DepoModu relies on this order.
                ComboBox cmbYer = new ComboBox { Location = new Point(4, 7), Width = 155, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) };
                cmbYer.Items.AddRange(new object[] { "Mağaza (Market Rafı)", "Depo (Arka Stok)" });
                cmbYer.SelectedIndex = 0;

                TextBox txtBarkod = new TextBox { PlaceholderText = "Barkod okut veya Ürün Adı yaz + Enter (Sepete Ekle)", Location = new Point(169, 6), Width = 340, Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
                CheckBox chkSifirla = new CheckBox { Text = "Sepetteki Tüm Ürünleri Önce Sıfırla", Location = new Point(522, 10), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold) };

                pnlUst.Controls.AddRange(new Control[] { cmbYer, txtBarkod, chkSifirla });

                // ── ALT PANEL: Seçili ürün düzenleme kutusu ──
                Panel pnlDuzenle = new Panel { Dock = DockStyle.Bottom, Height = 50, BackColor = RenkArkaPlan, Padding = new Padding(4, 8, 4, 8) };
                Label lblSeciliUrun = new Label { Text = "Satır Seçilmedi (Sepetten bir satır tıklayın)", Location = new Point(6, 14), Size = new Size(345, 22), Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = RenkYaziKoyu };
                Label lblSayilan = new Label { Text = "Sayılan Adet:", Location = new Point(358, 14), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = RenkYaziKoyu };
                TextBox txtSayilanAdet = new TextBox { Location = new Point(450, 10), Size = new Size(115, 28), Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), BackColor = Color.White, ForeColor = Color.FromArgb(21, 128, 61) };
                Button btnDuzelt = new Button { Text = "✔ Düzenle", Location = new Point(575, 9), Size = new Size(105, 30), BackColor = RenkAktifTab, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand }; btnDuzelt.FlatAppearance.BorderSize = 0;
                Button btnSil = new Button { Text = "✖ Satırı Sil", Location = new Point(688, 9), Size = new Size(115, 30), BackColor = RenkKirmizi, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand }; btnSil.FlatAppearance.BorderSize = 0;
                pnlDuzenle.Controls.AddRange(new Control[] { lblSeciliUrun, lblSayilan, txtSayilanAdet, btnDuzelt, btnSil });
                txtSayilanAdet.BringToFront();

                // ── ORTA BÖLÜM: Sayım Sepeti (ListView) ──
                ListView lv = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, GridLines = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = RenkYaziKoyu, BackColor = Color.White, BorderStyle = BorderStyle.None };
                lv.Columns.Add("Barkod", 125);
                lv.Columns.Add("Ürün Adı", 285);
                lv.Columns.Add("Sistem Stoklu", 115, HorizontalAlignment.Left);
                lv.Columns.Add("Sayılan Gerçek", 120, HorizontalAlignment.Left);
                lv.Columns.Add("Stok Farkı", 100, HorizontalAlignment.Left);
                lv.Columns.Add("Maliyet Etkisi", 160, HorizontalAlignment.Left);

                bool DepoModu() => cmbYer.SelectedIndex == 1;
                // Reads the stock figure for the location currently chosen in the combo box.
                decimal SistemStok(MarketUrun u) => DepoModu() ? u.DepoStok : u.StokMiktari;

                // Shows the selected row in the bottom label. When kutuyaDaYaz is true it also
                // loads that row's counted amount into the edit box, or 1 when nothing is
                // selected.
                void SeciliGosterKutuyaDa(bool kutuyaDaYaz = false)
                {
                    if (aktifSeciliId.HasValue && satirlari.TryGetValue(aktifSeciliId.Value, out var satir))
                    {
                        lblSeciliUrun.Text = "📦 " + satir.Urun.Barkod + " | " + satir.Urun.UrunAdi;
                        if (kutuyaDaYaz) txtSayilanAdet.Text = satir.SayilanStok.ToString("0.##");
                    }
                    else
                    {
                        lblSeciliUrun.Text = "Satır Seçilmedi (Sepetten bir satır tıklayın)";
                        if (kutuyaDaYaz) txtSayilanAdet.Text = "1";
                    }
                }

                // Rebuilds the list from the basket with the highest product ID first. It
                // reselects the row matching aktifSeciliId, and the updates are batched between
                // BeginUpdate and EndUpdate.
                void SepetiYenile()
                {
                    lv.BeginUpdate();
                    lv.Items.Clear();
                    var sirali = satirlari.Values.OrderByDescending(x => x.Urun.ID);
                    foreach (var s in sirali)
                    {
                        // The Tag carries the product ID, which the list's selection handler casts
                        // back to int. Turning off item styles lets the difference and cost cells
                        // have their own colours.
                        var li = new ListViewItem(s.Urun.Barkod) { Tag = s.Urun.ID, UseItemStyleForSubItems = false };
                        li.SubItems.Add(s.Urun.UrunAdi);
                        li.SubItems.Add($"{s.SistemStok:0.##}");
                        li.SubItems.Add($"{s.SayilanStok:0.##}");
                        var ciFark = li.SubItems.Add(FarkiBicimle(s.Fark));
                        ciFark.ForeColor = s.Fark < 0 ? RenkKirmizi : (s.Fark > 0 ? RenkYesil : RenkYaziKoyu);
                        var ciEtki = li.SubItems.Add(TutariBicimle(s.MaliyetFarki));
                        ciEtki.ForeColor = s.MaliyetFarki < 0 ? RenkKirmizi : (s.MaliyetFarki > 0 ? RenkYesil : RenkYaziKoyu);
                        if (aktifSeciliId.HasValue && s.Urun.ID == aktifSeciliId.Value)
                        {
                            li.Selected = true; li.Focused = true;
                        }
                        lv.Items.Add(li);
                    }
                    lv.EndUpdate();
                    lv.Invalidate();
                }

                // On a switch, rows already in the basket reload their system and counted amounts
                // from the newly chosen location.
                cmbYer.SelectedIndexChanged += (s, e) => { foreach (var r in satirlari.Values) { r.SistemStok = SistemStok(r.Urun); r.SayilanStok = r.SistemStok; } SepetiYenile(); SeciliGosterKutuyaDa(true); };

                txtBarkod.KeyDown += (s, e) => {
                    if (e.KeyCode != Keys.Enter) return;
                    e.SuppressKeyPress = true;
                    var q = txtBarkod.Text.Trim();
                    if (string.IsNullOrWhiteSpace(q)) return;
                    // An exact barcode match wins; otherwise the first product whose name contains
                    // the text, ignoring case, is taken.
                    var urun = MarketVeritabani.Veri.Urunler.FirstOrDefault(u => u.Barkod == q) ?? MarketVeritabani.Veri.Urunler.FirstOrDefault(u => u.UrunAdi.Contains(q, StringComparison.OrdinalIgnoreCase));
                    // The not-found message is reset after one second, and the reset is marshalled
                    // back to the UI thread through BeginInvoke because the continuation runs off
                    // it.
                    if (urun == null) { lblSeciliUrun.Text = "⚠ Ürün Bulunamadı!"; Task.Delay(1000).ContinueWith(_ => BeginInvoke(new Action(() => SeciliGosterKutuyaDa(false)))); return; }

                    if (!satirlari.TryGetValue(urun.ID, out var satir))
                    {
                        // A new row starts with the counted amount equal to the system amount, so
                        // its difference and cost effect are zero until the user edits it.
                        satir = new SayimSatiri { Urun = urun, SistemStok = SistemStok(urun), SayilanStok = SistemStok(urun) };
                        satirlari[urun.ID] = satir;
                    }
                    aktifSeciliId = urun.ID;
                    // The box is cleared and keeps focus so the next scan can follow at once.
                    txtBarkod.Text = ""; txtBarkod.Focus();
                    SepetiYenile(); SeciliGosterKutuyaDa(true);
                    // Overrides the label text just written by SeciliGosterKutuyaDa with a
                    // confirmation, while the edit box keeps the loaded amount.
                    lblSeciliUrun.Text = $"✔ {urun.UrunAdi} sepete eklendi!";
                };

                lv.SelectedIndexChanged += (s, e) => {
                    if (lv.SelectedItems.Count == 0) return;
                    aktifSeciliId = (int)lv.SelectedItems[0].Tag;
                    SeciliGosterKutuyaDa(true);
                };

                btnDuzelt.Click += (s, e) => {
                    if (!aktifSeciliId.HasValue || !satirlari.TryGetValue(aktifSeciliId.Value, out var satir)) return;
                    // A comma is turned into a dot before parsing with the invariant culture, so a
                    // comma is always read as the decimal point: "12,5" becomes 12.5 and "1,250"
                    // becomes 1.25. Negative values are rejected, while zero is allowed.
                    if (!decimal.TryParse(txtSayilanAdet.Text.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal yeni) || yeni < 0)
                    { MessageBox.Show("Geçerli sayılan adet girin.", "Eksik", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    satir.SayilanStok = yeni;
                    SepetiYenile(); SeciliGosterKutuyaDa(true);
                };

                btnSil.Click += (s, e) => {
                    if (!aktifSeciliId.HasValue) return;
                    satirlari.Remove(aktifSeciliId.Value);
                    // After removing a row, the highest remaining product ID becomes the
                    // selection. When the basket is empty the ID becomes 0, which matches no
                    // entry, so the label shows no selection and the box shows 1.
                    aktifSeciliId = (satirlari.Count > 0) ? satirlari.Keys.OrderByDescending(k => k).FirstOrDefault() : 0;
                    SepetiYenile(); SeciliGosterKutuyaDa(true);
                };

                Button btnKaydet = AltButonlar("💾 SAYIMI PROTOKOLE İŞLE & KAYDET", 0, RenkYesil);
                btnKaydet.Click += (s, e) => {
                    // The list always mirrors the basket, so an empty list means nothing was
                    // counted.
                    if (lv.Items.Count == 0) { MessageBox.Show("Sayım sepeti boş. İşlem yapılamadı.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    bool depo = DepoModu();
                    string yer = depo ? "Depo" : "Mağaza";
                    string msg = $"⚠ DİKKAT\n\nŞu an '{yer}' envanteri için sayılan mevcut miktarlar sisteme işlenecektir.\n";
                    if (chkSifirla.Checked) msg += $"Kutu işaretlendiği için önce listedeki ürünler 0'lanacak, ardından sayılanlar yazılacaktır.\n";
                    msg += $"\nDevam edilsin mi?";
                    if (MessageBox.Show(msg, "Onayla", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

                    // This zeroes the chosen location for every product in the database with a
                    // non-zero amount, not only the basket rows; the loop below then writes the
                    // counted amounts over it.
                    if (chkSifirla.Checked)
                    {
                        var hepsi = depo ? MarketVeritabani.Veri.Urunler.Where(u => u.DepoStok != 0).ToList() : MarketVeritabani.Veri.Urunler.Where(u => u.StokMiktari != 0).ToList();
                        foreach (var u in hepsi) { if (depo) u.DepoStok = 0; else u.StokMiktari = 0; }
                    }
                    // Each counted amount replaces the location's stock outright. Rows whose
                    // product no longer exists in the database are skipped.
                    foreach (var kv in satirlari)
                    {
                        var u = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == kv.Key);
                        if (u != null) { if (depo) u.DepoStok = kv.Value.SayilanStok; else u.StokMiktari = kv.Value.SayilanStok; }
                    }
                    // Saved once, after both the zeroing and the overwrite have been applied.
                    MarketVeritabani.Kaydet();
                    MarketVeritabani.LogEkle(MarketVeritabani.LokalBugunTarihi(), $"STOK SAYIMI | Hedef Konum: {yer} | Listedeki Farklı Ürün: {satirlari.Count}", "MARKET KASA");
                    MessageBox.Show($"✔ Fiziksel Stok Sayımı Muhasebe Sistemine Başarıyla İşlendi!\nYeni Kayıtlar Veritabanına Yazıldı.", "Stoklar Güncellendi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    DialogResult = DialogResult.OK; Close();
                };

                // The Fill list is added first so that docking lays out the top and bottom panels
                // before it, and the list takes only the space between them.
                PnlGovde.Controls.Add(lv);
                PnlGovde.Controls.Add(pnlDuzenle);
                PnlGovde.Controls.Add(pnlUst);
                // Focus goes to the barcode box once the dialog is visible, so the first scan
                // lands there.
                this.Shown += (s, e) => txtBarkod.Focus();
            }
        }
    }
}

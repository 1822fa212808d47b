// Form1.EFaturaCekme.cs'ten taşındı: e-fatura seçicilerinin ikinci kopyaları (Form1.EFaturaPenceresi.cs'tekiler kullanılır); derlemeye girmez.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
    public partial class EFaturaEntegrasyonForm : MarketDialogBase
    {
        /// <summary>
        /// Shows a modal dialog with one checkbox row per line item of the invoice and returns the
        /// items that were ticked when the add button was pressed. Closing the window any other way
        /// returns an empty list, not null.
        /// </summary>
        private static List<FaturaSatirDto> FaturaDetayKalemSecPenceresiAc(CekilenFaturaDto fatura)
        {
            // Filled only by the add button's handler below. The method returns this list after
            // ShowDialog comes back.
            var sonuc = new List<FaturaSatirDto>();
            Form detayFrm = new Form { Text = $"📄 Fatura Detayı — {fatura.FaturaNo} | {fatura.GonderenUnvan}", ClientSize = new Size(980, 560), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, BackColor = Color.White };

            // The finally block disposes the dialog after it closes, because closing a form shown
            // with ShowDialog does not dispose it.
            try
            {
                Panel pTop = new Panel { Dock = DockStyle.Top, Height = 42, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(14, 10, 14, 6) };
                Label lbl = new Label { Text = $"Gönderen / Müşteri: {fatura.GonderenUnvan}   |   VKN: {fatura.GonderenVkn}   |   Tarih: {fatura.Tarih}", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = RenkKoyuBar };
                pTop.Controls.Add(lbl);

                Panel pBottom = new Panel { Dock = DockStyle.Bottom, Height = 62, BackColor = Color.FromArgb(241, 245, 249), Padding = new Padding(14, 10, 14, 10) };
                Button btnHepsiniSec = new Button { Text = "Tümünü Seç", Location = new Point(14, 11), Size = new Size(120, 40), BackColor = Color.FromArgb(71, 85, 105), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
                btnHepsiniSec.FlatAppearance.BorderSize = 0;
                Button btnHepsiniKaldir = new Button { Text = "Seçimi Kaldır", Location = new Point(142, 11), Size = new Size(120, 40), BackColor = Color.FromArgb(148, 163, 184), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
                btnHepsiniKaldir.FlatAppearance.BorderSize = 0;
                Button btnGeriDon = new Button { Text = "✅ Seçilen Kalemleri Ana Tabloya Ekle", Dock = DockStyle.Right, Width = 290, BackColor = RenkYesil, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold), Cursor = Cursors.Hand };
                btnGeriDon.FlatAppearance.BorderSize = 0;

                pBottom.Controls.Add(btnGeriDon);
                pBottom.Controls.Add(btnHepsiniKaldir);
                pBottom.Controls.Add(btnHepsiniSec);

                // Row index i is mapped straight to fatura.Kalemler[i] when the selection is read
                // back, so the grid rows must stay in the order they are added below.
                DataGridView dgvKalem = ModernGrid();
                dgvKalem.Dock = DockStyle.Fill;
                dgvKalem.MultiSelect = true;
                dgvKalem.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                var chkCol = new DataGridViewCheckBoxColumn { Name = "Sec", HeaderText = "Ekle", FillWeight = 45 };
                dgvKalem.Columns.Add(chkCol);
                dgvKalem.Columns.Add("Barkod", "Barkod / Kod"); dgvKalem.Columns["Barkod"].FillWeight = 115;
                dgvKalem.Columns.Add("UrunAdi", "Ürün / Kalem Adı"); dgvKalem.Columns["UrunAdi"].FillWeight = 260;
                dgvKalem.Columns.Add("Miktar", "Miktar"); dgvKalem.Columns["Miktar"].FillWeight = 70;
                dgvKalem.Columns.Add("AlisFiyat", "Alış (₺)"); dgvKalem.Columns["AlisFiyat"].FillWeight = 85;
                dgvKalem.Columns.Add("Tutar", "Satır Tutarı"); dgvKalem.Columns["Tutar"].FillWeight = 90;

                // Adds rows in the same order as Kalemler. The add button depends on this order;
                // sorting or removing rows would return the wrong items.
                foreach (var k in fatura.Kalemler)
                {
                    // A line with a blank barcode whose name is exactly KDV (in any case), or
                    // contains the full tax name, counts as tax and starts unticked. For example,
                    // an empty barcode with the name "kdv" gives an unchecked row, while every
                    // other line starts checked.
                    bool isKdv = string.IsNullOrWhiteSpace(k.Barkod) && (k.UrunAdi.Equals("KDV", StringComparison.OrdinalIgnoreCase) || k.UrunAdi.Contains("KATMA DEĞER VERGİSİ", StringComparison.OrdinalIgnoreCase));
                    // The quantity shows at most two decimals. The row amount is quantity times
                    // purchase price, so 3 × 12.50 shows 37.50 ₺.
                    dgvKalem.Rows.Add(!isKdv, k.Barkod, k.UrunAdi, k.Miktar.ToString("0.##"), $"{k.AlisFiyat:N2}", $"{(k.Miktar * k.AlisFiyat):N2} ₺");
                }

                // A click anywhere in the Sec column flips the stored value in code. A null value
                // counts as false, so the first click on an unset cell ticks it.
                dgvKalem.CellClick += (s2, e2) =>
                {
                    if (e2.RowIndex >= 0 && dgvKalem.Columns[e2.ColumnIndex].Name == "Sec")
                    {
                        bool current = Convert.ToBoolean(dgvKalem.Rows[e2.RowIndex].Cells["Sec"].Value ?? false);
                        dgvKalem.Rows[e2.RowIndex].Cells["Sec"].Value = !current;
                    }
                };
                btnHepsiniSec.Click += (s2, e2) => { foreach (DataGridViewRow row in dgvKalem.Rows) row.Cells["Sec"].Value = true; };
                btnHepsiniKaldir.Click += (s2, e2) => { foreach (DataGridViewRow row in dgvKalem.Rows) row.Cells["Sec"].Value = false; };
                // Copies the Kalemler entry for each ticked row, in row order, and then closes. If
                // nothing is ticked, the dialog still closes and the result is empty.
                btnGeriDon.Click += (s2, e2) => { for (int i = 0; i < dgvKalem.Rows.Count; i++) { if (Convert.ToBoolean(dgvKalem.Rows[i].Cells["Sec"].Value ?? false)) sonuc.Add(fatura.Kalemler[i]); } detayFrm.Close(); };

                // The Fill grid is added before the two docked panels so that the panels take the
                // top and bottom edges and the grid fills the space between them.
                detayFrm.Controls.Add(dgvKalem);
                detayFrm.Controls.Add(pBottom);
                detayFrm.Controls.Add(pTop);
                // Blocks until the dialog closes, so sonuc already holds the chosen items when it
                // is returned.
                detayFrm.ShowDialog();
                return sonuc;
            }
            finally
            {
                detayFrm?.Dispose();
            }
        }

        /// <summary>
        /// Lists fetched invoices in a modal dialog. Opening an invoice runs
        /// FaturaDetayKalemSecPenceresiAc; the first non-empty selection closes the list and is
        /// returned. Cancelling or closing the window returns an empty list.
        /// </summary>
        private static List<FaturaSatirDto> CekilenFaturaSecVeDetayAc(List<CekilenFaturaDto> faturalar)
        {
            // The lambdas below capture this local. Cancel points it at a new empty list, and the
            // return statement reads whatever list it refers to at that moment.
            var tumEklenenler = new List<FaturaSatirDto>();
            Form listeFrm = new Form { Text = "📥 Gelen e-Faturalar — Fatura / Müşteri Seçimi", ClientSize = new Size(980, 560), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, BackColor = Color.White };

            try
            {
                Panel pTop = new Panel { Dock = DockStyle.Top, Height = 42, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(14, 10, 14, 6) };
                Label lbl = new Label { Text = $"Toplam {faturalar.Count} fatura bulundu. İçeriğini görmek için faturaya ÇİFT TIKLAYIN veya seçip sağ alttaki 'Fatura Detayını Aç' butonuna basın:", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold), ForeColor = RenkKoyuBar };
                pTop.Controls.Add(lbl);

                Panel pBottom = new Panel { Dock = DockStyle.Bottom, Height = 62, BackColor = Color.FromArgb(241, 245, 249), Padding = new Padding(14, 10, 14, 10) };
                Button btnDetayAc = new Button { Text = "🔍 Fatura Detayını Aç & Ürün Seç", Dock = DockStyle.Right, Width = 290, BackColor = RenkAktifTab, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), Cursor = Cursors.Hand };
                btnDetayAc.FlatAppearance.BorderSize = 0;
                Button btnKapat = new Button { Text = "✖ Vazgeç", Dock = DockStyle.Left, Width = 130, BackColor = Color.FromArgb(100, 116, 139), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Cursor = Cursors.Hand };
                btnKapat.FlatAppearance.BorderSize = 0;
                btnKapat.Click += (s, ev) => { tumEklenenler = new(); listeFrm.Close(); };
                pBottom.Controls.Add(btnDetayAc);
                pBottom.Controls.Add(btnKapat);

                DataGridView dgv = ModernGrid();
                dgv.Dock = DockStyle.Fill;
                // This hidden column keeps each row's position in faturalar. DetayAc looks the
                // invoice up through this value rather than through the row index.
                dgv.Columns.Add("Index", "No");
                dgv.Columns["Index"].Visible = false;
                dgv.Columns.Add("FaturaNo", "Fatura No"); dgv.Columns["FaturaNo"].FillWeight = 120;
                dgv.Columns.Add("Tarih", "Tarih"); dgv.Columns["Tarih"].FillWeight = 85;
                dgv.Columns.Add("Gonderen", "Gönderen / Müşteri Ünvanı"); dgv.Columns["Gonderen"].FillWeight = 240;
                dgv.Columns.Add("Vkn", "VKN / TCKN"); dgv.Columns["Vkn"].FillWeight = 95;
                dgv.Columns.Add("KalemAdet", "Kalem"); dgv.Columns["KalemAdet"].FillWeight = 60;
                dgv.Columns.Add("Tutar", "Fatura Tutarı"); dgv.Columns["Tutar"].FillWeight = 95;

                for (int i = 0; i < faturalar.Count; i++)
                {
                    var f = faturalar[i];
                    var gonderen = string.IsNullOrWhiteSpace(f.GonderenUnvan) ? "Bilinmeyen Gönderen" : f.GonderenUnvan;
                    // A blank invoice number is shown as FTR- followed by its position plus one,
                    // so a third invoice without a number shows FTR-3. A total of zero or less is
                    // shown as a dash.
                    dgv.Rows.Add(i, string.IsNullOrWhiteSpace(f.FaturaNo) ? $"FTR-{i + 1}" : f.FaturaNo, f.Tarih, gonderen, f.GonderenVkn, f.Kalemler.Count, f.GenelToplam > 0 ? $"{f.GenelToplam:N2} ₺" : "-");
                }

                btnDetayAc.Click += (s, ev) => DetayAc();
                dgv.CellDoubleClick += (s, ev) => { if (ev.RowIndex >= 0) DetayAc(); };

                // Shared by the detail button and by double-click. A double-click on the header
                // row (index -1) is filtered out before this is called.
                void DetayAc()
                {
                    // A selected row is preferred; otherwise the current row is used. If neither
                    // exists, an info message is shown and nothing opens.
                    if (dgv.SelectedRows.Count == 0 && dgv.CurrentRow == null) { MarketUI.ShowInfo("Lütfen önce listeden bir fatura seçiniz!"); return; }
                    int r = (dgv.SelectedRows.Count > 0 ? dgv.SelectedRows[0].Index : dgv.CurrentRow.Index);
                    int index = Convert.ToInt32(dgv.Rows[r].Cells["Index"].Value);
                    CekilenFaturaDto secilenFatura = faturalar[index];

                    // Opens the nested item dialog. If it returns no items, the list stays open so
                    // that another invoice can be tried.
                    var detaySonuc = FaturaDetayKalemSecPenceresiAc(secilenFatura);
                    if (detaySonuc != null && detaySonuc.Count > 0)
                    {
                        // Appends the items to whatever list is held at that moment, then closes
                        // the list dialog, which ends the outer ShowDialog.
                        tumEklenenler.AddRange(detaySonuc);
                        listeFrm.Close();
                    }
                }

                listeFrm.Controls.Add(dgv);
                listeFrm.Controls.Add(pBottom);
                listeFrm.Controls.Add(pTop);
                // Blocks until the list is closed by Cancel, by a successful selection, or by the
                // window's close box; the close box keeps the initial empty list.
                listeFrm.ShowDialog();
                return tumEklenenler;
            }
            finally
            {
                // Disposes the list dialog once ShowDialog has returned and the return value has
                // been read.
                listeFrm?.Dispose();
            }
        }
    }
    }
}

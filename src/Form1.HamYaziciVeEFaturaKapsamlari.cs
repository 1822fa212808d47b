/*
 * Sends raw bytes to a Windows printer through the spooler API, and holds the event handlers and
 * helpers for the e-invoice dialogs and for reports. The byte-array overload of SendBytesToPrinter
 * copies the data into unmanaged memory and calls the pointer overload. That overload opens the
 * printer, starts a document and a page, writes, then closes each level it opened in reverse
 * order. In the e-invoice dialogs, one scope fills a pick grid for a chosen receipt and copies
 * rows into a target grid. A second opens an invoice from a list, and a third lets the user tick
 * that invoice's lines and hands the ticked ones back. RaporSecicileri supplies small selector
 * functions for report queries, including one that flattens a receipt into signed per-line rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Media;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Wraps the winspool.drv spooler calls needed to send a RAW byte stream directly to a
        /// named printer.
        /// </summary>
        public static class RawPrinterHelper
        {
            /// <summary>
            /// Mirrors the Win32 DOC_INFO_1 layout, which StartDocPrinter expects at level 1; field
            /// order must not change because the struct is marshalled sequentially as three UTF-16
            /// string pointers.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct DOCINFO
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pDocName;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pOutputFile;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pDataType;
            }

            /// <summary>
            /// OpenPrinterW fills hPrinter with a handle that must later be passed to ClosePrinter;
            /// the last argument is IntPtr.Zero, so default printer settings apply.
            /// </summary>
            [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

            [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
            public static extern bool ClosePrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In] ref DOCINFO di);

            [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
            public static extern bool EndDocPrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", SetLastError = true)]
            public static extern bool StartPagePrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", SetLastError = true)]
            public static extern bool EndPagePrinter(IntPtr hPrinter);

            /// <summary>
            /// WritePrinter reads dwCount bytes from unmanaged memory at pBytes, which is why
            /// callers holding a managed array go through the byte[] overload.
            /// </summary>
            [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true)]
            public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

            /// <summary>
            /// Each spooler level is closed only if it was opened, in reverse order: page, then
            /// document, then printer. The result is true only when every step up to WritePrinter
            /// succeeded and WritePrinter itself reported success; a failure at any earlier step
            /// skips the write and returns false.
            /// </summary>
            public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
            {
                Int32 dwWritten = 0;
                IntPtr hPrinter = new IntPtr(0);
                DOCINFO di = new DOCINFO();
                bool bSuccess = false;

                // The document name is what the spooler queue shows. "RAW" tells the spooler to
                // pass the bytes through without driver rendering, and pOutputFile stays null so
                // output goes to the printer port rather than to a file.
                di.pDocName = "POS Drawer Open";
                di.pDataType = "RAW";

                // The printer name is put into Unicode normalization form C before it is passed to
                // OpenPrinterW.
                if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
                {
                    if (StartDocPrinter(hPrinter, 1, ref di))
                    {
                        if (StartPagePrinter(hPrinter))
                        {
                            bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                            EndPagePrinter(hPrinter);
                        }
                        EndDocPrinter(hPrinter);
                    }
                    ClosePrinter(hPrinter);
                }
                return bSuccess;
            }

            /// <summary>
            /// Copies the first nLength bytes of data into a block from Marshal.AllocHGlobal, sends
            /// it through the pointer overload and frees the block afterwards; an nLength larger
            /// than data.Length makes Marshal.Copy throw before anything is sent.
            /// </summary>
            public static bool SendBytesToPrinter(string szPrinterName, byte[] data, int nLength)
            {
                IntPtr pBytes = Marshal.AllocHGlobal(nLength);
                Marshal.Copy(data, 0, pBytes, nLength);
                bool s = SendBytesToPrinter(szPrinterName, pBytes, nLength);
                Marshal.FreeHGlobal(pBytes);
                return s;
            }
        }

        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            internal sealed partial class FisSecimKapsami
            {
                /// <summary>
                /// Refills the pick grid according to the receipt chosen in cmbFis. Index 0 adds
                /// three fixed rows and index 1 adds two; any other index lists every product in
                /// MarketVeritabani.Veri.Urunler with quantity "1" and its purchase price formatted
                /// N2. Cells are strings in the order barcode, name, quantity, purchase price.
                /// </summary>
                internal void SecimListesiniDoldur()
                {
                    secGrid.Rows.Clear();
                    if (cmbFis.SelectedIndex == 0)
                    {
                        secGrid.Rows.Add(new object[] { "8690001000011", "Ayçiçek Yağı 5 Lt", "10", "240,00" });
                        secGrid.Rows.Add(new object[] { "8690001000028", "Osmancık Pirinç 2 Kg", "20", "95,00" });
                        secGrid.Rows.Add(new object[] { "8690001000035", "Küp Şeker 1 Kg", "30", "38,00" });
                    }
                    else if (cmbFis.SelectedIndex == 1)
                    {
                        secGrid.Rows.Add(new object[] { "8690002000018", "Bulaşık Deterjanı 750 Ml", "15", "42,00" });
                        secGrid.Rows.Add(new object[] { "8690002000025", "Kağıt Havlu 12'li", "12", "85,00" });
                    }
                    else
                    {
                        foreach (MarketUrun urun in MarketVeritabani.Veri.Urunler)
                        {
                            secGrid.Rows.Add(new object[] { urun.Barkod, urun.UrunAdi, "1", urun.AlisFiyati.ToString("N2") });
                        }
                    }
                    // Everything is selected after filling, so the grid opens with all listed rows
                    // highlighted for transfer.
                    secGrid.SelectAll();
                }

                internal void FisSecildi(object s, EventArgs e)
                {
                    SecimListesiniDoldur();
                }

                /// <summary>
                /// Copies rows into hedefGrid: the selected rows if any are selected, otherwise
                /// every row. Null cells fall back to an empty barcode or name, quantity "1" and
                /// price "0,00". Each new row also gets varsayilanOran formatted "0.##" (18 becomes
                /// "18", 8.5 keeps its one decimal) and "0,00" in the last column. hesaplaCallback
                /// runs once after all rows are added, and then the dialog closes with OK.
                /// </summary>
                internal void SecilenleriAktar(object s, EventArgs e)
                {
                    IEnumerable<DataGridViewRow> satirlar = secGrid.SelectedRows.Count > 0
                        ? secGrid.SelectedRows.Cast<DataGridViewRow>()
                        : secGrid.Rows.Cast<DataGridViewRow>();
                    foreach (DataGridViewRow satir in satirlar)
                    {
                        string barkod = satir.Cells["Barkod"].Value?.ToString() ?? "";
                        string ad = satir.Cells["Ad"].Value?.ToString() ?? "";
                        string miktar = satir.Cells["Miktar"].Value?.ToString() ?? "1";
                        string alis = satir.Cells["Alis"].Value?.ToString() ?? "0,00";
                        hedefGrid.Rows.Add(new object[] { barkod, ad, miktar, alis, varsayilanOran.ToString("0.##"), "0,00" });
                    }
                    hesaplaCallback();
                    secFrm.DialogResult = DialogResult.OK;
                    secFrm.Close();
                }
            }

            internal sealed partial class FaturaListesiKapsami
            {
                public Form listeFrm;
                public DataGridView dgvFaturalar;

                internal void KapatTiklandi(object s, EventArgs e)
                {
                    listeFrm.Close();
                }

                /// <summary>
                /// Opens the line-picking window for the invoice whose position in faturalar is
                /// stored in the selected row's "Index" cell rather than taken from the grid row
                /// index, so sorting the grid does not change which invoice opens. Nothing happens
                /// when no row is selected or the value is out of range. The lines are appended to
                /// eklenecekler and the list closes with OK only when at least one line comes back;
                /// otherwise the list stays open for another choice.
                /// </summary>
                internal void SeciliFaturayiAc()
                {
                    if (dgvFaturalar.SelectedRows.Count == 0)
                        return;

                    int sira = Convert.ToInt32(dgvFaturalar.SelectedRows[0].Cells["Index"].Value);
                    if (sira < 0 || sira >= faturalar.Count)
                        return;

                    List<FaturaSatirDto> kalemler = FaturaDetayKalemSecPenceresiAc(faturalar[sira]);
                    if (kalemler.Count > 0)
                    {
                        eklenecekler.AddRange(kalemler);
                        listeFrm.DialogResult = DialogResult.OK;
                        listeFrm.Close();
                    }
                }

                internal void SecTiklandi(object s, EventArgs e)
                {
                    SeciliFaturayiAc();
                }

                /// <summary>
                /// RowIndex is -1 for a header double-click, which must not open an invoice.
                /// </summary>
                internal void SatirCiftTiklandi(object s, DataGridViewCellEventArgs e)
                {
                    if (e.RowIndex >= 0)
                    {
                        SeciliFaturayiAc();
                    }
                }
            }

            internal sealed partial class KalemSecimKapsami
            {
                public DataGridView dgvKalem;
                public Form detayFrm;

                /// <summary>
                /// Toggles the "Sec" check box of the clicked data row by hand. A null or non-bool
                /// value counts as unchecked, so the first click sets it to true. CommitEdit pushes
                /// the new value into the cell at once so that OnaylaTiklandi reads it.
                /// </summary>
                internal void SecimHucresiTiklandi(object s, DataGridViewCellEventArgs e)
                {
                    if (e.RowIndex < 0)
                        return;

                    DataGridViewCheckBoxCell hucre = dgvKalem.Rows[e.RowIndex].Cells["Sec"] as DataGridViewCheckBoxCell;
                    if (hucre != null)
                    {
                        bool secili = hucre.Value is bool deger && deger;
                        hucre.Value = !secili;
                        dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                }

                internal void TumunuSec(object s, EventArgs e)
                {
                    foreach (DataGridViewRow satir in dgvKalem.Rows)
                    {
                        satir.Cells["Sec"].Value = true;
                    }
                    dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }

                internal void HicbiriniSecme(object s, EventArgs e)
                {
                    foreach (DataGridViewRow satir in dgvKalem.Rows)
                    {
                        satir.Cells["Sec"].Value = false;
                    }
                    dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }

                /// <summary>
                /// EndEdit and CommitEdit run first so that a check box still being edited is
                /// counted. Grid rows are matched to fatura.Kalemler by position, so the grid must
                /// list the lines in the same order, and the loop stops at the shorter of the two.
                /// Ticked lines are added to sonuc; if none are ticked, a warning is shown and the
                /// window stays open.
                /// </summary>
                internal void OnaylaTiklandi(object s, EventArgs e)
                {
                    dgvKalem.EndEdit();
                    dgvKalem.CommitEdit(DataGridViewDataErrorContexts.Commit);

                    for (int i = 0; i < dgvKalem.Rows.Count && i < fatura.Kalemler.Count; i++)
                    {
                        object deger = dgvKalem.Rows[i].Cells["Sec"].Value;
                        if (deger is bool secili && secili)
                        {
                            sonuc.Add(fatura.Kalemler[i]);
                        }
                    }

                    if (sonuc.Count == 0)
                    {
                        MessageBox.Show("Lütfen ana tabloya eklenecek en az bir kalemi işaretleyin.", "Seçim Yapılmadı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    detayFrm.DialogResult = DialogResult.OK;
                    detayFrm.Close();
                }
            }
        }

        private static partial class RaporSecicileri
        {
            /// <summary>
            /// Each selector returns one field or derived value of an entity, for use as a LINQ
            /// key, filter or sum.
            /// </summary>
            internal static decimal MusteriBakiyesi(VeresiyeMusteri x)
            {
                return x.Bakiye;
            }

            internal static decimal NakitTutari(SatisFisi x)
            {
                return x.NakitTutar;
            }

            internal static decimal KartTutari(SatisFisi x)
            {
                return x.KartTutar;
            }

            internal static decimal VeresiyeTutari(SatisFisi x)
            {
                return x.VeresiyeTutar;
            }

            /// <summary>
            /// Returns the magnitude of Tutar regardless of sign; for example, -150 and 150 both
            /// give 150.
            /// </summary>
            internal static decimal MutlakTutar(CariHareket x)
            {
                return Math.Abs(x.Tutar);
            }

            /// <summary>
            /// Classifies a movement by a case-insensitive substring of IslemTuru: any type
            /// containing "Nakit" counts as cash.
            /// </summary>
            internal static bool NakitHareketMi(CariHareket x)
            {
                return x.IslemTuru.Contains("Nakit", StringComparison.OrdinalIgnoreCase);
            }

            internal static decimal NakitMutlakTutar(CariHareket x)
            {
                return Math.Abs(x.Tutar);
            }

            internal static bool KartHareketMi(CariHareket x)
            {
                // A type counts as card when it contains "Kredi Kartı" or "POS", ignoring case.
                return x.IslemTuru.Contains("Kredi Kartı", StringComparison.OrdinalIgnoreCase) || x.IslemTuru.Contains("POS", StringComparison.OrdinalIgnoreCase);
            }

            internal static decimal KartMutlakTutar(CariHareket x)
            {
                return Math.Abs(x.Tutar);
            }

            internal static bool HavaleHareketMi(CariHareket x)
            {
                return x.IslemTuru.Contains("Havale", StringComparison.OrdinalIgnoreCase) || x.IslemTuru.Contains("EFT", StringComparison.OrdinalIgnoreCase);
            }

            internal static decimal HavaleMutlakTutar(CariHareket x)
            {
                return Math.Abs(x.Tutar);
            }

            internal static decimal HareketMutlakTutar(CariHareket x)
            {
                return Math.Abs(x.Tutar);
            }

            internal static decimal FisNetKari(SatisFisi x)
            {
                return x.NetKar;
            }

            /// <summary>
            /// Turns a receipt into one row per line item. For a return receipt, quantity and total
            /// are negated, and profit is (sale price - purchase price) times the signed quantity.
            /// For example, a returned line of 2 sold at 12 and bought at 9 gives quantity -2,
            /// total -Toplam and profit (12 - 9) * -2 = -6. An empty customer name becomes
            /// "Perakende Müşteri", and a blank or whitespace unit becomes "Adet".
            /// </summary>
            internal static IEnumerable<(DateTime Tarih, string Musteri, string UrunAdi, string Birim, decimal Miktar, decimal Tutar, decimal Kar, string Kasiyer)> FisSatirlari(SatisFisi f)
            {
                return f.Kalemler.Select(k =>
                    (f.Tarih,
                     string.IsNullOrEmpty(f.MusteriAdi) ? "Perakende Müşteri" : f.MusteriAdi,
                     k.UrunAdi,
                     string.IsNullOrWhiteSpace(k.Birim) ? "Adet" : k.Birim,
                     f.IadeMi ? -k.Miktar : k.Miktar,
                     f.IadeMi ? -k.Toplam : k.Toplam,
                     (k.BirimFiyat - k.AlisFiyati) * (f.IadeMi ? -k.Miktar : k.Miktar),
                     f.KasiyerAdi));
            }

            /// <summary>
            /// Grouping key on product name plus unit, so the same product sold in different units
            /// stays in separate groups.
            /// </summary>
            internal static (string UrunAdi, string Birim) UrunBirimAnahtari((DateTime Tarih, string Musteri, string UrunAdi, string Birim, decimal Miktar, decimal Tutar, decimal Kar, string Kasiyer) x)
            {
                return (x.UrunAdi, x.Birim);
            }
        }
    }
}

/*
 * Provides the stock count dialog and two idle-time and startup cloud routines of the main form.
 * Inside the dialog's constructor, local functions share a dictionary of count lines keyed by
 * product ID and the ID of the active line. Scans add to a line, the quantity box overwrites it,
 * and the delete button removes it. On save, every product gets its counted amount written to
 * shelf or warehouse stock, and uncounted ones are optionally zeroed before the data is saved and
 * logged. The idle backup runs only when several guard conditions all pass, and a flag blocks
 * overlapping runs.
 */
using RalroRa;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        public partial class StokSayimForm : MarketDialogBase
        {
            public StokSayimForm()
            {
                Text = va.aff.ry(); Size = new Size(1120, 760);
                Panel ust = new() { Dock = DockStyle.Top, Height = 68, Padding = new Padding(20, 12, 20, 12), BackColor = Color.FromArgb(244, 247, 244) };
                Panel toplam = new() { Dock = DockStyle.Top, Height = 62, Padding = new Padding(20, 0, 20, 12), BackColor = Color.White };
                Panel miktar = new() { Dock = DockStyle.Bottom, Height = 120, Padding = new Padding(16, 10, 16, 10), BackColor = Color.FromArgb(229, 240, 231) };

                Label lblBarkod = new()
                {
                    Text = va.aff.rz(),
                    AutoSize = false,
                    Left = 0,
                    Top = 0,
                    Width = 90,
                    Height = 44,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Font = new Font("Segoe UI", 10, FontStyle.Bold),
                    ForeColor = Color.FromArgb(55, 80, 63)
                };

                TextBox txtBarkod = new()
                {
                    Left = 100,
                    Top = 0,
                    Width = 680,
                    Height = 44,
                    Font = new Font("Segoe UI", 18, FontStyle.Bold)
                };

                Label lblMiktar = new()
                {
                    Text = va.aff.BG(),
                    AutoSize = false,
                    Left = 800,
                    Top = 0,
                    Width = 90,
                    Height = 44,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Font = new Font("Segoe UI", 10, FontStyle.Bold),
                    ForeColor = Color.FromArgb(55, 80, 63)
                };

                TextBox txtSayilanAdet = new()
                {
                    Left = 900,
                    Top = 0,
                    Width = 150,
                    Height = 44,
                    Text = "0",
                    TextAlign = HorizontalAlignment.Right,
                    Font = new Font("Segoe UI", 18, FontStyle.Bold)
                };

                toplam.Controls.Add(txtSayilanAdet);
                toplam.Controls.Add(lblMiktar);
                ust.Controls.Add(txtBarkod);
                ust.Controls.Add(lblBarkod);

                ListView lv = new() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = false, HeaderStyle = ColumnHeaderStyle.Nonclickable, BackColor = Color.White };
                lv.Columns.Add(va.aff.BH(), 210);
                lv.Columns.Add(va.aff.BI(), 260);
                lv.Columns.Add(va.aff.BJ(), 80);
                lv.Columns.Add(va.aff.sW(), 120);
                lv.Columns.Add(va.aff.rZ(), 120);
                lv.Columns.Add(va.aff.sX(), 190);

                // ID of the line that quantity edits and deletion act on; null when no line is
                // active, which makes both of them do nothing.
                int? aktifSeciliId = null;

                // Input may be "qty*barcode". For example, "3*ABC" adds 3 to the ABC line, and
                // plain "ABC" adds 1.
                void BarkodIsle(string giris)
                {
                    decimal parcaMiktar = 1;
                    string barkod = giris.Trim();

                    if (barkod.Contains("*"))
                    {
                        var parcalar = barkod.Split('*');
                        // Only the part before the first '*' is read as the quantity, after a text
                        // replacement. A non-numeric, zero or negative prefix leaves the quantity
                        // at 1, and text after a second '*' is ignored.
                        if (decimal.TryParse(parcalar[0].Replace(va.aff.Cu(), va.aff.CL()), out decimal m) && m > 0) parcaMiktar = m;
                        barkod = parcalar.Length > 1 ? parcalar[1].Trim() : va.aff.h();
                    }

                    if (string.IsNullOrEmpty(barkod)) return;

                    // A product whose barcode equals the input ignoring case wins. Only when none
                    // matches does the first product in list order whose name contains the input
                    // get used.
                    var urun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x =>
                        x.Barkod.Equals(barkod, StringComparison.OrdinalIgnoreCase)) ??
                        MarketVeritabani.Veri.Urunler.FirstOrDefault(x =>
                        x.UrunAdi.Contains(barkod, StringComparison.OrdinalIgnoreCase));

                    if (urun == null)
                    {
                        MessageBox.Show(va.aff.CT() + barkod + va.aff.tE(), va.aff.Lp(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The system stock is read only when a product's line is first created. Later
                    // scans just add to the counted amount, so a product scanned twice with
                    // quantities 2 and 3 shows 5.
                    if (!satirlari.TryGetValue(urun.ID, out var satir))
                    {
                        satir = new SayimSatiri
                        {
                            Urun = urun,
                            SistemStok = StokMiktariOku(urun),
                            SayilanStok = 0
                        };
                        satirlari[urun.ID] = satir;
                    }

                    satir.SayilanStok += parcaMiktar;


                    // Making the scanned product active means a following quantity edit corrects
                    // this line.
                    aktifSeciliId = urun.ID;
                    GuncelleListe();
                    AnlikHesapla(true);
                }

                void MiktariKaydet()
                {
                    if (!aktifSeciliId.HasValue || !satirlari.TryGetValue(aktifSeciliId.Value, out var satir)) return;

                    // Runs on every text change, so each keystroke immediately replaces the active
                    // line's count. Negative results are clamped to 0.
                    decimal yeniMiktar = MarketVeritabani.GuvenliTutarOku(txtSayilanAdet.Text);
                    if (yeniMiktar < 0) yeniMiktar = 0;
                    satir.SayilanStok = yeniMiktar;

                    GuncelleListe();
                    AnlikHesapla(false);
                }

                // Rereads the system stock for every line already counted, leaving counted amounts
                // untouched.
                void SistemStoklariniYenile(object? s, EventArgs e)
                {
                    foreach (var x in satirlari.Values)
                    {
                        x.SistemStok = StokMiktariOku(x.Urun);
                    }

                    GuncelleListe();
                    AnlikHesapla(false);
                }

                txtBarkod.KeyDown += (s, e) => {
                    // Enter submits the scan only when the box holds non-blank text. The key press
                    // is suppressed so the Enter does not reach the text box, and the box is
                    // cleared and refocused for the next scan.
                    if (e.KeyCode == Keys.Enter && !string.IsNullOrWhiteSpace(txtBarkod.Text))
                    {
                        e.SuppressKeyPress = true;
                        BarkodIsle(txtBarkod.Text);
                        txtBarkod.Clear();
                        txtBarkod.Focus();
                    }
                };

                lv.SelectedIndexChanged += (s, e) => {
                    // A row whose Tag holds an int product ID becomes the active line. Clearing
                    // the selection leaves the previous active ID in place.
                    if (lv.SelectedItems.Count > 0 && lv.SelectedItems[0].Tag is int id)
                    {
                        aktifSeciliId = id;
                        AnlikHesapla(true);
                    }
                };

                txtSayilanAdet.TextChanged += (s, e) => MiktariKaydet();
                txtSayilanAdet.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; MiktariKaydet(); txtBarkod.Focus(); } };

                Button btnSil = new() { Text = va.aff.BK(), Width = 118, Height = 38 };
                btnSil.Click += (s, e) =>
                {
                    if (!aktifSeciliId.HasValue) return;
                    int id = aktifSeciliId.Value;
                    // Returns without changes if the active ID no longer has a line. Otherwise the
                    // active ID is cleared so later quantity edits have no target.
                    if (!satirlari.Remove(id)) return;

                    aktifSeciliId = null;
                    GuncelleListe();
                    AnlikHesapla(true);
                };

                Button btnSistemYenile = new()
                {
                    Text = va.aff.BM(),
                    Width = 118,
                    Height = 38
                };
                btnSistemYenile.Click += SistemStoklariniYenile;

                CheckBox chkSifirla = new()
                {
                    Text = va.aff.rX(),
                    Width = 210,
                    Height = 38,
                    Checked = false
                };

                Button btnKaydet = new() { Text = va.aff.BN(), Width = 130, Height = 42, Font = new Font("Segoe UI", 10, FontStyle.Bold), Left = 60 };
                btnKaydet.Click += (s, e) => {
                    // Saving with no lines is allowed only when zeroing is checked. In that case
                    // every product's stock of the chosen kind is set to 0.
                    if (satirlari.Count == 0 && !chkSifirla.Checked)
                    {
                        MessageBox.Show(va.aff.te(), va.aff.Lp(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // This decides once, for the whole save, whether counts go to warehouse stock
                    // or shelf stock.
                    bool depoSayimi = StokSayimlariDepoStoktaMi();

                    foreach (var urun in MarketVeritabani.Veri.Urunler)
                    {
                        // Counted products take their counted amount. Uncounted products keep
                        // their stock unless zeroing is checked.
                        if (satirlari.TryGetValue(urun.ID, out var satir))
                        {
                            if (depoSayimi) urun.DepoStok = satir.SayilanStok;
                            else urun.StokMiktari = satir.SayilanStok;
                        }
                        else if (chkSifirla.Checked)
                        {
                            if (depoSayimi) urun.DepoStok = 0;
                            else urun.StokMiktari = 0;
                        }
                    }

                    // The stock changes are written before logging. The log text records which
                    // stock was counted, how many lines there were and whether zeroing was on.
                    MarketVeritabani.Kaydet();
                    MarketVeritabani.LogEkle(va.aff.tF(), $"{(depoSayimi ? va.aff.jz() : va.aff.jZ())}{va.aff.tf()}{satirlari.Count}{va.aff.tG()}{(chkSifirla.Checked ? va.aff.tH() : va.aff.tg())}{va.aff.Cu()}", va.aff.BM());
                    MessageBox.Show(va.aff.th(), va.aff.Ko(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    DialogResult = DialogResult.OK;
                    Close();
                };

                Button btnIptal = new() { Text = va.aff.BR(), Width = 130, Height = 42, DialogResult = DialogResult.Cancel, Left = 200 };

                Panel actions = BirKenarAksiyonlariOlustur(MarketTheme.Panel, new Control[] { btnSil, btnSistemYenile, chkSifirla, btnKaydet, btnIptal });

                // Docked controls are laid out from the last added, so the Fill list view, added
                // first, takes only the space left by the Top panels. ust is added after toplam so
                // it docks above it.
                Controls.Add(lv);
                Controls.Add(toplam);
                Controls.Add(ust);
                Controls.Add(actions);
                KartTasarimiUygula(ust, MarketTheme.Teal);
                KartTasarimiUygula(toplam, MarketTheme.Green);
                KartTasarimiUygula(miktar, MarketTheme.Teal);
                // The fonts are set again after the card styling is applied, so these sizes are
                // what the boxes end up with.
                txtBarkod.Font = new Font("Segoe UI", 17, FontStyle.Bold);
                txtSayilanAdet.Font = new Font("Segoe UI", 18, FontStyle.Bold);
                // Focusing the barcode box once the dialog appears lets scanner input go there
                // without a click.
                Shown += (s, e) => txtBarkod.Focus();
            }
        }

        /// <summary>
        /// Backs up only when no backup is running, no closing backup has been taken, data has
        /// changed, the module is on, the cart is empty and at least 20 seconds have passed since
        /// the last interaction.
        /// </summary>
        private async void BostaBulutYedegiKontrolEt()
        {
            if (_bostaBulutYedekSuruyor || _bulutKapanisYedegiAlindi) return;
            if (!MarketVeritabani.VeriDegisti) return;
            if (!MarketVeritabani.Veri.BulutYedekModuluAktif) return;
            if (aktifSepet.Count > 0) return;
            if ((DateTime.Now - _sonEtkilesim).TotalSeconds < 20.0) return;

            // The flag is set before the first await. A later call arriving on the UI thread while
            // the upload is pending then returns at the first guard.
            _bostaBulutYedekSuruyor = true;
            try
            {
                var sonuc = await MaviBulutYedekMotoru.SimdiBulutaYedekleAsync(true, false);
                if (sonuc.Item1)
                {
                    // The changed-data mark is cleared only on a successful result. A failed or
                    // throwing attempt is swallowed and retried on a later idle check.
                    MarketVeritabani.VeriDegisti = false;
                }
            }
            catch
            {
            }
            finally
            {
                // The flag is released in finally, so an exception cannot block later backups.
                _bostaBulutYedekSuruyor = false;
            }
        }

        private async void AcilisBulutServisleriniBaslat()
        {
            RalroRa.Servisler.VeresiyeBulutServisi.KasaDurumuGonder(true, false);
            // The support room task is started without being awaited, so it runs alongside the
            // reminder check that follows.
            _ = SabitDestekOdasiniBaslatAsync(MarketLisans.CihazKoduAl());
            await BulutSonGunHatirlatmaKontrolAsync();
        }
    }
}

/*
 * Builds the goods-receipt intake dialog as a nested form. The constructor gates entry on a login
 * check, lays out a settings panel and an editable receipt grid, and passes the live controls to
 * the fetch, pricing and barcode handlers instead of keeping them in fields. The two static
 * helpers form a two-step modal picker: the first lists fetched invoices, and opening one calls
 * the second so the user can tick its lines. Chosen lines come back as a list of line objects, and
 * an empty list means nothing was picked or the user closed the window.
 */
using System.Globalization;
using System.Windows.Forms;
using SocketIOClient;
namespace RalroRa
{
    public partial class Form1 : Form
    {
        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            /// <summary>
            /// Everything after the settings load runs only when the login check succeeds. The
            /// admin flag it returns decides which connection controls are visible and how tall the
            /// settings panel is.
            /// </summary>
            public EFaturaEntegrasyonForm()
            {
                Kur(
                    "E-Fatura Entegrasyonu - Marketçi Sadakat Kampanya",
                    "Web servisten okunan faturanın kalemleri mal kabul otomatik eklenir; birim alış fiyatı yeni satır, eşleşen satırın birim alış fiyatı olarak alınır. + ile satır elle eklenebilir.",
                    1140, 700, RenkAktifTab);
                // On a failed check, closing is deferred to Load because the form is still being
                // constructed. Returning here leaves the dialog empty, so it closes right after it
                // is shown.
                if (!GirisKontrolAl(out bool admin))
                {
                    Load += (_, _) => Close();
                    return;
                }
                var ayar = AyarYukle();

                // Admins get 176 pixels for two rows: the connection fields, then the pricing and
                // date row. Other users get 64 pixels for the pricing row only, which matches the
                // yr1/yr2 offsets below.
                var pnlAyar = new Panel
                {
                    Dock = DockStyle.Top,
                    Height = admin ? 176 : 64,
                    BackColor = Color.FromArgb(248, 250, 252),
                    Padding = new Padding(10),
                    BorderStyle = BorderStyle.FixedSingle
                };

                // The provider, URL, user, company code and secret boxes are created for every
                // user but hidden from non-admins. The fetch button, which everyone sees, still
                // receives them with their loaded values.
                var cmbSaglayici = new ComboBox
                {
                    Location = new Point(14, 28), Width = 140,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                    Visible = admin
                };
                cmbSaglayici.Items.AddRange(new object[] { "Izibiz", "Uyumsoft", "Kendi API'niz", "Manuel TXT/Excel" });
                // If the saved provider is not one of the four items, the index stays at -1 and
                // the next line falls back to the first entry, so the list never shows blank.
                cmbSaglayici.SelectedItem = ayar.Saglayici;
                if (cmbSaglayici.SelectedIndex < 0) cmbSaglayici.SelectedIndex = 0;

                var txtUrl = new TextBox
                {
                    Location = new Point(164, 28), Width = 325, Text = ayar.ServisUrl,
                    PlaceholderText = "Izibiz: .../izibiz-efatura/sender/SOAP (2026-03-31) | Kendi JSON: .../EfaturaListele", Font = new Font("Segoe UI", 9F),
                    Visible = admin
                };
                var txtKullanici = new TextBox
                {
                    Location = new Point(499, 28), Width = 155, Text = ayar.KullaniciAdi,
                    PlaceholderText = "Kullanıcı Adı", Font = new Font("Segoe UI", 9F),
                    Visible = admin
                };
                var txtFirma = new TextBox
                {
                    Location = new Point(664, 28), Width = 125, Text = ayar.FirmaKodu,
                    PlaceholderText = "Firma Kodu", Font = new Font("Segoe UI", 9F),
                    Visible = admin
                };
                // The secret is shown masked, and its text comes straight from the loaded
                // settings.
                var txtParola = new TextBox
                {
                    Location = new Point(799, 28), Width = 185, Text = ayar.SifreOrToken,
                    PlaceholderText = "Şifre / Token", Font = new Font("Segoe UI", 9F), UseSystemPasswordChar = true,
                    Visible = admin
                };

                // These are the offsets for the pricing and date row. Admins get y 112 for inputs
                // and 107 for buttons; others get 18 and 12. The buttons sit 5 pixels higher so
                // the 36-pixel buttons line up with the shorter inputs.
                int yr1 = admin ? 112 : 18;
                int yr2 = admin ? 107 : 12;
                var lblO = new Label
                {
                    Text = "Genel K/Z %:",
                    Location = new Point(14, yr1 + 3), AutoSize = true, Font = new Font("Segoe UI", 8.75F, FontStyle.Bold)
                };
                // The markup accepts 0 to 500 with two decimals and steps by 1. It starts at the
                // saved default percent and also seeds the K/Z % cell of each new grid row.
                var nudOran = new NumericUpDown
                {
                    Location = new Point(66, yr1), Width = 76, DecimalPlaces = 2, Increment = 1, Minimum = 0, Maximum = 500,
                    Value = ayar.VarsayilanKarYuzde, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold)
                };
                var chkKoru = new CheckBox
                {
                    Text = "Elle Eklenen Satırların Fiyatını Koru",
                    Location = new Point(14, yr1 + 27), AutoSize = true, Checked = ayar.ElleFiyatiKoru, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
                };
                var lblT = new Label
                {
                    Text = "Tarih:",
                    Location = new Point(272, yr1 + 3), AutoSize = true, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
                };
                // The date range defaults to today minus 30 days through today, and both pickers
                // are handed to the fetch handler.
                var dtpBasTarih = new DateTimePicker
                {
                    Location = new Point(304, yr1 - 1), Width = 104, Format = DateTimePickerFormat.Short,
                    Value = DateTime.Today.AddDays(-30), Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
                };
                var lblS2 = new Label
                {
                    Text = "–",
                    Location = new Point(416, yr1 + 3), AutoSize = true, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
                };
                var dtpBitTarih = new DateTimePicker
                {
                    Location = new Point(444, yr1 - 1), Width = 104, Format = DateTimePickerFormat.Short,
                    Value = DateTime.Today, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
                };

                // The invoice-listing button is admin-only; the fetch and barcode buttons below
                // are visible to every user.
                var btnInv = new Button
                {
                    Text = "🔎 Invoices Listele",
                    Location = new Point(560, yr2), Size = new Size(130, 36), BackColor = RenkKoyuBar, ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.25F, FontStyle.Bold), Cursor = Cursors.Hand,
                    Visible = admin
                };
                btnInv.FlatAppearance.BorderSize = 0;

                var btnFaturaCek = new Button
                {
                    Text = "↓ Fatura Çek",
                    Location = new Point(696, yr2), Size = new Size(125, 36), BackColor = RenkTuruncu, ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.25F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnFaturaCek.FlatAppearance.BorderSize = 0;

                var btnBarkod = new Button
                {
                    Text = "📥 Alıştan Ürünleri Ekle (Barkod)",
                    Location = new Point(827, yr2), Size = new Size(165, 36), BackColor = RenkYesil, ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.25F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnBarkod.FlatAppearance.BorderSize = 0;

                // Field captions are added only for admins, because the inputs they label are
                // hidden otherwise. The date-range caption sits 24 pixels above the date pickers.
                if (admin)
                {
                    pnlAyar.Controls.AddRange([
                        new Label { Text = "Sağlayıcı:", Location = new Point(14, 8), AutoSize = true, Font = new Font("Segoe UI", 8F, FontStyle.Bold) },
                        new Label { Text = "Servis URL:", Location = new Point(164, 8), AutoSize = true, Font = new Font("Segoe UI", 8F, FontStyle.Bold) },
                        new Label { Text = "Kullanıcı Adı:", Location = new Point(499, 8), AutoSize = true, Font = new Font("Segoe UI", 8F, FontStyle.Bold) },
                        new Label { Text = "Firma Kodu", Location = new Point(664, 8), AutoSize = true, Font = new Font("Segoe UI", 8F, FontStyle.Bold) },
                        new Label { Text = "Şifre / Token:", Location = new Point(799, 8), AutoSize = true, Font = new Font("Segoe UI", 8F, FontStyle.Bold) },
                        new Label { Text = "Tarih Aralığı (Izibiz Inbox):", Location = new Point(304, yr1 - 24), AutoSize = true, Font = new Font("Segoe UI", 8F, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) },
                    ]);
                }
                // Hidden controls are still added to the panel; Visible false keeps them out of
                // the non-admin layout while their values stay readable.
                pnlAyar.Controls.AddRange([ lblO, cmbSaglayici, txtUrl, txtKullanici, txtFirma, txtParola, nudOran, chkKoru, lblT, dtpBasTarih, lblS2, dtpBitTarih, btnInv, btnFaturaCek, btnBarkod ]);

                // The receipt grid is fully editable and gains rows through its blank new row.
                // Cell selection with edit-on-enter lets the user type straight into a cell as
                // soon as it is entered.
                var dgv = ModernGrid();
                dgv.ReadOnly = false;
                dgv.AllowUserToAddRows = true;
                dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
                dgv.EditMode = DataGridViewEditMode.EditOnEnter;
                // Column names are the keys the default-value handler and any by-name cell lookups
                // depend on, so a rename has to be matched wherever a column is looked up by name.
                dgv.Columns.Add("Barkod", "Barkod");
                dgv.Columns["Barkod"]!.FillWeight = 115;
                dgv.Columns.Add("UrunAdi", "Urun Adi");
                dgv.Columns["UrunAdi"]!.FillWeight = 230;
                dgv.Columns.Add("Miktar", "Miktar");
                dgv.Columns["Miktar"]!.FillWeight = 65;
                dgv.Columns.Add("AlisFiyat", "Alis Fiyat (KDV dahil)");
                dgv.Columns["AlisFiyat"]!.FillWeight = 80;
                dgv.Columns.Add("Oran", "K/Z %");
                dgv.Columns["Oran"]!.FillWeight = 65;
                dgv.Columns.Add("SatisFiyat", "Hesaplanan Satis Fiyatı");
                dgv.Columns["SatisFiyat"]!.FillWeight = 120;
                // All columns start editable. The computed sale price is locked per row in the
                // default-values handler, not per column.
                foreach (DataGridViewColumn c in dgv.Columns)
                    c.ReadOnly = false;

                // This runs when the user starts a new row. It fills quantity 1, a zero purchase
                // price, and the spinner's current markup formatted in the current culture.
                dgv.DefaultValuesNeeded += (_, e) =>
                {
                    // Returns early if the Barkod column is missing, so the by-name cell indexers
                    // below are never hit on a grid without these columns.
                    if (!dgv.Columns.Contains("Barkod")) return;
                    e.Row.Cells["Barkod"].Value = "";
                    e.Row.Cells["Miktar"].Value = "1";
                    e.Row.Cells["AlisFiyat"].Value = "0,00";
                    e.Row.Cells["Oran"].Value = nudOran.Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    // Only the SatisFiyat cell is made read-only, and only when it is a text-box
                    // cell. This applies only to rows started through the new-row line.
                    if (e.Row.Cells["SatisFiyat"] is DataGridViewTextBoxCell tc)
                        tc.ReadOnly = true;
                };

                kapsam = new EntegrasyonKapsami
                {
                    nudOran = nudOran, dgv = dgv, cmbSaglayici = cmbSaglayici, txtUrl = txtUrl, txtKullanici = txtKullanici,
                    txtFirma = txtFirma, txtParola = txtParola, chkKoru = chkKoru, ayar = ayar, btnFaturaCek = btnFaturaCek,
                    dtpBasTarih = dtpBasTarih, dtpBitTarih = dtpBitTarih
                };

                // Each handler receives the controls themselves, so it reads the values current at
                // click time rather than those at construction.
                btnInv.Click += (_, _) => InvEFaturaListele(txtUrl, txtKullanici, txtParola, txtFirma, nudOran, chkKoru);
                // The async lambda lets the handler await its work without blocking the message
                // loop. This handler also gets the provider box and both ends of the date range.
                btnFaturaCek.Click += async (_, _) => await FaturaCekEksikStokFormdaAsync(txtUrl, txtKullanici, txtParola, txtFirma, nudOran, chkKoru, cmbSaglayici, dtpBasTarih, dtpBitTarih);
                // Every change of the markup spinner re-prices all rows, and the keep-manual-price
                // checkbox is passed along.
                nudOran.ValueChanged += (_, _) => HesaplaSonSatfiyatiTumu(nudOran, chkKoru);
                // A click and the end of an edit both route to the same handler with their event
                // args, so a cell is processed when selected and again after it is edited.
                dgv.CellClick += (_, e) => { Manuel_Satir_Arama_Msgbox(e, chkKoru, nudOran); };
                dgv.CellEndEdit += (_, e) => { Manuel_Satir_Arama_Msgbox(e, chkKoru, nudOran); };
                btnBarkod.Click += (_, _) => BarkoduAlistanEkleVeFiyatSihriUygula(nudOran, chkKoru);

                // The grid is added before the top-docked panel because WinForms lays out docked
                // controls starting from the last added. The panel therefore claims the top edge
                // before the grid takes its space.
                PnlGovde.Controls.Add(dgv);
                PnlGovde.Controls.Add(pnlAyar);
                AltButonlar("✕ Kapat", 0, RenkKoyuBar).Click += (_, _) => Close();
            }

            // Kurucunun bağladığı işleyiciler, kapanıştaki (EntegrasyonKapsami) karşılıklarını çağırır.
            private EntegrasyonKapsami kapsam;

            // Girilen bağlantı ayarlarını kaydeder ve servisteki faturaları listeler.
            private void InvEFaturaListele(TextBox url, TextBox kul, TextBox par, TextBox firma, NumericUpDown oran, CheckBox koru)
            {
                kapsam.AyarlariKaydet(this, EventArgs.Empty);
                kapsam.FaturaCekTiklandi(this, EventArgs.Empty);
            }

            private Task FaturaCekEksikStokFormdaAsync(TextBox url, TextBox kul, TextBox par, TextBox firma, NumericUpDown oran, CheckBox koru, ComboBox saglayici, DateTimePicker bas, DateTimePicker bit)
            {
                kapsam.FaturaCekTiklandi(this, EventArgs.Empty);
                return Task.CompletedTask;
            }

            private void HesaplaSonSatfiyatiTumu(NumericUpDown oran, CheckBox koru)
            {
                kapsam.OranDegisti(this, EventArgs.Empty);
            }

            // Tıklamada hücre zaten düzenlemededir (EditOnEnter); düzenleme bitince satır yeniden hesaplanır.
            private void Manuel_Satir_Arama_Msgbox(DataGridViewCellEventArgs e, CheckBox koru, NumericUpDown oran)
            {
                if (kapsam.dgv.IsCurrentCellInEditMode) return;
                kapsam.HucreDuzenlemeBitti(this, e);
            }

            private void BarkoduAlistanEkleVeFiyatSihriUygula(NumericUpDown oran, CheckBox koru)
            {
                kapsam.StogaAktar(this, EventArgs.Empty);
            }

            /// <summary>
            /// Shows every fetched invoice in a modal list and returns the lines chosen for one of
            /// them in the detail picker. Cancelling or closing yields an empty list, so callers
            /// can test Count instead of a dialog result.
            /// </summary>
            private static List<FaturaSatirDto> CekilenFaturaSecVeDetayAc(List<CekilenFaturaDto> faturalar)
            {
                var eklenecekler = new List<FaturaSatirDto>();
                // The using statement disposes the dialog and its children after ShowDialog
                // returns. The handlers below capture listeFrm and eklenecekler, which is how a
                // selection gets out.
                using var listeFrm = new Form
                {
                    Text = "Çekilen E-Faturalar",
                    ClientSize = new Size(980, 560),
                    StartPosition = FormStartPosition.CenterParent,
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    MaximizeBox = false,
                    MinimizeBox = false,
                    BackColor = Color.White
                };

                var pnlUst = new Panel
                {
                    Dock = DockStyle.Top, Height = 42,
                    BackColor = Color.FromArgb(248, 250, 252),
                    Padding = new Padding(14, 10, 14, 6)
                };
                var lblBaslik = new Label
                {
                    Text = $"Servisten {faturalar.Count} fatura okundu. Kalemlerini görmek için bir faturayı seçip açın (çift tıklama da olur).",
                    Dock = DockStyle.Fill,
                    Font = new Font("Segoe UI", 9.25F, FontStyle.Bold),
                    ForeColor = RenkKoyuBar
                };
                pnlUst.Controls.Add(lblBaslik);

                var pnlAlt = new Panel
                {
                    Dock = DockStyle.Bottom, Height = 62,
                    BackColor = RenkArkaPlan,
                    Padding = new Padding(14, 10, 14, 10)
                };
                var btnIptal = new Button
                {
                    Text = "✕ İptal",
                    Dock = DockStyle.Left, Width = 130, BackColor = Color.FromArgb(100, 116, 139), ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnIptal.FlatAppearance.BorderSize = 0;
                btnIptal.Click += (_, _) => listeFrm.Close();

                var btnAc = new Button
                {
                    Text = "📄 Seçili Faturanın Kalemlerini Aç",
                    Dock = DockStyle.Right, Width = 290, BackColor = RenkAktifTab, ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnAc.FlatAppearance.BorderSize = 0;
                pnlAlt.Controls.Add(btnAc);
                pnlAlt.Controls.Add(btnIptal);

                var dgvFaturalar = ModernGrid();
                dgvFaturalar.Dock = DockStyle.Fill;
                // The hidden Idx column keeps each row's position in faturalar. Opening a row
                // therefore maps back to the right invoice even if the grid order changes.
                dgvFaturalar.Columns.Add("Idx", "#");
                dgvFaturalar.Columns["Idx"]!.Visible = false;
                dgvFaturalar.Columns.Add("FaturaNo", "Fatura No");
                dgvFaturalar.Columns["FaturaNo"]!.FillWeight = 120;
                dgvFaturalar.Columns.Add("Tarih", "Tarih");
                dgvFaturalar.Columns["Tarih"]!.FillWeight = 85;
                dgvFaturalar.Columns.Add("Gonderen", "Gönderen Ünvan");
                dgvFaturalar.Columns["Gonderen"]!.FillWeight = 240;
                dgvFaturalar.Columns.Add("Vkn", "VKN / TCKN");
                dgvFaturalar.Columns["Vkn"]!.FillWeight = 95;
                dgvFaturalar.Columns.Add("Kalem", "Kalem");
                dgvFaturalar.Columns["Kalem"]!.FillWeight = 60;
                dgvFaturalar.Columns.Add("Toplam", "Genel Toplam");
                dgvFaturalar.Columns["Toplam"]!.FillWeight = 95;

                // A blank invoice number becomes FTR- plus the 1-based position; for example, the
                // third invoice shows FTR-3. A total of zero or less shows a dash instead of an N2
                // amount with the currency sign.
                for (int i = 0; i < faturalar.Count; i++)
                {
                    var f = faturalar[i];
                    string unvan = string.IsNullOrWhiteSpace(f.GonderenUnvan) ? "(Ünvan yok)" : f.GonderenUnvan;
                    dgvFaturalar.Rows.Add(
                        i,
                        !string.IsNullOrWhiteSpace(f.FaturaNo) ? f.FaturaNo : $"FTR-{i + 1}",
                        f.Tarih,
                        unvan,
                        f.GonderenVkn,
                        f.Kalemler.Count,
                        f.GenelToplam > 0 ? $"{f.GenelToplam:N2} ₺" : "-");
                }

                // Both the button and a double-click use this. Negative indexes, such as -1 from a
                // header double-click, and out-of-range rows are ignored. An empty line selection
                // keeps the list open so another invoice can be tried. A non-empty one is
                // appended, the result is set to OK and the list closes.
                void SeciliFaturayiAc(int satir)
                {
                    if (satir < 0 || satir >= dgvFaturalar.Rows.Count) return;
                    int idx = Convert.ToInt32(dgvFaturalar.Rows[satir].Cells["Idx"].Value);
                    var secilenler = FaturaDetayKalemSecPenceresiAc(faturalar[idx]);
                    if (secilenler.Count == 0) return;
                    eklenecekler.AddRange(secilenler);
                    listeFrm.DialogResult = DialogResult.OK;
                    listeFrm.Close();
                }

                // Does nothing when no row is current, for example on an empty invoice list.
                btnAc.Click += (_, _) =>
                {
                    if (dgvFaturalar.CurrentRow != null)
                        SeciliFaturayiAc(dgvFaturalar.CurrentRow.Index);
                };
                dgvFaturalar.CellDoubleClick += (_, e) => SeciliFaturayiAc(e.RowIndex);

                // The fill grid is added before the bottom and top panels so those claim their
                // edges first and the grid fills the space between them.
                listeFrm.Controls.Add(dgvFaturalar);
                listeFrm.Controls.Add(pnlAlt);
                listeFrm.Controls.Add(pnlUst);
                // Blocks until the list closes. By then eklenecekler holds lines only if an
                // invoice was opened and at least one of its lines was added.
                listeFrm.ShowDialog();
                return eklenecekler;
            }

            /// <summary>
            /// Modal picker for one invoice's lines. It returns the ticked lines in invoice order,
            /// or an empty list when closed without adding or when nothing is ticked.
            /// </summary>
            private static List<FaturaSatirDto> FaturaDetayKalemSecPenceresiAc(CekilenFaturaDto fatura)
            {
                var sonuc = new List<FaturaSatirDto>();
                using var detayFrm = new Form
                {
                    Text = "Fatura Detayı: " + fatura.FaturaNo + " - " + fatura.GonderenUnvan,
                    ClientSize = new Size(980, 560),
                    StartPosition = FormStartPosition.CenterParent,
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    MaximizeBox = false,
                    MinimizeBox = false,
                    BackColor = Color.White
                };

                var pnlUst = new Panel
                {
                    Dock = DockStyle.Top, Height = 42,
                    BackColor = Color.FromArgb(248, 250, 252),
                    Padding = new Padding(14, 10, 14, 6)
                };
                var lblBaslik = new Label
                {
                    Text = $"Gönderen: {fatura.GonderenUnvan}   VKN: {fatura.GonderenVkn}   Tarih: {fatura.Tarih}",
                    Dock = DockStyle.Fill,
                    Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                    ForeColor = RenkKoyuBar
                };
                pnlUst.Controls.Add(lblBaslik);

                var pnlAlt = new Panel
                {
                    Dock = DockStyle.Bottom, Height = 62,
                    BackColor = RenkArkaPlan,
                    Padding = new Padding(14, 10, 14, 10)
                };
                var btnTumu = new Button
                {
                    Text = "☑ Tümünü Seç",
                    Location = new Point(14, 11), Size = new Size(120, 40), BackColor = Color.FromArgb(71, 85, 105), ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnTumu.FlatAppearance.BorderSize = 0;
                var btnHicbiri = new Button
                {
                    Text = "☐ Hiçbiri",
                    Location = new Point(142, 11), Size = new Size(120, 40), BackColor = Color.FromArgb(148, 163, 184), ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnHicbiri.FlatAppearance.BorderSize = 0;
                var btnEkle = new Button
                {
                    Text = "✔ Seçilen Kalemleri Mal Kabule Ekle",
                    Dock = DockStyle.Right, Width = 290, BackColor = RenkYesil, ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9.25F, FontStyle.Bold), Cursor = Cursors.Hand
                };
                btnEkle.FlatAppearance.BorderSize = 0;
                pnlAlt.Controls.Add(btnEkle);
                pnlAlt.Controls.Add(btnHicbiri);
                pnlAlt.Controls.Add(btnTumu);

                // Full-row multi-selection only highlights rows; what gets added depends solely on
                // the Sec checkbox column.
                var dgvKalem = ModernGrid();
                dgvKalem.Dock = DockStyle.Fill;
                dgvKalem.MultiSelect = true;
                dgvKalem.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                var colSec = new DataGridViewCheckBoxColumn
                {
                    Name = "Sec",
                    HeaderText = "Seç",
                    FillWeight = 45
                };
                dgvKalem.Columns.Add(colSec);
                dgvKalem.Columns.Add("Barkod", "Barkod");
                dgvKalem.Columns["Barkod"]!.FillWeight = 115;
                dgvKalem.Columns.Add("UrunAdi", "Ürün Adı");
                dgvKalem.Columns["UrunAdi"]!.FillWeight = 260;
                dgvKalem.Columns.Add("Miktar", "Miktar");
                dgvKalem.Columns["Miktar"]!.FillWeight = 70;
                dgvKalem.Columns.Add("AlisFiyat", "Alis Fiyat (KDV dahil)");
                dgvKalem.Columns["AlisFiyat"]!.FillWeight = 85;
                dgvKalem.Columns.Add("Toplam", "Tutar");
                dgvKalem.Columns["Toplam"]!.FillWeight = 90;

                // Each row's Tag holds its position in Kalemler. The add button relies on this to
                // map a grid row back to its line.
                int sira = 0;
                foreach (var k in fatura.Kalemler)
                {
                    // A line starts unticked when it has no barcode and its name is exactly
                    // İskonto (any case) or contains Nakliye. A blank-barcode line named Nakliye
                    // Bedeli starts unticked, but the same name with a barcode stays ticked.
                    bool atla = string.IsNullOrWhiteSpace(k.Barkod)
                        && (k.UrunAdi.Equals("İskonto", StringComparison.OrdinalIgnoreCase)
                            || k.UrunAdi.Equals("Iskonto", StringComparison.OrdinalIgnoreCase)
                            || k.UrunAdi.Contains("Nakliye", StringComparison.OrdinalIgnoreCase));
                    // Quantity keeps up to three decimals and drops trailing zeros, so 2.500 shows
                    // as 2.5 and 3 as 3, with the current culture's separator. Tutar is quantity
                    // times unit price, so 3 at 12.50 gives 37.50 with the currency sign.
                    dgvKalem.Rows[dgvKalem.Rows.Add(
                        !atla,
                        k.Barkod,
                        k.UrunAdi,
                        k.Miktar.ToString("0.###"),
                        $"{k.AlisFiyat:N2}",
                        $"{k.Miktar * k.AlisFiyat:N2} ₺")].Tag = sira++;
                }

                // Toggles the checkbox on any click in the Sec column. A null value counts as
                // unticked, so the first click ticks it. Header clicks (row -1) and other columns
                // are ignored.
                dgvKalem.CellClick += (_, e) =>
                {
                    if (e.RowIndex < 0 || e.ColumnIndex != dgvKalem.Columns["Sec"]!.Index) return;
                    var hucre = dgvKalem.Rows[e.RowIndex].Cells["Sec"];
                    hucre.Value = !(hucre.Value is true);
                };
                // Select-all and select-none set every row, including a trailing new row if the
                // grid shows one. The add button skips that row.
                btnTumu.Click += (_, _) =>
                {
                    foreach (DataGridViewRow r in dgvKalem.Rows)
                        r.Cells["Sec"].Value = true;
                };
                btnHicbiri.Click += (_, _) =>
                {
                    foreach (DataGridViewRow r in dgvKalem.Rows)
                        r.Cells["Sec"].Value = false;
                };
                // Collects the ticked lines by each row's stored position in Kalemler, skipping the
                // new row and any index past the list so the lookup stays in range. OK is set even
                // when nothing is ticked, and the caller then gets an empty list.
                btnEkle.Click += (_, _) =>
                {
                    var isaretli = new List<int>();
                    foreach (DataGridViewRow r in dgvKalem.Rows)
                    {
                        if (r.IsNewRow || r.Tag is not int i || i >= fatura.Kalemler.Count) continue;
                        if (r.Cells["Sec"].Value is true)
                            isaretli.Add(i);
                    }
                    isaretli.Sort();
                    foreach (int i in isaretli)
                        sonuc.Add(fatura.Kalemler[i]);
                    detayFrm.DialogResult = DialogResult.OK;
                    detayFrm.Close();
                };

                // The grid goes in first, then the bottom and top panels, so the docked panels
                // take their edges and the grid fills the middle.
                detayFrm.Controls.Add(dgvKalem);
                detayFrm.Controls.Add(pnlAlt);
                detayFrm.Controls.Add(pnlUst);
                detayFrm.ShowDialog();
                return sonuc;
            }
        }
    }
}

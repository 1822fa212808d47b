/*
 * Shows a weighing dialog for one product. A kilogram box and an amount box recompute each other
 * through the product's unit price, and two large labels mirror both values. The quick weight and
 * quick amount buttons only write into those boxes, so every change goes through the same two
 * TextChanged handlers. When the form is shown it opens the first serial port found. Incoming
 * bytes are buffered into lines on the port's event thread, parsed to kilograms and passed to the
 * UI thread, where they are written into the kilogram box. Confirming stores a positive weight in
 * TartilanKg and closes with OK, and closing the form always shuts the port.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace RalroRa
{
    public class PosTeraziTartimForm : MarketDialogBase
    {
        private decimal _tartilanKg;
        /// <summary>
        /// Set only by the confirm button, and only to a value above zero, so callers should read
        /// it after the dialog returns OK.
        /// </summary>
        public decimal TartilanKg
        {
            get
            {
                return _tartilanKg;
            }
            private set
            {
                _tartilanKg = value;
            }
        }

        // --- VERİ HATTI (DATA ACQUISITION) MOTORLARI ---
        private readonly System.IO.Ports.SerialPort _teraziPort;
        /// <summary>
        /// Collects raw text across DataReceived calls until a line terminator arrives, or eight
        /// characters while no terminator has been seen; apart from the clear before opening, it
        /// is only touched on the port's event thread.
        /// </summary>
        private readonly StringBuilder _seriTampon;
        private bool _satirSonuGoruldu;
        private bool _gramOlarakGeliyor;
        /// <summary>
        /// Holds the last line that parsed successfully; an identical following line is dropped, so
        /// a steady scale does not rewrite the box on every packet.
        /// </summary>
        private string _sonHamVeri;
        /// <summary>
        /// Compiled once and shared by all instances; its first match in a line is the text that
        /// gets parsed as the weight.
        /// </summary>
        private static readonly Regex _sayiDeseni = new Regex(va.aff.Np(), RegexOptions.Compiled);

        public PosTeraziTartimForm(MarketUrun urun)
        {
            // Terazi portu ve tampon bellek havuzları başlatılıyor
            _teraziPort = new SerialPort();
            _seriTampon = new StringBuilder();
            _sonHamVeri = string.Empty;

            // Names longer than 28 characters are cut to 27 and given a suffix, so a 30-character
            // name shows its first 27 characters plus that suffix.
            string km = urun.UrunAdi.Length > 28 ? urun.UrunAdi.Substring(0, 27) + va.aff.je() : urun.UrunAdi;
            Kur(va.aff.ND(), $"{va.aff.Nd()}{km}{va.aff.NE()}{urun.SatisFiyati.ToString(va.aff.cD())}{va.aff.Ne()}", 620, 540, Color.FromArgb(202, 138, 4));
            TableLayoutPanel hb = new TableLayoutPanel
            {
                Location = new Point(20, 12),
                Size = new Size(560, 96),
                BackColor = Color.FromArgb(15, 23, 42),
                ColumnCount = 2,
                RowCount = 1,
                Padding = new Padding(8)
            };
            hb.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            hb.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));

            // --- SOL LED PANEL: ANLIK AĞIRLIK (KG) ---
            Panel koP = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(22, 32, 58),
                Margin = new Padding(4),
                Padding = new Padding(10, 6, 10, 6)
            };

            Label lblKgBaslik = new Label
            {
                Text = va.aff.NF(),
                Font = new Font(va.aff.K(), 8.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(56, 189, 248),
                Dock = DockStyle.Top,
                Height = 18
            };

            Label lblLedAgirlik = new Label
            {
                Text = va.aff.Nf(),
                Font = new Font(va.aff.ah(), 22.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(74, 222, 128), // LED Canlı Yeşil
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft
            };

            koP.Controls.Add(lblLedAgirlik);
            koP.Controls.Add(lblKgBaslik);

            // --- SAĞ LED PANEL: ANLIK TUTAR (TL) ---
            Panel szP = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(22, 32, 58),
                Margin = new Padding(4),
                Padding = new Padding(10, 6, 10, 6)
            };

            Label lblSzBaslik = new Label
            {
                Text = $"{va.aff.NG()}{urun.SatisFiyati.ToString(va.aff.cD())}{va.aff.Ng()}",
                Font = new Font(va.aff.K(), 8.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(148, 163, 184),
                Dock = DockStyle.Top,
                Height = 18,
                TextAlign = ContentAlignment.TopRight
            };

            // Starts at half the unit price, e.g. 40 × 0.5 = 20.00, the same starting value as the
            // amount box below.
            Label lblLedTutar = new Label
            {
                Text = (urun.SatisFiyati * 0.5M).ToString(va.aff.cD()) + va.aff.cd(),
                Font = new Font(va.aff.ah(), 22.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(250, 204, 21), // LED Amber/Altın Sarı
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleRight
            };

            szP.Controls.Add(lblLedTutar);
            szP.Controls.Add(lblSzBaslik);

            hb.Controls.Add(koP, 0, 0);
            hb.Controls.Add(szP, 1, 0);
            PnlGovde.Controls.Add(hb);

            Label z1 = new Label { Text = va.aff.NH(), Location = new Point(20, 120), AutoSize = true, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            var kg = new TextBox { Text = va.aff.Nh(), Location = new Point(20, 144), Width = 268, Font = new Font(va.aff.ah(), 15F, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), TextAlign = HorizontalAlignment.Center };
            Label z2 = new Label { Text = va.aff.NI(), Location = new Point(312, 120), AutoSize = true, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), ForeColor = Form1.RenkYesil };
            var tl = new TextBox { Text = (urun.SatisFiyati * 0.5M).ToString(va.aff.cb()), Location = new Point(312, 144), Width = 268, Font = new Font(va.aff.ah(), 15F, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil, TextAlign = HorizontalAlignment.Center };
            // Shared by both handlers: while one handler writes the other box, the other handler
            // sees the flag set and returns. This stops an endless back-and-forth and keeps a
            // typed value from being overwritten by its own rounded echo.
            bool kilit = false;


            kg.TextChanged += delegate
            {
                if (kilit) return;
                kilit = true;
                // Invalid or negative text is ignored and leaves the other box and the displays as
                // they were. Example: 0.5 kg at a price of 40 gives an amount of 20.00.
                if (decimal.TryParse(kg.Text.Replace(va.aff.Cu(), va.aff.CL()), out decimal k) && k >= 0)
                {
                    decimal t = Math.Round(k * urun.SatisFiyati, 2);
                    tl.Text = t.ToString(va.aff.cb());
                    lblLedAgirlik.Text = k.ToString(va.aff.Mf()) + va.aff.kx();
                    lblLedTutar.Text = t.ToString(va.aff.cD()) + va.aff.cd();
                }
                kilit = false;
            };
            tl.TextChanged += delegate
            {
                if (kilit) return;
                kilit = true;
                // Skipped when the price is zero, which would divide by zero. Example: 25 at a
                // price of 40 gives 25 / 40 = 0.625 kg, rounded to three places.
                if (decimal.TryParse(tl.Text.Replace(va.aff.Cu(), va.aff.CL()), out decimal t) && t >= 0 && urun.SatisFiyati > 0)
                {
                    decimal k = Math.Round(t / urun.SatisFiyati, 3);
                    kg.Text = k.ToString(va.aff.kN());
                    lblLedAgirlik.Text = k.ToString(va.aff.Mf()) + va.aff.kx();
                    lblLedTutar.Text = t.ToString(va.aff.cD()) + va.aff.cd();
                }
                kilit = false;
            };
            // kg must stay the first TextBox added to PnlGovde, because KgKutusunaAktar finds the
            // box for scale readings by taking the first TextBox in it.
            PnlGovde.Controls.AddRange(new Control[] { z1, kg, z2, tl });
            Label z3 = new Label { Text = va.aff.Ni(), Location = new Point(20, 192), AutoSize = true, Font = new Font(va.aff.K(), 9F, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139) };
            PnlGovde.Controls.Add(z3);
            TableLayoutPanel gr = new TableLayoutPanel { Location = new Point(17, 214), Size = new Size(566, 118), ColumnCount = 4, RowCount = 2 };
            for (int i = 0; i < 4; i++)
            {
                gr.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            }
            for (int j = 0; j < 2; j++)
            {
                gr.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            }
            (string, decimal)[] gm = new(string, decimal)[]
            {
                (va.aff.NJ(), 0.1M),
                (va.aff.Nj(), 0.2M),
                (va.aff.NK(), 0.25M),
                (va.aff.Nk(), 0.5M),
                (va.aff.NL(), 0.75M),
                (va.aff.Nl(), 1.0M),
                (va.aff.NM(), 1.5M),
                (va.aff.Nm(), 2.0M)
            };
            // Eight entries fill the 4×2 grid left to right, then the second row: entry 5 goes to
            // column 5 % 4 = 1, row 5 / 4 = 1. Each label shows the price of its weight, e.g. 0.25
            // × 40 = 10.
            for (int x = 0; x < gm.Length; x++)
            {
                // Copied per iteration so each click handler captures its own entry; the loop
                // variable x is shared by all iterations, and capturing it would give every button
                // the value after the loop.
                var gItem = gm[x];
                var btnGram = new Button
                {
                    Text = $"{gItem.Item1}{va.aff.ao()}{(gItem.Item2 * urun.SatisFiyati).ToString(va.aff.cD())}{va.aff.Ng()}",
                    Dock = DockStyle.Fill,
                    Margin = new Padding(3),
                    BackColor = Color.FromArgb(241, 245, 249),
                    ForeColor = Form1.RenkKoyuBar,
                    Font = new Font(va.aff.K(), 9F, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat,
                    Cursor = Cursors.Hand
                };
                btnGram.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
                // Only sets the kilogram text; the amount box and both displays follow through
                // kg.TextChanged.
                btnGram.Click += delegate { kg.Text = gItem.Item2.ToString(va.aff.Mf()); };
                gr.Controls.Add(btnGram, x % 4, x / 4);
            }
            PnlGovde.Controls.Add(gr);
            Label z4 = new Label { Text = va.aff.NN(), Location = new Point(20, 340), AutoSize = true, Font = new Font(va.aff.K(), 9F, FontStyle.Bold), ForeColor = Form1.RenkYesil };
            PnlGovde.Controls.Add(z4);
            TableLayoutPanel tr = new TableLayoutPanel { Location = new Point(17, 362), Size = new Size(566, 46), ColumnCount = 5, RowCount = 1 };
            for (int k = 0; k < 5; k++)
            {
                tr.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
            }
            int[] tl2 = new int[] { 25, 50, 100, 150, 200 };
            for (int z5 = 0; z5 < tl2.Length; z5++)
            {
                // Copied for the same capture reason as gItem; the click sets the amount box,
                // whose handler then derives the weight.
                var tut = tl2[z5];
                var btnTutar = new Button
                {
                    Text = $"{tut}{va.aff.Nn()}",
                    Dock = DockStyle.Fill,
                    Margin = new Padding(3),
                    BackColor = Color.FromArgb(220, 252, 231),
                    ForeColor = Form1.RenkYesil,
                    Font = new Font(va.aff.K(), 9F, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat,
                    Cursor = Cursors.Hand
                };
                btnTutar.FlatAppearance.BorderColor = Color.FromArgb(134, 239, 172);
                btnTutar.Click += delegate { tl.Text = tut.ToString(); };
                tr.Controls.Add(btnTutar, z5, 0);
            }
            PnlGovde.Controls.Add(tr);
            var onay = AltButonlar(va.aff.NO(), 0, Form1.RenkYesil);
            AcceptButton = onay;
            onay.Click += delegate
            {
                // Zero, negative or unparsable weights do nothing, so the dialog stays open until
                // a positive weight is entered.
                if (decimal.TryParse(kg.Text.Replace(va.aff.Cu(), va.aff.CL()), out decimal v) && v > 0)
                {
                    TartilanKg = v;
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };

            // --- SERİ PORT (VERİ HATTI) OLAYLARINI KAYDET ---
            _teraziPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(TeraziPort_DataReceived);

            // Form ekranda görünür görünmez terazi dinlemeye başlasın
            Shown += (s, e) => TeraziPortunuBaslat();
            // Closing the form always closes the port, so the port can be opened again later.
            FormClosing += (s, e) => TeraziPortunuKapat();
        }

        // ==========================================================
        // TERAZİ VERİ HATTI DİNLEYİCİLERİ VE İŞLEME SİSTEMİ
        // ==========================================================
        private void TeraziPortunuBaslat()
        {
            try
            {
                TeraziPortunuKapat(); // Emniyet için önce önceki oturumu temizle

                // Takes the first port name in case-insensitive ordinal order, so COM1 wins over
                // COM3, but COM10 sorts before COM2 because the comparison goes character by
                // character.
                string? portAdi = System.IO.Ports.SerialPort.GetPortNames()
                    .OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
                    .FirstOrDefault();

                // Terazi takılı değilse hiçbir şey yapma ve sessizce çık
                if (string.IsNullOrWhiteSpace(portAdi)) return;

                _teraziPort.PortName = portAdi;
                // Fixed line settings: 9600 baud, 8 data bits, no parity, one stop bit and no
                // handshaking, with DTR and RTS raised.
                _teraziPort.BaudRate = 9600;
                _teraziPort.Parity = System.IO.Ports.Parity.None;
                _teraziPort.DataBits = 8;
                _teraziPort.StopBits = System.IO.Ports.StopBits.One;
                _teraziPort.Handshake = System.IO.Ports.Handshake.None;
                _teraziPort.DtrEnable = true;
                _teraziPort.RtsEnable = true;
                _teraziPort.ReadTimeout = 500;
                _teraziPort.Encoding = System.Text.Encoding.ASCII;

                // Emptied before opening so leftover partial text from an earlier session cannot
                // join the first new line.
                _seriTampon.Clear();
                _satirSonuGoruldu = false;
                // Any failure here is swallowed by the catch and leaves the port closed; the boxes
                // still work when filled by hand.
                _teraziPort.Open();
            }
            catch (Exception)
            {
                // Port meşgulse veya teknik bir okuma hatası varsa sessizce devam et
            }
        }

        private void TeraziPortunuKapat()
        {
            // Acts only on an open port, and errors while closing are swallowed, so calling this
            // from FormClosing or before reopening cannot throw.
            try
            {
                if (_teraziPort.IsOpen)
                {
                    _teraziPort.DiscardInBuffer();
                    _teraziPort.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// SerialPort raises this event on a secondary thread, not the UI thread, so this method
        /// only touches the buffer and hands results on through HamSatiriIsle.
        /// </summary>
        private void TeraziPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Any exception is swallowed so a bad read never surfaces on the port thread; text
            // already appended stays in the buffer.
            try
            {
                // The event can still arrive just after the port was closed, so reading is skipped
                // in that case.
                if (!_teraziPort.IsOpen) return;
                string gelenVeri = _teraziPort.ReadExisting();
                if (string.IsNullOrEmpty(gelenVeri)) return;

                // Geleni tampon havuzumuza dök
                _seriTampon.Append(gelenVeri);
                string tamponString = _seriTampon.ToString();

                // Satır sonu gelmiş mi kontrol et (\r veya \n)
                int sonTikAdef = tamponString.LastIndexOfAny(new[] { '\r', '\n' });
                if (sonTikAdef >= 0)
                {
                    _satirSonuGoruldu = true;
                    // Satırı al ve temizle
                    string tamHamSatir = tamponString.Substring(0, sonTikAdef);

                    // Tamponda biten satırı sil, kalanları tutmaya devam et
                    _seriTampon.Remove(0, sonTikAdef + 1);

                    // Eğer paket içinde birden fazla bilgi varsa (örn: \n ile ayrılmışsa) onları da böl
                    string[] miniSatirlar = tamHamSatir.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Every complete line in the packet is passed on in order; the duplicate check
                    // in HamSatiriIsle drops repeats.
                    foreach (string satir in miniSatirlar)
                    {
                        HamSatiriIsle(satir);
                    }
                }
                else if (!_satirSonuGoruldu && tamponString.Length >= 8)
                {
                    // Satır sonu gelmeden tampon dolduysa eldekini işle ve tamponu boşalt
                    HamSatiriIsle(tamponString);
                    // While the scale has sent no terminator, text is treated as a whole reading
                    // once it reaches eight characters, e.g. "  12.345", and the buffer is then emptied.
                    _seriTampon.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns one raw line into kilograms and sends it to the kilogram box; it returns without
        /// effect for blank, repeated, unmatched, unparsable or negative lines.
        /// </summary>
        private void HamSatiriIsle(string hamSatir)
        {
            string temizSatir = hamSatir.Trim();
            if (string.IsNullOrWhiteSpace(temizSatir) || temizSatir == _sonHamVeri) return; // Gereksiz tekrarları önle

            Match mac = _sayiDeseni.Match(temizSatir);
            if (!mac.Success) return;

            // The comma becomes a dot and parsing uses the invariant culture, so 1,250 and 1.250
            // both give 1.250 whatever the machine's culture is.
            if (!decimal.TryParse(mac.Value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal okunanAgirlik) || okunanAgirlik < 0) return;

            // Gram olarak gelen değeri kiloya çevir
            bool lbVarMi = Regex.IsMatch(temizSatir, va.aff.No(), RegexOptions.IgnoreCase) && !temizSatir.Contains(va.aff.NP(), StringComparison.OrdinalIgnoreCase);
            // Divided by 1000 when _gramOlarakGeliyor is set, or when the line matches the pattern
            // from va.aff.No() without containing va.aff.NP(): 1250 becomes 1.250. Otherwise the
            // value is only rounded to three places.
            if (_gramOlarakGeliyor || lbVarMi)
            {
                okunanAgirlik = Math.Round(okunanAgirlik / 1000m, 3);
            }
            else
            {
                okunanAgirlik = Math.Round(okunanAgirlik, 3);
            }

            // Recorded only after a successful parse, so a rejected line never blocks the next
            // valid one.
            _sonHamVeri = temizSatir;

            // UI Thread (Görsel Ana Kontrol) üzerine göndererek pencereyi kitlemeden yansıt
            if (IsDisposed || !IsHandleCreated) return;
            // From the port thread the update is posted with BeginInvoke, which does not wait, so
            // the UI never blocks the port thread; a disposed form or one without a handle gets no
            // update.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => KgKutusunaAktar(okunanAgirlik)));
                return;
            }

            KgKutusunaAktar(okunanAgirlik);
        }

        /// <summary>
        /// Okunan ağırlığı ekrandaki KG kutusuna aktarır.
        /// </summary>
        private void KgKutusunaAktar(decimal kgDegeri)
        {
            // Takes the first TextBox in PnlGovde, which is kg given the order the constructor
            // adds controls in.
            var txtKg = PnlGovde.Controls.OfType<TextBox>().FirstOrDefault();
            // Writing Text raises kg.TextChanged, so the amount box and both displays update
            // exactly as if the weight had been typed.
            if (txtKg != null)
            {
                // Sürekli akan terazi verisi kutuyu kilitlemesin, sadece en son okunana atama yap
                txtKg.Text = kgDegeri.ToString(va.aff.Mf(), CultureInfo.GetCultureInfo(va.aff.eo()));
            }
        }
    }
}

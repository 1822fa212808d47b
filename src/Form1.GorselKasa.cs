/*
 * Builds the whole sales page inside pnlContent as three columns: the basket column (scale
 * readout, barcode box, basket grid, totals and options), a middle column with a keypad and
 * payment buttons, and a right column of category buttons over a product card area. Controls that
 * other form methods read or update later, such as txtBarkodGiris, txtAlinanPara, txtIskonto,
 * lblParaUstu, lblDevToplam, dgvPosSepet, lblPosKarBilgi and btnIadeModu, are stored in form
 * fields, and the rest stay local. The handlers only route input to other form methods, and the
 * totals refresh through DurumuYenile whenever the money or discount box changes. The method ends
 * by applying card settings, refreshing the basket and the profit line, and focusing the barcode
 * box.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Security.AccessControl;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using RalroRa.SaasApi;
using MarketVeritabani;
using SocketIOClient;

namespace RalroRa;

public partial class Form1 : Form
{
	/// <summary>
	/// Every control and handler is created anew on each call, and the field-held controls are
	/// reassigned to the new instances.
	/// </summary>
	private void SayfaGorselPluPosCiz()
	{
		// Gives all payment buttons the same flat, fill-docked style with white bold text, so only
		// the label and colour vary; removing the border leaves just the fill colour visible.
		Button PayBtn(string ax, Color ay)
		{
			Button val = new Button
			{
				Text = ax,
				Dock = DockStyle.Fill,
				Margin = new Padding(3),
				FlatStyle = FlatStyle.Flat,
				BackColor = ay,
				ForeColor = Color.White,
				Font = new Font(EKRAN_FONT, 9f, FontStyle.Bold),
				Cursor = Cursors.Hand
			};
			val.FlatAppearance.BorderSize = 0;
			return val;
		}
		pnlContent.BackColor = Color.FromArgb(24, 34, 47);
		// The three columns share the width 38/21/41 percent (summing to 100): basket, keypad and
		// actions, and product cards.
		TableLayoutPanel val2 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 3,
			RowCount = 1,
			Padding = new Padding(6),
			ColumnStyles = 
			{
				new ColumnStyle(SizeType.Percent, 38f),
				new ColumnStyle(SizeType.Percent, 21f),
				new ColumnStyle(SizeType.Percent, 41f)
			}
		};
		Panel val3 = new Panel
		{
			Dock = DockStyle.Fill,
			Padding = new Padding(4)
		};
		// The 152 px header holds the weight, price-unit and unit-price labels and the barcode box
		// at fixed positions.
		Panel val4 = new Panel
		{
			Dock = DockStyle.Top,
			Height = 152,
			BackColor = Color.FromArgb(30, 41, 59),
			Padding = new Padding(10, 8, 10, 8)
		};
		Label lblAgirlik = new Label
		{
			Text = "0.000 kg",
			Location = new Point(10, 4),
			Size = new Size(380, 28),
			Font = new Font(EKRAN_FONT, 14.5f, FontStyle.Bold),
			ForeColor = Color.FromArgb(56, 189, 248)
		};
		Label val5 = new Label
		{
			Text = "₺ / kg",
			Location = new Point(10, 34),
			Size = new Size(380, 22),
			Font = new Font(EKRAN_FONT, 11f, FontStyle.Bold),
			ForeColor = Color.FromArgb(148, 163, 184)
		};
		Label lblBirimTl = new Label
		{
			Text = "Birim: 0.00 ₺",
			Location = new Point(10, 58),
			Size = new Size(380, 24),
			Font = new Font(EKRAN_FONT, 12f, FontStyle.Bold),
			ForeColor = Color.FromArgb(250, 204, 21)
		};
		// Anchored left and right, the barcode box stretches with the header, while the labels
		// above keep their fixed 380 px width.
		txtBarkodGiris = new TextBox
		{
			PlaceholderText = "Barkod / PLU... Enter",
			Location = new Point(10, 92),
			Size = new Size(440, 44),
			Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
			Font = new Font(EKRAN_FONT_2, 13f, FontStyle.Bold),
			BackColor = Color.FromArgb(15, 23, 42),
			ForeColor = Color.FromArgb(254, 249, 195),
			BorderStyle = BorderStyle.FixedSingle
		};
		txtBarkodGiris.KeyDown += delegate(object s, KeyEventArgs e)
		{
			// The text is trimmed and the box cleared before PosBarkodArama runs, so the box is
			// already empty for the next scan whatever the lookup does; SuppressKeyPress keeps
			// Enter from being typed into the box.
			if (e.KeyCode == Keys.Enter)
			{
				e.SuppressKeyPress = true;
				string text = txtBarkodGiris.Text.Trim();
				txtBarkodGiris.Clear();
				PosBarkodArama(text);
			}
			else if (e.KeyCode == Keys.F5)
			{
				e.Handled = true;
				UrunAra();
			}
			else if (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F11)
			{
				// A function key maps to a card position by its offset from F1: F1 gives 0, F3
				// gives 2, F11 gives 10.
				int num = e.KeyCode - Keys.F1;
				e.Handled = true;
				e.SuppressKeyPress = true;
				// A card is clicked only when the index lies inside pnlKartlar.Controls and the
				// admin lock is off; for example, with 3 cards F7 (index 6) does nothing. When
				// return mode is on, its state is reset before the click.
				if (num < pnlKartlar.Controls.Count && !adminKilitli)
				{
					if (posIadeModu)
					{
						PosIadeDurumSifirla();
					}
					((Button)pnlKartlar.Controls[num]).PerformClick();
				}
			}
		};
		val4.Controls.AddRange(new Control[4] { lblAgirlik, val5, lblBirimTl, txtBarkodGiris });
		// The footer is 208 px: its six rows take 42+34+32+28+32+24 = 192 px, plus 6 px of top and
		// bottom padding.
		Panel val6 = new Panel
		{
			Dock = DockStyle.Bottom,
			Height = 208,
			BackColor = Color.FromArgb(15, 23, 42),
			Padding = new Padding(8, 6, 8, 6)
		};
		TableLayoutPanel val7 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 1,
			RowCount = 6,
			RowStyles = 
			{
				new RowStyle(SizeType.Absolute, 42f),
				new RowStyle(SizeType.Absolute, 34f),
				new RowStyle(SizeType.Absolute, 32f),
				new RowStyle(SizeType.Absolute, 28f),
				new RowStyle(SizeType.Absolute, 32f),
				new RowStyle(SizeType.Absolute, 24f)
			}
		};
		// The first footer row is split 44/56 between the remaining-amount label and the
		// carried-total label.
		TableLayoutPanel val8 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 2,
			RowCount = 1,
			ColumnStyles = 
			{
				new ColumnStyle(SizeType.Percent, 44f),
				new ColumnStyle(SizeType.Percent, 56f)
			}
		};
		// With UseMnemonic off, an ampersand in the text is shown literally instead of marking an
		// access key.
		lblParaUstu = new Label
		{
			Text = "KALAN: 0.00 ₺",
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleLeft,
			Font = new Font(EKRAN_FONT_2, 12f, FontStyle.Bold),
			ForeColor = Color.FromArgb(250, 204, 21),
			UseMnemonic = false
		};
		lblDevToplam = new Label
		{
			Text = "DEVREDEN TOPLAM: 0.00 ₺",
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleRight,
			Font = new Font(EKRAN_FONT, 14f, FontStyle.Bold),
			ForeColor = Color.FromArgb(74, 222, 128),
			UseMnemonic = false
		};
		val8.Controls.Add(lblParaUstu, 0, 0);
		val8.Controls.Add(lblDevToplam, 1, 0);
		// Two AutoSize columns for the labels, two 50 percent columns for the boxes, and a fixed
		// 96 px column for the note button.
		TableLayoutPanel val9 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 5,
			RowCount = 1,
			ColumnStyles = 
			{
				new ColumnStyle(SizeType.AutoSize),
				new ColumnStyle(SizeType.Percent, 50f),
				new ColumnStyle(SizeType.AutoSize),
				new ColumnStyle(SizeType.Percent, 50f),
				new ColumnStyle(SizeType.Absolute, 96f)
			}
		};
		TextBox val10 = new TextBox
		{
			Text = "0",
			Dock = DockStyle.Fill,
			Font = new Font(EKRAN_FONT_2, 10.5f, FontStyle.Bold),
			BackColor = Color.FromArgb(30, 41, 59),
			ForeColor = Color.FromArgb(74, 222, 128),
			BorderStyle = BorderStyle.FixedSingle,
			Margin = new Padding(3, 3, 6, 3)
		};
		txtAlinanPara = val10;
		// Every edit to the received amount reruns DurumuYenile, so the remaining amount follows
		// each keystroke.
		txtAlinanPara.TextChanged += delegate
		{
			DurumuYenile();
		};
		// The discount box is read-only unless the active user has YetkiFiyatIndirim; the
		// permission is read only when the page is built.
		TextBox val11 = new TextBox
		{
			Text = "0",
			Dock = DockStyle.Fill,
			Font = new Font(EKRAN_FONT_2, 10.5f, FontStyle.Bold),
			BackColor = Color.FromArgb(30, 41, 59),
			ForeColor = Color.FromArgb(250, 204, 21),
			BorderStyle = BorderStyle.FixedSingle,
			Margin = new Padding(3, 3, 6, 3),
			ReadOnly = !AktifKullanici.YetkiFiyatIndirim
		};
		txtIskonto = val11;
		txtIskonto.TextChanged += delegate
		{
			DurumuYenile();
		};
		Button val12 = new Button
		{
			Text = "NOT AL",
			Dock = DockStyle.Fill,
			FlatStyle = FlatStyle.Flat,
			Margin = new Padding(2, 2, 0, 2),
			BackColor = RenkTuruncu,
			ForeColor = Color.White,
			Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
			Cursor = Cursors.Hand
		};
		val12.FlatAppearance.BorderSize = 0;
		val12.Click += delegate
		{
			// The note window gets the basket and the current note key. Only OK stores the
			// returned key, saves and redraws the basket, and focus returns to the form either
			// way.
			SiparisNotuPenceresi frm = new SiparisNotuPenceresi(posSepeti, siparisNotuKey)
			{
				Icon = this.Icon
			};
			if (frm.ShowDialog(this) == DialogResult.OK)
			{
				siparisNotuKey = frm.NotAnahtari;
				DegisikligiKaydet();
				PosSepetGuncelle();
			}
			this.Focus();
		};
		val9.Controls.Add(new Label
		{
			Text = "PARA:",
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleLeft,
			Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
			ForeColor = Color.White,
			AutoSize = true
		}, 0, 0);
		val9.Controls.Add(txtAlinanPara, 1, 0);
		val9.Controls.Add(new Label
		{
			Text = "ISK.:",
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleLeft,
			Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
			ForeColor = Color.White,
			AutoSize = true
		}, 2, 0);
		val9.Controls.Add(txtIskonto, 3, 0);
		val9.Controls.Add(val12, 4, 0);
		TableLayoutPanel val13 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 6,
			RowCount = 1
		};
		// Six equal columns at 16.66 percent (99.96 in total) hold four banknote buttons, TAM and
		// Sil.
		for (int i = 0; i < 6; i++)
		{
			val13.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));
		}
		val13.Controls.Add(HizliParaButonu("20₺", 20m, Color.FromArgb(51, 65, 85)), 0, 0);
		val13.Controls.Add(HizliParaButonu("50₺", 50m, Color.FromArgb(51, 65, 85)), 1, 0);
		val13.Controls.Add(HizliParaButonu("100₺", 100m, Color.FromArgb(51, 65, 85)), 2, 0);
		val13.Controls.Add(HizliParaButonu("200₺", 200m, Color.FromArgb(51, 65, 85)), 3, 0);
		// TAM passes decimal.MinusOne instead of a banknote value.
		val13.Controls.Add(HizliParaButonu("TAM", decimal.MinusOne, RenkTeal), 4, 0);
		Button val14 = new Button
		{
			Text = "Sil",
			Dock = DockStyle.Fill,
			FlatStyle = FlatStyle.Flat,
			Margin = new Padding(1),
			BackColor = RenkKirmizi,
			ForeColor = Color.White,
			Font = new Font(EKRAN_FONT, 7.5f, FontStyle.Bold),
			Cursor = Cursors.Hand
		};
		val14.FlatAppearance.BorderSize = 0;
		val14.Click += delegate
		{
			// Changing the two boxes triggers DurumuYenile through TextChanged only when their
			// text was not already "0". txtDevredenBakiye and plu_islem raise no event, so the
			// closing call is what refreshes after they are reset.
			txtAlinanPara.Text = "0";
			txtIskonto.Text = "0";
			txtDevredenBakiye = 0.0;
			plu_islem = false;
			DurumuYenile();
		};
		val13.Controls.Add(val14, 5, 0);
		TableLayoutPanel val15 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 2,
			RowCount = 1,
			ColumnStyles = 
			{
				new ColumnStyle(SizeType.Percent, 68f),
				new ColumnStyle(SizeType.Percent, 32f)
			}
		};
		CheckBox val16 = new CheckBox
		{
			Text = "🖨️ POS Fiş Yazdır",
			Checked = MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir,
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleLeft,
			Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
			ForeColor = Color.FromArgb(148, 163, 184),
			Cursor = Cursors.Hand
		};
		chkPosFisYazdir = val16;
		// Each toggle writes the choice to Veri and saves the settings at once, so it persists
		// across restarts.
		chkPosFisYazdir.CheckedChanged += delegate
		{
			MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir = chkPosFisYazdir.Checked;
			VeritabaniIslemleri.AyarlariKaydet();
		};
		CheckBox val17 = new CheckBox
		{
			Text = "📈 Zarar/Kar Göster",
			Checked = MarketVeritabani.Veri.PosKarGoster,
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleRight,
			Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
			ForeColor = Color.FromArgb(250, 204, 21),
			Cursor = Cursors.Hand
		};
		chkPosKarGoster = val17;
		// Shows or hides the profit line and recomputes it before the choice is persisted.
		chkPosKarGoster.CheckedChanged += delegate
		{
			lblPosKarBilgi.Visible = chkPosKarGoster.Checked;
			PosKarBilgisiniGuncelle();
			MarketVeritabani.Veri.PosKarGoster = chkPosKarGoster.Checked;
			VeritabaniIslemleri.AyarlariKaydet();
		};
		val15.Controls.Add(chkPosFisYazdir, 0, 0);
		val15.Controls.Add(chkPosKarGoster, 1, 0);
		// Six columns: three total buttons, TEMİZLE, and the return button spanning the last two.
		TableLayoutPanel tlpPos = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 6,
			RowCount = 1
		};
		for (int j = 0; j < 6; j++)
		{
			tlpPos.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));
		}
		string[] array = new string[3] { "TOPLAM", "KASA", "YAZDIR" };
		// TOPLAM, KASA and YAZDIR all open the same PosToplamSayfasiAc.
		foreach (string text in array)
		{
			Button val18 = new Button
			{
				Text = text.Replace("💾 ", ""),
				Dock = DockStyle.Fill,
				FlatStyle = FlatStyle.Flat,
				Margin = new Padding(1),
				BackColor = Color.FromArgb(51, 65, 85),
				ForeColor = Color.White,
				Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
				Cursor = Cursors.Hand
			};
			val18.FlatAppearance.BorderSize = 0;
			val18.Click += delegate
			{
				PosToplamSayfasiAc();
			};
			tlpPos.Controls.Add(val18);
		}
		Button val19 = new Button
		{
			Text = "🗑️ TEMİZLE",
			Dock = DockStyle.Fill,
			FlatStyle = FlatStyle.Flat,
			Margin = new Padding(1),
			BackColor = RenkTeal,
			ForeColor = Color.White,
			Font = new Font(EKRAN_FONT, 7.5f, FontStyle.Bold),
			Cursor = Cursors.Hand
		};
		val19.FlatAppearance.BorderSize = 0;
		val19.Click += delegate
		{
			PosSepetTemizle();
		};
		tlpPos.Controls.Add(val19);
		// The label and colour reflect posIadeModu at build time: red with "İADE AÇIK" when return
		// mode is on, grey otherwise.
		Button val20 = new Button
		{
			Text = posIadeModu ? "↩️ İADE AÇIK" : "↩️ İADE (İSTİSNAI)",
			Dock = DockStyle.Fill,
			FlatStyle = FlatStyle.Flat,
			Margin = new Padding(1),
			BackColor = (posIadeModu ? RenkKirmizi : Color.FromArgb(71, 85, 105)),
			ForeColor = Color.White,
			Font = new Font(EKRAN_FONT, 7.5f, FontStyle.Bold),
			Cursor = Cursors.Hand
		};
		btnIadeModu = val20;
		btnIadeModu.FlatAppearance.BorderSize = 0;
		btnIadeModu.Click += delegate
		{
			PosKarsiliksizIadeIstisnai();
		};
		tlpPos.Controls.Add(btnIadeModu);
		tlpPos.SetColumnSpan(btnIadeModu, 2);
		// Created after the profit checkbox handler that refers to it, but before the page can be
		// clicked; its visibility starts from the checkbox state.
		lblPosKarBilgi = new Label
		{
			Text = "💡 Zarar/Kar: 0.00 ₺ (0.0%)",
			Dock = DockStyle.Fill,
			TextAlign = ContentAlignment.MiddleRight,
			Font = new Font(EKRAN_FONT_2, 9f, FontStyle.Bold),
			ForeColor = Color.FromArgb(74, 222, 128),
			Visible = chkPosKarGoster.Checked,
			UseMnemonic = false
		};
		// Stacks the footer rows top to bottom: totals, money and discount, quick cash, options,
		// actions, profit line.
		val7.Controls.Add(val8, 0, 0);
		val7.Controls.Add(val9, 0, 1);
		val7.Controls.Add(val13, 0, 2);
		val7.Controls.Add(val15, 0, 3);
		val7.Controls.Add(tlpPos, 0, 4);
		val7.Controls.Add(lblPosKarBilgi, 0, 5);
		val6.Controls.Add(val7);
		dgvPosSepet = ModernGrid();
		dgvPosSepet.BackgroundColor = Color.FromArgb(30, 41, 59);
		dgvPosSepet.GridColor = Color.FromArgb(51, 65, 85);
		dgvPosSepet.DefaultCellStyle.BackColor = Color.FromArgb(30, 41, 59);
		dgvPosSepet.DefaultCellStyle.ForeColor = Color.White;
		dgvPosSepet.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(36, 49, 70);
		dgvPosSepet.DefaultCellStyle.SelectionBackColor = Color.FromArgb(37, 99, 235);
		dgvPosSepet.DefaultCellStyle.SelectionForeColor = Color.White;
		// FillWeight values are relative, so with the other columns at their weights, Miktar_Kg at
		// 115 is the widest.
		dgvPosSepet.Columns.Add("Urun", "Urun");
		dgvPosSepet.Columns["Urun"].FillWeight = 70f;
		dgvPosSepet.Columns.Add("Miktar_Kg", "MIKTAR / KG");
		dgvPosSepet.Columns["Miktar_Kg"].FillWeight = 115f;
		dgvPosSepet.Columns.Add("Birim_Fiyat", "Birim_Fiyat");
		dgvPosSepet.Columns["Birim_Fiyat"].FillWeight = 58f;
		dgvPosSepet.Columns.Add("Toplam", "Toplam");
		dgvPosSepet.Columns["Toplam"].FillWeight = 58f;
		dgvPosSepet.Columns.Add("Barkod", "Barkod");
		dgvPosSepet.Columns["Barkod"].FillWeight = 66f;
		// With UseColumnTextForButtonValue, every row shows the column's icon. Clicks on all cells
		// go to dgvPosSepet_CellContentClick.
		dgvPosSepet.Columns.AddRange(new DataGridViewColumn[4]
		{
			new DataGridViewButtonColumn
			{
				Name = "Plus",
				HeaderText = "➕",
				Text = "➕",
				UseColumnTextForButtonValue = true,
				FillWeight = 28f,
				FlatStyle = FlatStyle.Flat
			},
			new DataGridViewButtonColumn
			{
				Name = "Minus",
				HeaderText = "➖",
				Text = "➖",
				UseColumnTextForButtonValue = true,
				FillWeight = 28f,
				FlatStyle = FlatStyle.Flat
			},
			new DataGridViewButtonColumn
			{
				Name = "Toplam",
				HeaderText = "✏️",
				Text = "✏️",
				UseColumnTextForButtonValue = true,
				FillWeight = 28f,
				FlatStyle = FlatStyle.Flat
			},
			new DataGridViewButtonColumn
			{
				Name = "Sil",
				HeaderText = "🗑️",
				Text = "🗑️",
				UseColumnTextForButtonValue = true,
				FillWeight = 28f,
				FlatStyle = FlatStyle.Flat
			}
		});
		dgvPosSepet.CellContentClick += dgvPosSepet_CellContentClick;
		// The Fill grid is added before the Top and Bottom panels. WinForms docks later-added
		// controls first, so the header and footer keep their heights and the grid fills the space
		// between them.
		val3.Controls.Add(dgvPosSepet);
		val3.Controls.Add(val4);
		val3.Controls.Add(val6);
		Panel val21 = new Panel
		{
			Dock = DockStyle.Fill,
			Padding = new Padding(4)
		};
		TableLayoutPanel val22 = new TableLayoutPanel
		{
			Dock = DockStyle.Top,
			Height = 225,
			ColumnCount = 4,
			RowCount = 4
		};
		// The keypad is a 4×4 grid with every row and column at 25 percent of its 225 px height
		// and the column width.
		for (int i = 0; i < 4; i++)
		{
			val22.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
		}
		for (int i = 0; i < 4; i++)
		{
			val22.RowStyles.Add(new RowStyle(SizeType.Percent, 25f));
		}
		string[] array2 = new string[16]
		{
			"1", "2", "3", "⌫", "4", "5", "6", "💾 ", "7", "8",
			"9", "SEPET KAYDET", "0", ".", "AYIR", "NAKİT"
		};
		// Digit, point and AYIR keys append their label to the barcode box, ⌫ deletes the last
		// character, NAKİT and the save keys run their actions, and every key refocuses the box. Placement uses n % 4
		// and n / 4: n = 7 goes to column 3, row 1, and n = 14 (AYIR) goes to column 2, row 3.
		for (int n = 0; n < array2.Length; n++)
		{
			string text2 = array2[n];
			Button val23 = new Button
			{
				Text = text2,
				Dock = DockStyle.Fill,
				FlatStyle = FlatStyle.Flat,
				Margin = new Padding(2),
				BackColor = ((text2 == "⌫") ? Color.FromArgb(185, 28, 28) : ((text2 == "NAKİT") ? Color.FromArgb(22, 163, 74) : Color.FromArgb(51, 65, 85))),
				ForeColor = Color.White,
				Font = new Font(EKRAN_FONT, 11.5f, FontStyle.Bold),
				Cursor = Cursors.Hand
			};
			val23.FlatAppearance.BorderSize = 0;
			// text2 is declared inside the loop, so each handler captures its own key label.
			val23.Click += delegate(object s, EventArgs e)
			{
				if (text2 == "⌫")
				{
					if (txtBarkodGiris.Text.Length > 0)
					{
						txtBarkodGiris.Text = txtBarkodGiris.Text.Substring(0, txtBarkodGiris.Text.Length - 1);
					}
				}
				else if (text2 == "NAKİT")
				{
					PosOdemeSonucla();
				}
				else if (text2 == "SEPET KAYDET" || text2 == "💾 ")
				{
					SepetiKaydetVePusulayaYaz();
				}
				else
				{
					txtBarkodGiris.Text += text2;
				}
				txtBarkodGiris.Focus();
			};
			val22.Controls.Add(val23, n % 4, n / 4);
		}
		TableLayoutPanel val24 = new TableLayoutPanel
		{
			Dock = DockStyle.Fill,
			ColumnCount = 2,
			RowCount = 5,
			Padding = new Padding(0, 6, 0, 0),
			ColumnStyles = 
			{
				new ColumnStyle(SizeType.Percent, 50f),
				new ColumnStyle(SizeType.Percent, 50f)
			}
		};
		// Five 20 percent rows in two columns hold the ten payment buttons.
		for (int i = 0; i < 5; i++)
		{
			val24.RowStyles.Add(new RowStyle(SizeType.Percent, 20f));
		}
		Button val25 = PayBtn("NAKİT", Color.FromArgb(34, 197, 94));
		val25.Click += delegate
		{
			PosOdemeSonucla();
		};
		Button val26 = PayBtn("BANKA", Color.FromArgb(59, 130, 246));
		val26.Click += delegate
		{
			PosToplamSayfasiAc();
		};
		Button val27 = PayBtn("VERESİYE", Color.FromArgb(245, 158, 11));
		val27.Click += delegate
		{
			BorcAktifMi();
		};
		Button val28 = PayBtn("İPTAL", Color.FromArgb(100, 116, 139));
		val28.Click += delegate
		{
			txtBarkodGiris.Text = "";
			txtBarkodGiris.Focus();
		};
		Button valBeklet = PayBtn("SEPETİ BEKLET", Color.FromArgb(234, 88, 12));
		// The waiting-basket count is read once when the page is built; the button is kept in
		// btnBekleyenCagir.
		Button obj = PayBtn("BEKLEYEN SEPET (" + bekleyenSepetler.Count + ")", Color.FromArgb(124, 58, 237));
		obj.Click += delegate
		{
			PosBekleyenSepetAc();
		};
		btnBekleyenCagir = obj;
		Button val29 = PayBtn("SEPETİ KAYDET", Color.FromArgb(220, 38, 38));
		val29.Click += delegate
		{
			SepetiKaydetVePusulayaYaz();
		};
		Button val30 = PayBtn("KASA AÇ", Color.FromArgb(14, 165, 233));
		val30.Click += delegate
		{
			ParaCekmecesiAc();
		};
		Button val31 = PayBtn("Ω ÖDEME", Color.FromArgb(15, 23, 42));
		val31.Click += delegate
		{
			PosIadeIslemi();
		};
		Button val32 = PayBtn("HIZLI NOT", Color.FromArgb(13, 148, 136));
		val32.Click += delegate
		{
			PosYenileAppNotu();
		};
		val24.Controls.Add(val25, 0, 0);
		val24.Controls.Add(val26, 1, 0);
		val24.Controls.Add(val27, 0, 1);
		val24.Controls.Add(val28, 1, 1);
		val24.Controls.Add(valBeklet, 0, 2);
		val24.Controls.Add(btnBekleyenCagir, 1, 2);
		val24.Controls.Add(val29, 0, 3);
		val24.Controls.Add(val30, 1, 3);
		val24.Controls.Add(val31, 0, 4);
		val24.Controls.Add(val32, 1, 4);
		// The Fill table is added before the Top keypad, so the keypad keeps its 225 px at the top
		// and the payment buttons take the rest.
		val21.Controls.Add(val24);
		val21.Controls.Add(val22);
		Panel val33 = new Panel
		{
			Dock = DockStyle.Fill,
			Padding = new Padding(4)
		};
		FlowLayoutPanel val34 = new FlowLayoutPanel
		{
			Dock = DockStyle.Top,
			Height = 46,
			BackColor = Color.FromArgb(30, 41, 59),
			Padding = new Padding(5),
			AutoScroll = true
		};
		FlowLayoutPanel flpKat = val34;
		FlowLayoutPanel val35 = new FlowLayoutPanel
		{
			Dock = DockStyle.Fill,
			AutoScroll = true,
			BackColor = Color.FromArgb(30, 41, 59),
			Padding = new Padding(8)
		};
		FlowLayoutPanel flpKartlar = val35;
		pnlKartlar = val35;
		// The POPÜLER entry comes first, followed by the stored categories in their order,
		// excluding TÜMÜ and şarküteri.
		List<string> list = new List<string> { "⭐ POPÜLER" };
		list.AddRange(MarketVeritabani.Veri.Kategoriler.Where((string k) => k != "TÜMÜ" && k != "şarküteri"));
		foreach (string kategoriAdi in list)
		{
			Button val36 = new Button
			{
				Text = kategoriAdi,
				Height = 32,
				Width = Math.Max(85, kategoriAdi.Length * 9 + 18),
				FlatStyle = FlatStyle.Flat,
				BackColor = ((!(kategoriAdi == seciliKategori)) ? Color.FromArgb(51, 65, 85) : Color.FromArgb(37, 99, 235)),
				ForeColor = Color.White,
				Font = new Font(EKRAN_FONT, 8f, FontStyle.Bold),
				Cursor = Cursors.Hand
			};
			val36.FlatAppearance.BorderSize = 0;
			val36.Click += delegate
			{
				// Stores the choice in the form field and in Settings, then recolours every
				// category button by comparing its Text with the choice before reloading the
				// cards.
				seciliKategori = kategoriAdi;
				RalroRa.Form1.Settings.Default.SonKategori = seciliKategori;
				RalroRa.Form1.Settings.Default.Save();
				foreach (Control item in flpKat.Controls)
				{
					item.BackColor = (item.Text == seciliKategori) ? Color.FromArgb(37, 99, 235) : Color.FromArgb(51, 65, 85);
				}
				UrunleriGoster();
			};
			flpKat.Controls.Add(val36);
		}
		// The same dock order applies here: the Fill card area is added before the Top category
		// strip.
		val33.Controls.Add(flpKartlar);
		val33.Controls.Add(flpKat);
		val2.Controls.Add(val3, 0, 0);
		val2.Controls.Add(val21, 1, 0);
		val2.Controls.Add(val33, 2, 0);
		pnlContent.Controls.Add(val2);
		// These refreshes run only after the whole layout is attached to pnlContent, so they work
		// on the newly created controls.
		KartCizimAyarlariniUygula();
		PosSepetGuncelle("PosCiz");
		txtBarkodGiris.Focus();
		PosKarBilgisiniGuncelle();
	}
}

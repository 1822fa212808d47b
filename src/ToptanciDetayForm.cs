/*
 * Shows one supplier's account: a header with identity, totals and balance, a row of six action
 * buttons, and a grid of that supplier's entries. A local refresh routine reads the shared
 * MarketVeritabani.Veri lists and recomputes the running balance in date order. It writes that
 * balance back to the supplier's Borcumuz, saves, and redraws the labels and the grid with the
 * newest entry first. The purchase, debt, payment and statement buttons open modal forms on the
 * same supplier object and refresh only when those forms return OK. Deleting an entry saves
 * through that refresh, while removing the supplier saves directly and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa;

public class ToptanciDetayForm : Form
{
    /// <summary>
    /// All controls and handlers are built here, and the handlers capture top, the labels and the
    /// grid, so the refresh routine and the buttons share them for the form's lifetime.
    /// </summary>
    public ToptanciDetayForm(Toptanci top)
    {
        Text = top.FirmaAdi + va.aff.GX();
        Size = new Size(1080, 650); StartPosition = FormStartPosition.CenterParent; BackColor = Form1.RenkArkaPlan;

        Panel pnlUst = new Panel { Dock = DockStyle.Top, Height = 76, BackColor = Color.FromArgb(30, 41, 59), Padding = new Padding(16, 8, 16, 8) };
        TableLayoutPanel tblUst = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
        tblUst.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35));
        tblUst.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
        tblUst.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35));

        Label lblBaslik = new Label { Text = $"{va.aff.Gx()}{top.FirmaAdi}{va.aff.GY()}{top.Yetkili}{va.aff.Gy()}{top.Telefon}", Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false };
        Label lblAltOzet = new Label { Text = va.aff.GZ(), Font = new Font(va.aff.K(), 9f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, UseMnemonic = false };
        Label lblBakiye = new Label { Text = $"{va.aff.Gz()}{top.Borcumuz.ToString(va.aff.cD())}{va.aff.cd()}", Font = new Font(va.aff.ah(), 16f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false };

        tblUst.Controls.Add(lblBaslik, 0, 0); tblUst.Controls.Add(lblAltOzet, 1, 0); tblUst.Controls.Add(lblBakiye, 2, 0);
        pnlUst.Controls.Add(tblUst);

        TableLayoutPanel tblAksiyon = new TableLayoutPanel { Dock = DockStyle.Top, Height = 52, BackColor = Color.White, Padding = new Padding(10, 6, 10, 6), ColumnCount = 6, RowCount = 1 };
        // Six equal percent columns let the buttons share the width evenly at any window size.
        for (int i = 0; i < 6; i++) tblAksiyon.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));

        Button bMal = BtnAksiyon(va.aff.gA(), Form1.RenkYesil);
        Button bBorc = BtnAksiyon(va.aff.ga(), Form1.RenkMor);
        Button bOdeme = BtnAksiyon(va.aff.gB(), Form1.RenkTuruncu);
        Button bHesapKesim = BtnAksiyon(va.aff.gb(), Form1.RenkAktifTab);
        Button bDuzenle = BtnAksiyon(va.aff.gC(), Form1.RenkKirmizi);
        Button bKapat = BtnAksiyon(va.aff.gc(), Color.FromArgb(71, 85, 105));

        tblAksiyon.Controls.Add(bMal, 0, 0); tblAksiyon.Controls.Add(bBorc, 1, 0); tblAksiyon.Controls.Add(bOdeme, 2, 0);
        tblAksiyon.Controls.Add(bHesapKesim, 3, 0); tblAksiyon.Controls.Add(bDuzenle, 4, 0); tblAksiyon.Controls.Add(bKapat, 5, 0);

        DataGridView dgv = new DataGridView
        {
            Dock = DockStyle.Fill, BackgroundColor = Color.White, BorderStyle = BorderStyle.None,
            AllowUserToAddRows = false, ReadOnly = true, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowTemplate = { Height = 36 },
            EnableHeadersVisualStyles = false
        };
        dgv.ColumnHeadersDefaultCellStyle.BackColor = Form1.RenkTabloBaslik;
        dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
        dgv.ColumnHeadersDefaultCellStyle.Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold);
        dgv.ColumnHeadersHeight = 38;
        dgv.DefaultCellStyle.Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold);

        // Rows.Add fills cells by column position, so the value order in the refresh must match
        // the order of these columns; the hidden first column carries the entry ID that the delete
        // handler reads back.
        dgv.Columns.Add(va.aff.cX(), va.aff.cX()); dgv.Columns[va.aff.cX()].Visible = false;
        dgv.Columns.Add(va.aff.dL(), va.aff.dL()); dgv.Columns[va.aff.dL()].FillWeight = 65;
        dgv.Columns.Add(va.aff.gD(), va.aff.gd()); dgv.Columns[va.aff.gD()].FillWeight = 85;
        dgv.Columns.Add(va.aff.gE(), va.aff.ge()); dgv.Columns[va.aff.gE()].FillWeight = 150;
        dgv.Columns.Add(va.aff.Ce(), va.aff.gF()); dgv.Columns[va.aff.Ce()].FillWeight = 65;
        dgv.Columns.Add(va.aff.Dv(), va.aff.gf()); dgv.Columns[va.aff.Dv()].FillWeight = 65;

        // Called once at load and again after every change, and it is the only save point for
        // entry deletions made in this form.
        void HareketleriGetir()
        {
            dgv.Rows.Clear();
            lblBaslik.Text = $"{va.aff.Gx()}{top.FirmaAdi}{va.aff.Od()}{top.Yetkili}{va.aff.OE()}{top.Telefon}";
            // Sorting by date and then by ID keeps entries with equal timestamps in a fixed order,
            // so the running balance comes out the same on every refresh.
            var hareketler = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == top.ID).OrderBy(x => x.Tarih).ThenBy(x => x.ID).ToList();
            decimal toplamOncekiAlim = 0, toplamOncekiOdeme = 0, calismaBakiyesi = 0;
            var satirlar = new List<(ToptanciHareket h, bool odemeMi, decimal bakiyeSonra)>();
            foreach (var h in hareketler)
            {
                // An entry counts as a payment if its type text contains any of three markers,
                // ignoring case; every other entry raises what is owed.
                bool odemeMi = h.IslemTuru.Contains(va.aff.Ib(), StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains(va.aff.KP(), StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains(va.aff.Kx(), StringComparison.OrdinalIgnoreCase);
                // Example: a purchase of 500 followed by a payment of 200 gives balances of 500
                // and 300; payments exceeding purchases drive the balance below zero.
                if (odemeMi) { toplamOncekiOdeme += h.Tutar; calismaBakiyesi -= h.Tutar; }
                else { toplamOncekiAlim += h.Tutar; calismaBakiyesi += h.Tutar; }
                satirlar.Add((h, odemeMi, calismaBakiyesi));
            }
            // The stored balance is overwritten on every refresh, so it follows the entries once
            // this form loads, even if it held another figure before.
            top.Borcumuz = calismaBakiyesi;
            MarketVeritabani.Kaydet();
            lblAltOzet.Text = $"{va.aff.Oe()}{toplamOncekiAlim.ToString(va.aff.cD())}{va.aff.OF()}{toplamOncekiOdeme.ToString(va.aff.cD())}{va.aff.cd()}"; lblBakiye.Text = $"{va.aff.Gz()}{top.Borcumuz.ToString(va.aff.cD())}{va.aff.cd()}";
            lblBakiye.ForeColor = top.Borcumuz > 0 ? Color.FromArgb(250,204,21) : Color.FromArgb(74,222,128);
            // Rows are added in reverse so the newest entry is on top, while each row still shows
            // the balance after that entry in date order.
            foreach (var s in satirlar.AsEnumerable().Reverse())
            {
                int row = dgv.Rows.Add(s.h.ID, s.h.Tarih.ToString(va.aff.Ez()), s.h.IslemTuru, s.h.Detay, s.odemeMi ? $"{va.aff.bh()}{s.h.Tutar.ToString(va.aff.cD())}{va.aff.cd()}" : $"{va.aff.bG()}{s.h.Tutar.ToString(va.aff.cD())}{va.aff.cd()}", $"{s.bakiyeSonra.ToString(va.aff.cD())}{va.aff.cd()}");
                dgv.Rows[row].Cells[va.aff.Ce()].Style.ForeColor = s.odemeMi ? Form1.RenkYesil : Form1.RenkKirmizi;
            }
        }
        HareketleriGetir();

        // The grid is refreshed only when the child form returns OK, so a cancelled form leaves
        // the view unchanged.
        bMal.Click += (s, e) => { using var f = new ToptanciMalAlimForm(top); if (f.ShowDialog() == DialogResult.OK) HareketleriGetir(); };
        bBorc.Click += (s, e) => { using var f = new ToptanciBorcEkleForm(top); if (f.ShowDialog() == DialogResult.OK) HareketleriGetir(); };
        bOdeme.Click += (s, e) => { using var f = new ToptanciOdemeForm(top); if (f.ShowDialog() == DialogResult.OK) HareketleriGetir(); };
        bHesapKesim.Click += (s, e) => { using var f = new ToptanciKartForm(top); if (f.ShowDialog() == DialogResult.OK) HareketleriGetir(); };
        bDuzenle.Click += (s, e) => {
            // With full-row selection, the first selected row is the one acted on.
            if (dgv.SelectedRows.Count == 0) { MessageBox.Show(va.aff.Of()); return; }
            int harId = Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value);
            var har = MarketVeritabani.Veri.ToptanciHareketleri.FirstOrDefault(x => x.ID == harId);
            // If the entry is no longer in the shared list, nothing happens.
            if (har == null) return;
            if (MessageBox.Show($"{va.aff.CT()}{har.IslemTuru}{va.aff.al()}{har.Tutar.ToString(va.aff.cD())}{va.aff.OG()}", va.aff.Og(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // A match needs an amount within 0.01, a description containing the supplier name
                // (ignoring case), and the same calendar day; only the first match is removed, and
                // the entry is deleted even when none matches.
                var kayitliGider = MarketVeritabani.Veri.Giderler.FirstOrDefault(g => Math.Abs(g.Tutar - har.Tutar) < 0.01m && g.Aciklama.Contains(top.FirmaAdi, StringComparison.OrdinalIgnoreCase) && g.Tarih.Date == har.Tarih.Date);
                if (kayitliGider != null) MarketVeritabani.Veri.Giderler.Remove(kayitliGider);
                MarketVeritabani.Veri.ToptanciHareketleri.Remove(har);
                // The refresh recomputes the balance and calls Kaydet, which persists both
                // removals.
                HareketleriGetir();
            }
        };
        bKapat.Click += (s, e) => {
            if (MessageBox.Show($"{va.aff.OC()}{top.FirmaAdi}{va.aff.Oc()}", va.aff.OD(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // All of the supplier's entries are removed before the supplier itself, and
                // closing with OK lets the opener react.
                MarketVeritabani.Veri.ToptanciHareketleri.RemoveAll(x => x.ToptanciID == top.ID);
                MarketVeritabani.Veri.Toptancilar.Remove(top); MarketVeritabani.Kaydet(); DialogResult = DialogResult.OK; Close();
            }
        };

        // Docking runs from the last added control backwards, so adding the fill panel first and
        // the header last puts the header on top, the buttons below it and the grid in the
        // remaining space.
        Panel pnlGrid = new Panel { Dock = DockStyle.Fill, Padding = new Padding(14) };
        pnlGrid.Controls.Add(dgv);
        Controls.Add(pnlGrid);
        Controls.Add(tblAksiyon);
        Controls.Add(pnlUst);
    }

    /// <summary>
    /// The button fills its table cell and is drawn flat and borderless, with white text on the
    /// given colour; being internal and static, it can be called without an instance of this form.
    /// </summary>
    internal static Button BtnAksiyon(string m, Color r) => new Button { Text = m, Dock = DockStyle.Fill, BackColor = r, ForeColor = Color.White, Font = new Font(va.aff.K(), 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Margin = new Padding(3), Cursor = Cursors.Hand, FlatAppearance = { BorderSize = 0 } };
}

/*
 * Builds a log-review window entirely in its constructor: a header, a filter strip, and a grid fed
 * from MarketVeritabani.Veri.SistemLoglari. One local refresh delegate reads every filter control,
 * builds a deferred LINQ query over the shared in-memory log list, and repopulates the grid. Every
 * filter control's change event calls this delegate, so there is no separate search button. The
 * delete button checks the active user's role and asks for confirmation. It then empties the
 * shared list, writes one new entry through MarketVeritabani.LogEkle and refreshes. Panels are
 * added to the form only at the end, in an order the docking layout depends on.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace RalroRa
{
    public class SistemLogIzlemeForm : Form
    {
        public SistemLogIzlemeForm()
        {
            this.Text = va.aff.gL();
            this.Size = new Size(1150, 660);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Form1.RenkArkaPlan;

            // ÜST BAR
            var pnlHeader = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Form1.RenkKoyuBar, Padding = new Padding(18, 12, 18, 12) };
            var lblBaslik = new Label { Text = va.aff.gl(), Font = new Font(va.aff.K(), 13f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Location = new Point(18, 10), AutoSize = true };
            var lblAlt = new Label { Text = va.aff.gM(), Font = new Font(va.aff.K(), 8.75f, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(20, 38), AutoSize = true };
            pnlHeader.Controls.AddRange(new Control[] { lblBaslik, lblAlt });

            // FİLTRE BAR
            var pnlAra = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(12, 10, 12, 8), WrapContents = false };
            // Both pickers start on today, so the first view shows only today's entries until the
            // range is widened.
            var dtpBas = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font(va.aff.K(), 9.5f), Value = DateTime.Today };
            var dtpBit = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font(va.aff.K(), 9.5f), Value = DateTime.Today };
            var cmbKasiyer = new ComboBox { Width = 165, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            // Index 0 means no cashier filter; later items are user names that the refresh matches
            // by their text, not by their position.
            cmbKasiyer.Items.Add(va.aff.gm());
            foreach(var k in MarketVeritabani.Veri.Kullanicilar) cmbKasiyer.Items.Add(k.AdSoyad);
            // The index is set before the change handlers are attached below, so this does not
            // trigger a refresh on a half-built form.
            cmbKasiyer.SelectedIndex = 0;

            var cmbKritik = new ComboBox { Width = 175, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            // The refresh applies a different filter for indexes 1, 2 and 3 and none for index 0,
            // so the order of these four items must match those branches.
            cmbKritik.Items.AddRange(new object[] { va.aff.gN(), va.aff.gn(), va.aff.gO(), va.aff.go() });
            cmbKritik.SelectedIndex = 0;

            var txtAra = new TextBox { PlaceholderText = va.aff.gP(), Width = 210, Font = new Font(va.aff.K(), 9.5f) };
            var btnTemizle = new Button { Text = va.aff.gp(), Size = new Size(95, 30), BackColor = Form1.RenkMor, ForeColor = Color.White, Font = new Font(va.aff.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnTemizle.FlatAppearance.BorderSize = 0;
            var btnSil = new Button { Text = va.aff.gQ(), Size = new Size(125, 30), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, Font = new Font(va.aff.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnSil.FlatAppearance.BorderSize = 0;

            pnlAra.Controls.AddRange(new Control[] {
                new Label { Text = va.aff.dw(), AutoSize = true, Font = new Font(va.aff.K(), 9f, FontStyle.Bold), Margin = new Padding(0, 6, 2, 0) }, dtpBas, dtpBit,
                new Label { Text = va.aff.gq(), AutoSize = true, Font = new Font(va.aff.K(), 9f, FontStyle.Bold), Margin = new Padding(8, 6, 2, 0) }, cmbKasiyer, cmbKritik, txtAra, btnTemizle, btnSil
            });

            // LOG IZGARASI
            var pnlGrid = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            // Columns are keyed by name, and the refresh looks up cells by the dm and gE names for
            // coloring, so renaming those columns here breaks the highlighting.
            var dgv = Form1.ModernGrid();
            dgv.Columns.Add(va.aff.cX(), va.aff.cx()); dgv.Columns[va.aff.cX()].FillWeight = 35;
            dgv.Columns.Add(va.aff.dL(), va.aff.dl()); dgv.Columns[va.aff.dL()].FillWeight = 85;
            dgv.Columns.Add(va.aff.dM(), va.aff.gR()); dgv.Columns[va.aff.dM()].FillWeight = 105;
            dgv.Columns.Add(va.aff.dm(), va.aff.gd()); dgv.Columns[va.aff.dm()].FillWeight = 100;
            dgv.Columns.Add(va.aff.gE(), va.aff.gr()); dgv.Columns[va.aff.gE()].FillWeight = 240;
            pnlGrid.Controls.Add(dgv);

            // OLAYLAR
            Action YenileLoglari = () => {
                // Layout is suspended while up to 300 rows are added and resumed after the loop.
                dgv.SuspendLayout();
                dgv.Rows.Clear();
                DateTime b1 = dtpBas.Value.Date;
                // The upper bound is the start of the day after the end day and is exclusive,
                // so the whole end day is included.
                DateTime b2 = dtpBit.Value.Date.AddDays(1);
                string q = txtAra.Text.Trim();

                // The query stays deferred; each Where below narrows it, and nothing runs until
                // the foreach.
                var tumLoglar = MarketVeritabani.Veri.SistemLoglari.Where(x => x.Tarih >= b1 && x.Tarih < b2);

                if (cmbKasiyer.SelectedIndex > 0)
                {
                    string seciliKas = cmbKasiyer.Text;
                    // The selected text is copied into a local before the lambda captures it, and
                    // matching is a case-insensitive substring test against Kasiyer.
                    tumLoglar = tumLoglar.Where(x => x.Kasiyer.Contains(seciliKas, StringComparison.OrdinalIgnoreCase));
                }
                // Index 1 keeps entries with either of two Kritiklik values; indexes 2 and 3
                // instead test IslemTuru for substrings, so they group entries by operation type
                // rather than by Kritiklik.
                if (cmbKritik.SelectedIndex == 1) tumLoglar = tumLoglar.Where(x => x.Kritiklik == va.aff.Hg() || x.Kritiklik == va.aff.BM());
                else if (cmbKritik.SelectedIndex == 2) tumLoglar = tumLoglar.Where(x => x.IslemTuru.Contains(va.aff.bK()) || x.IslemTuru.Contains(va.aff.bj()) || x.IslemTuru.Contains(va.aff.Or()) || x.IslemTuru.Contains(va.aff.KP()));
                else if (cmbKritik.SelectedIndex == 3) tumLoglar = tumLoglar.Where(x => x.IslemTuru.Contains(va.aff.bd()) || x.IslemTuru.Contains(va.aff.Ib()));

                // The search text was trimmed first, so an empty or whitespace-only box adds no
                // filter.
                if (!string.IsNullOrEmpty(q))
                    tumLoglar = tumLoglar.Where(x => x.Detay.Contains(q, StringComparison.OrdinalIgnoreCase) || x.IslemTuru.Contains(q, StringComparison.OrdinalIgnoreCase));

                // Highest IDs come first and at most 300 rows are shown, so older matches are
                // dropped from view, not paged.
                var sorted = tumLoglar.OrderByDescending(x => x.ID).Take(300);
                foreach (var l in sorted)
                {
                    int idx = dgv.Rows.Add(l.ID, l.Tarih.ToString(va.aff.ih()), l.Kasiyer, l.IslemTuru, l.Detay);
                    // The two Kritiklik values from the index-1 filter also pick the row colors:
                    // the first tints the row and colors two cells, the second tints it and colors
                    // only the operation cell.
                    if (l.Kritiklik == va.aff.Hg()) { dgv.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(254, 242, 242); dgv.Rows[idx].Cells[va.aff.dm()].Style.ForeColor = Form1.RenkKirmizi; dgv.Rows[idx].Cells[va.aff.gE()].Style.ForeColor = Form1.RenkKirmizi; }
                    else if (l.Kritiklik == va.aff.BM()) { dgv.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(254, 252, 232); dgv.Rows[idx].Cells[va.aff.dm()].Style.ForeColor = Form1.RenkTuruncu; }
                }
                dgv.ResumeLayout();
            };

            // Every filter change triggers a full rebuild, including each keystroke in the search
            // box.
            dtpBas.ValueChanged += (s, e) => YenileLoglari(); dtpBit.ValueChanged += (s, e) => YenileLoglari(); cmbKasiyer.SelectedIndexChanged += (s, e) => YenileLoglari(); cmbKritik.SelectedIndexChanged += (s, e) => YenileLoglari(); txtAra.TextChanged += (s, e) => YenileLoglari();

            // Widens the range to the last two years while other filters keep their values; each
            // picker change already refreshes, so the query can run up to three times here.
            btnTemizle.Click += (s, e) => { dtpBas.Value = DateTime.Today.AddYears(-2); dtpBit.Value = DateTime.Today; YenileLoglari(); };
            btnSil.Click += (s, e) => {
                // Users whose Rol differs from the checked value get a warning, and nothing is
                // removed.
                if (Form1.AktifKullanici.Rol != va.aff.hT()) { Form1.YetkiUyarisi(va.aff.OS()); return; }
                if (System.Windows.Forms.MessageBox.Show(va.aff.Os(), va.aff.He(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                {
                    // The list is cleared before LogEkle runs, so afterwards the log holds only
                    // the entry recording the clear, and it shows only if it passes the current
                    // filters.
                    MarketVeritabani.Veri.SistemLoglari.Clear();
                    MarketVeritabani.LogEkle(va.aff.OT(), va.aff.Ot(), va.aff.Hg());
                    YenileLoglari();
                }
            };

            // Initial load, run once all handlers are in place.
            YenileLoglari();

            // Docking is laid out from the last-added control, so the header takes the top edge
            // first, the filter strip sits under it, and the grid fills what remains.
            this.Controls.Add(pnlGrid);
            this.Controls.Add(pnlAra);
            this.Controls.Add(pnlHeader);
        }
    }
}

/*
 * Lets the user pick a credit customer for a sale or refund of the given amount and exposes the
 * choice through SecilenMusteri along with DialogResult.OK. The search box refilters a grid of
 * customers on every change. A button opens MarketMusteriForm to add a customer and then
 * highlights the new one. Double-clicking a row, pressing the bottom button or pressing Enter
 * confirms the selection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class VeresiyeMusteriSecForm : MarketDialogBase
    {
        public VeresiyeMusteri SecilenMusteri { get; private set; }
        public VeresiyeMusteriSecForm(decimal tutar, bool iadeMi)
        {
            Kur(iadeMi ? va.aff.pq() : va.aff.pQ(), $"{va.aff.pR()}{tutar.ToString(va.aff.cD())}{va.aff.pr()}", 580, 490, Form1.RenkTuruncu);

            Panel pnlArama = new Panel { Dock = DockStyle.Top, Height = 36, BackColor = Color.Transparent };
            TextBox txtAra = new TextBox { PlaceholderText = va.aff.pS(), Dock = DockStyle.Fill, Font = new Font(va.aff.K(), 11, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
            Button btnYeni = new Button { Text = va.aff.ps(), Dock = DockStyle.Right, Width = 145, BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnYeni.FlatAppearance.BorderSize = 0;
            Panel bosPanel = new Panel { Dock = DockStyle.Right, Width = 8, BackColor = Color.Transparent };
            // Docked controls are laid out starting from the last one added. So btnYeni takes the
            // right edge, the spacer sits to its left, and the text box fills the rest.
            pnlArama.Controls.Add(txtAra); pnlArama.Controls.Add(bosPanel); pnlArama.Controls.Add(btnYeni);

            Panel bosUst = new Panel { Dock = DockStyle.Top, Height = 8, BackColor = Color.Transparent };
            DataGridView dgv = Form1.ModernGrid();
            dgv.Columns.Add(va.aff.cX(), va.aff.cx()); dgv.Columns[va.aff.cX()].FillWeight = 30;
            dgv.Columns.Add(va.aff.Ds(), va.aff.oU()); dgv.Columns[va.aff.Ds()].FillWeight = 140;
            dgv.Columns.Add(va.aff.pT(), va.aff.Dt()); dgv.Columns[va.aff.pT()].FillWeight = 85;
            dgv.Columns.Add(va.aff.Dv(), va.aff.oy()); dgv.Columns[va.aff.Dv()].FillWeight = 80;

            btnYeni.Click += (s, e) => {
                // The highest ID before and after the dialog is compared to find a newly added
                // customer: 12 before and 13 after selects 13, while an unchanged maximum selects
                // nothing.
                int beniOncekiIDNo = MarketVeritabani.Veri.Musteriler.Count > 0 ? MarketVeritabani.Veri.Musteriler.Max(x => x.ID) : 0;
                if (new MarketMusteriForm(null).ShowDialog() == DialogResult.OK)
                {
                    int receOncekiID = MarketVeritabani.Veri.Musteriler.Count > 0 ? MarketVeritabani.Veri.Musteriler.Max(x => x.ID) : 0;
                    // Clearing the search may itself refill the grid through TextChanged. The
                    // explicit call that follows is the one that selects the new row.
                    txtAra.Clear(); ListeyiDoldur(receOncekiID > beniOncekiIDNo ? receOncekiID : (int?)null);
                }
            };

            void ListeyiDoldur(int? secilecekId = null)
            {
                dgv.Rows.Clear(); string q = txtAra.Text.Trim().ToLower();
                // Names match case-insensitively, while phone numbers are matched exactly as
                // typed. Results are sorted by name and capped at 100, so a customer past that cap
                // is neither shown nor selected.
                foreach (var m in MarketVeritabani.Veri.Musteriler.Where(x => string.IsNullOrEmpty(q) || x.AdSoyad.ToLower().Contains(q) || x.Telefon.Contains(q)).OrderBy(x => x.AdSoyad).Take(100))
                {
                    int r = dgv.Rows.Add(m.ID, m.AdSoyad, m.Telefon, $"{m.Bakiye.ToString(va.aff.cD())}{va.aff.cd()}");
                    // A positive balance is shown in red; a zero or negative balance is shown in
                    // green.
                    dgv.Rows[r].Cells[va.aff.Dv()].Style.ForeColor = m.Bakiye > 0 ? Form1.RenkKirmizi : Form1.RenkYesil;
                    if (secilecekId.HasValue && m.ID == secilecekId.Value) { dgv.ClearSelection(); dgv.Rows[r].Selected = true; dgv.FirstDisplayedScrollingRowIndex = r; }
                }
            }

            void MusteriSecVeKapat()
            {
                if (dgv.SelectedRows.Count == 0) { MessageBox.Show(va.aff.ui(), va.aff.Lp(), MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                // The ID column maps the row back to its customer. If that customer is no longer
                // in the list, nothing happens and the dialog stays open.
                int id = Convert.ToInt32(dgv.SelectedRows[0].Cells[va.aff.cX()].Value);
                SecilenMusteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == id);
                if (SecilenMusteri != null) { DialogResult = DialogResult.OK; Close(); }
            }

            txtAra.TextChanged += (s, e) => ListeyiDoldur();
            dgv.CellDoubleClick += (s, e) => MusteriSecVeKapat();
            PnlGovde.Controls.Add(dgv);
            PnlGovde.Controls.Add(bosUst);
            // The search panel is added last so it docks topmost, with the spacer below it.
            PnlGovde.Controls.Add(pnlArama);
            ListeyiDoldur();

            Button btnSec = AltButonlar(va.aff.pt(), 0, Form1.RenkTuruncu);
            // Making this the AcceptButton lets Enter in the search box confirm the highlighted
            // row.
            this.AcceptButton = btnSec;
            btnSec.Click += (s, e) => MusteriSecVeKapat();
            this.Shown += (s, e) => txtAra.Focus();
        }
    }
}

/*
 * Shared frame for the checkout dialogs. A subclass calls Kur first to size the window and build a
 * header, a white scrolling body and a bottom bar. It then adds labelled text boxes with Alan and
 * gets its action button from AltButonlar. Kur must run first, because the other two use PnlGovde
 * and PnlAltBar, which stay null until Kur creates them.
 */
using System.Windows.Forms;
using System.Drawing;

namespace RalroRa
{
    public class MarketDialogBase : Form
    {
        protected Panel PnlGovde, PnlAltBar;
        protected void Kur(string baslik, string alt, int w, int h, Color renk)
        {
            Text = baslik + va.aff.GP(); ClientSize = new Size(w, h); StartPosition = FormStartPosition.CenterParent; BackColor = Form1.RenkArkaPlan; FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false;
            var pnlBaslik = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Form1.RenkKoyuBar };
            pnlBaslik.Controls.AddRange(new Control[]{new Label{Text=baslik,Font=new Font(va.aff.K(),12,FontStyle.Bold),ForeColor=Color.White,Location=new Point(18,10),AutoSize=true},new Label{Text=alt,Font=new Font(va.aff.K(),8.5f),ForeColor=Color.FromArgb(148,163,184),Location=new Point(20,36),AutoSize=true},new Panel{Dock=DockStyle.Bottom,Height=4,BackColor=renk}});
            PnlAltBar = new Panel { Dock = DockStyle.Bottom, Height = 64, BackColor = Form1.RenkArkaPlan, Padding = new Padding(16, 10, 16, 10) };
            PnlGovde = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(20), AutoScroll = true };
            // WinForms docks the last-added control first, so the header and bottom bar take their
            // heights before the Fill body gets the space that remains.
            Controls.Add(PnlGovde); Controls.Add(PnlAltBar); Controls.Add(pnlBaslik);
        }
        protected TextBox Alan(string etiket, int y, string deger = "")
        {
            var lbl = new Label { Text = etiket, Location = new Point(20, y), AutoSize = true, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold) };
            // The box sits 22 pixels below its label and spans the client width set by Kur, minus
            // 45 pixels. Callers space rows by y, for example 12, 72 and 132, so the rows do not
            // overlap.
            var txt = new TextBox { Text = deger, Location = new Point(20, y + 22), Width = ClientSize.Width - 45, Font = new Font(va.aff.K(), 10.5f) };
            PnlGovde.Controls.AddRange(new Control[] { lbl, txt });
            return txt;
        }
        protected Button AltButonlar(string metin, int a, Color renk)
        {
            // Clearing first means a second call replaces the buttons instead of stacking them.
            // The cancel button gets a fixed 165-pixel column and the main button fills the
            // remaining width.
            PnlAltBar.Controls.Clear();
            var tbl = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 165f));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            Button vazgec = new Button { 
                Text = va.aff.Gp(), 
                Dock = DockStyle.Fill, 
                Margin = new Padding(0, 0, 10, 0), 
                BackColor = Color.FromArgb(203,213,225), 
                ForeColor = Form1.RenkYaziKoyu, 
                Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), 
                FlatStyle = FlatStyle.Flat, 
                Cursor = Cursors.Hand 
            };
            vazgec.FlatAppearance.BorderSize = 0;
            vazgec.Click += (s, e) => { Close(); };
            Button ana = new Button { Text = metin, Dock = DockStyle.Fill, BackColor = renk, ForeColor = Color.White, Font = new Font(va.aff.K(), 10f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            ana.FlatAppearance.BorderSize = 0;
            tbl.Controls.Add(vazgec, 0, 0); tbl.Controls.Add(ana, 1, 0);
            // Only cancel is wired here. The returned main button has no handler, so the caller
            // attaches its own Click.
            PnlAltBar.Controls.Add(tbl); return ana;
        }
    }
}

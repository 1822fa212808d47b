/*
 * Shared base for the market's fixed-size dialogs: a dark title bar with a colored stripe, a white
 * auto-scrolling body panel and a bottom button bar. Subclasses call Kur first, because it creates
 * PnlGovde and PnlAltBar and sets the client size. Alan and AltButonlar then place controls into
 * those panels and depend on them existing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class MarketDialogBase : Form
    {
        /// <summary>
        /// Body area that derived dialogs fill with their own controls; it is null until Kur runs.
        /// </summary>
        protected Panel PnlGovde;
        protected Panel PnlAltBar;

        protected void Kur(string baslik, string alt, int w, int h, Color renk)
        {
            this.Text = baslik + " | ÖRNEK YAZILIM";
            this.ClientSize = new Size(w, h); 
            this.StartPosition = FormStartPosition.CenterParent; 
            this.BackColor = Form1.RenkArkaPlan;
            this.FormBorderStyle = FormBorderStyle.FixedDialog; 
            this.MaximizeBox = false; 
            this.MinimizeBox = false;

            Panel bar = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Form1.RenkKoyuBar };
            bar.Controls.Add(new Label { Text = baslik, Font = new Font("Segoe UI", 12, FontStyle.Bold), ForeColor = Color.White, Location = new Point(18, 10), AutoSize = true });
            bar.Controls.Add(new Label { Text = alt, Font = new Font("Segoe UI", 8.5f), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(20, 36), AutoSize = true });
            // Four-pixel accent stripe along the bottom of the title bar, in the caller's color.
            bar.Controls.Add(new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = renk });

            PnlAltBar = new Panel { Dock = DockStyle.Bottom, Height = 64, BackColor = Form1.RenkArkaPlan, Padding = new Padding(16, 10, 16, 10) };
            PnlGovde = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(20), AutoScroll = true };

            // WinForms docks controls in reverse order of addition. Adding the Fill body first
            // lets the title bar and bottom bar claim their edges before the body fills the space
            // left over.
            this.Controls.Add(PnlGovde);
            this.Controls.Add(PnlAltBar);
            this.Controls.Add(bar);
        }

        /// <summary>
        /// Adds a bold caption at y and a text box 22 pixels below it, as wide as the client width
        /// minus 45. In a 480-wide dialog the box is 435 wide. The text box is returned so the
        /// caller can read its value.
        /// </summary>
        protected TextBox Alan(string etiket, int y, string deger = "")
        {
            Label lbl = new Label { Text = etiket, Location = new Point(20, y), AutoSize = true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };
            TextBox txt = new TextBox { Text = deger, Location = new Point(20, y + 22), Width = this.ClientSize.Width - 45, Font = new Font("Segoe UI", 10.5f) };
            PnlGovde.Controls.AddRange(new Control[] { lbl, txt });
            return txt;
        }

        protected Button AltButonlar(string metin, int a, Color renk)
        {
            // Clearing first means each call replaces the previous bar, so the dialog ends up with
            // a single pair of bottom buttons.
            PnlAltBar.Controls.Clear();
            
            TableLayoutPanel tablo = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            // The cancel column is fixed at 165 pixels; the action button takes all the remaining
            // width.
            tablo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 165F));
            tablo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            
            Button b1 = new Button { Text = "✖ Vazgeç", Dock = DockStyle.Fill, Margin = new Padding(0, 0, 10, 0), BackColor = Color.FromArgb(203, 213, 225), ForeColor = Form1.RenkYaziKoyu, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            b1.FlatAppearance.BorderSize = 0;
            // Cancel only closes the form. The returned action button has no handler, so the
            // caller wires its Click.
            b1.Click += (s, e) => this.Close();

            Button b2 = new Button { Text = metin, Dock = DockStyle.Fill, BackColor = renk, ForeColor = Color.White, Font = new Font("Segoe UI", 10f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            b2.FlatAppearance.BorderSize = 0;

            tablo.Controls.Add(b1, 0, 0);
            tablo.Controls.Add(b2, 1, 0);
            PnlAltBar.Controls.Add(tablo);
            return b2;
        }
    }
}

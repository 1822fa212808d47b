/*
 * Sayfaların ortak kullandığı düğme ve tablo kalıpları ile formun tasarımcı kurulumu. Bütün arayüz
 * kodla kurulur (MarketArayuzuKur); InitializeComponent yalnızca bileşen kabını hazırlar.
 */
namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// SuspendLayout and ResumeLayout(false) bracket the property changes, so layout is not
        /// recalculated after each one. Passing false leaves the pending layout to the next layout
        /// pass.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1280, 800);
            Name = "Form1";
            ResumeLayout(false);
        }

        /// <summary>Araç çubuklarındaki renkli, düz düğme.</summary>
        internal Button GridButon(string metin, Color renk)
        {
            // Dock Fill makes the button take the whole cell of its layout panel, unlike BarButon,
            // whose width is fixed.
            Button b = new Button { Text = metin, Dock = DockStyle.Fill, BackColor = renk, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Cursor = Cursors.Hand, Margin = new Padding(3) };
            // With no border, only the back colour shows on the flat button.
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        /// <summary>Sayfaların salt okunur, tam satır seçimli liste tablosu.</summary>
        internal static DataGridView ModernGrid()
        {
            // Rows are read-only and selected one full row at a time, so handlers can read the ID
            // cell of SelectedRows[0]. Header visual styles must be disabled, or the header
            // colours set below are ignored.
            DataGridView dgv = new DataGridView { Dock = DockStyle.Fill, BackgroundColor = Color.White, BorderStyle = BorderStyle.None, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowTemplate = { Height = 34 }, EnableHeadersVisualStyles = false, Font = new Font("Segoe UI", 9.5f), ForeColor = RenkYaziKoyu };
            dgv.ColumnHeadersDefaultCellStyle.BackColor = RenkTabloBaslik;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgv.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            dgv.ColumnHeadersHeight = 38;
            // The selected row gets a light background with the normal dark text, so it stays
            // readable.
            dgv.DefaultCellStyle.SelectionBackColor = Color.FromArgb(219, 234, 254);
            dgv.DefaultCellStyle.SelectionForeColor = RenkYaziKoyu;
            return dgv;
        }
    }
}

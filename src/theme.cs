/*
 * Applies a dark look to WinForms forms by walking each form's control tree. ModernButton is a
 * flat, bold button whose hover colour is re-derived whenever its back colour changes. ApplyTheme
 * picks one of two modes from the form's Name, then ApplyControlRecursively restyles controls and
 * descends into every child that has children. Full mode also darkens the form, neutral buttons,
 * black labels and container panels. The other mode only restyles grids, text boxes and combo
 * boxes, and turns two warning label colours orange.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    // YENİ MODERN TEMA MOTORU

    public class ModernButton : Button
    {
        /// <summary>
        /// Sets the fixed flat look, then calls UpdateHoverColor last so the initial BackColor also
        /// gets a matching hover colour.
        /// </summary>
        public ModernButton()
        {
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.Cursor = Cursors.Hand;
            this.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.Height = 35;
            this.Padding = new Padding(5);
            
            UpdateHoverColor();
        }

        /// <summary>
        /// Calls base first so BackColorChanged subscribers still run; without the UpdateHoverColor
        /// call, a colour set after construction would keep the grey hover chosen in the
        /// constructor.
        /// </summary>
        protected override void OnBackColorChanged(System.EventArgs e)
        {
            base.OnBackColorChanged(e);
            UpdateHoverColor();
        }

        /// <summary>
        /// Matches exact ARGB colours only; for example BackColor (0,120,215) gets hover
        /// (0,100,190), while any other shade, even (0,121,215), falls to the grey (180,180,180).
        /// </summary>
        private void UpdateHoverColor()
        {
            // Hover efektleri (Küçük bir ton farkı)
            if (BackColor == Color.FromArgb(0, 120, 215)) this.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 100, 190); // Mavi Hover
            else if (BackColor == Color.FromArgb(46, 204, 113)) this.FlatAppearance.MouseOverBackColor = Color.FromArgb(39, 174, 96); // Yeşil Hover
            else if (BackColor == Color.FromArgb(231, 76, 60)) this.FlatAppearance.MouseOverBackColor = Color.FromArgb(192, 57, 43); // Kırmızı Hover
            else this.FlatAppearance.MouseOverBackColor = Color.FromArgb(180, 180, 180); // Varsayılan Hover
        }
    }

    public static class ModernTheme
    {
        /// <summary>
        /// The checks use the control's Name property, so a form whose Name was changed at runtime
        /// takes a different branch.
        /// </summary>
        public static void ApplyTheme(Form form)
        {
            // Eğer formda özel renk kodu (ColorTranslator.FromHtml) ile boyanmış butonlar (ör: Yeşil Nakit, Mavi Karttlar) varsa, 
            // tüm formu koyu renge boyamak o butonları da bozuyordu. Sadece varsayılan renkli formları boyayalım.
            bool fullFormTheme = true;

            if (form.Name == "LoginForm") // Giriş ekranı doğası gereği kendine özel temalı halihazırda
            {
                // With fullTheme false, grids, text boxes and combo boxes are still recoloured,
                // and only the orange remap applies to labels.
                ModernTheme.ApplyControlRecursively(form, false);
                return;
            }

            // Forms named here skip the form, button, black-label and container darkening, but
            // still get the grid, input and orange-label changes.
            if (form.Name == "Form1" ||
                form.Name == "CategoryRibbonForm" || form.Name == "CariYonetimFormu" ||
                form.Name == "FinansForm" || form.Name == "MalAlimForm" || form.Name == "MuhasebeForm" ||
                form.Name == "PerakendeForm" || form.Name == "RaporlarForm" || form.Name == "SatisFormu" ||
                form.Name == "SiparisForm" || form.Name == "StokForm" || form.Name == "SubeRaporlariForm" ||
                form.Name == "ToptanciForm" || form.Name == "OnlineFisForm" || form.Name == "UnifiedLoginForm" ||
                form.Name == "QrSahaForm")
            {
                fullFormTheme = false; // Bu formlar zaten kesintisiz öztemalı
            }

            ModernTheme.ApplyControlRecursively(form, fullFormTheme);
        }

        /// <summary>
        /// In either mode a DataGridView, TextBox or ComboBox is always recoloured; fullTheme only
        /// gates the form, neutral buttons, black labels and containers.
        /// </summary>
        private static void ApplyControlRecursively(Control control, bool fullTheme)
        {
            if (fullTheme && control is Form)
            {
                control.BackColor = Color.FromArgb(30, 30, 30); // Koyu Mod m_Zemin
                control.ForeColor = Color.White;
            }

            foreach (Control child in control.Controls)
            {
                if (child is Button btn)
                {
                    // ModernButton instances are left untouched here, so they keep the colours and
                    // hover logic set by their own class.
                    if (btn is not ModernButton)
                    {
                        // Sadece buton standart "Nötr" rengindeyse koyu temaya boya. 
                        // Buton zaten rengarenkse (Yeşil, Kırmızı, Mavi) dokunma.
                        bool isCustomColored = btn.BackColor != Color.Transparent && 
                                               btn.BackColor != SystemColors.Control && 
                                               btn.BackColor != SystemColors.ControlLight &&
                                               btn.BackColor != SystemColors.ControlDark &&
                                               btn.BackColor != Color.FromArgb(240, 240, 240);

                        // Color equality also compares known-colour identity, so
                        // SystemColors.Control and FromArgb(240,240,240) are separate checks; a
                        // button still at SystemColors.Control becomes (45,45,48) with a blue
                        // border and blue hover.
                        if (fullTheme && !isCustomColored)
                        {
                            btn.BackColor = Color.FromArgb(45, 45, 48);
                            btn.ForeColor = Color.White;
                            ((Button)btn).FlatStyle = FlatStyle.Flat;
                            ((Button)btn).FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
                            ((Button)btn).FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 120, 215);
                        }
                    }
                }
                else if (child is DataGridView dgv)
                {
                    // This runs in both modes, including for LoginForm.
                    dgv.BackgroundColor = Color.FromArgb(37, 37, 38);
                    dgv.BorderStyle = BorderStyle.None;
                    dgv.EnableHeadersVisualStyles = false;
                    
                    // RowTemplate only shapes rows created afterwards; rows already in the grid
                    // keep their height.
                    dgv.RowTemplate.Height = 35; // Satırları aç, havadar yap
                    dgv.ForeColor = Color.White;
                    
                    dgv.DefaultCellStyle.BackColor = Color.FromArgb(37, 37, 38);
                    dgv.DefaultCellStyle.ForeColor = Color.FromArgb(220, 220, 220);
                    dgv.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
                    dgv.DefaultCellStyle.SelectionForeColor = Color.White;
                    
                    dgv.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(45, 45, 48);
                    dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(200, 200, 200);
                    dgv.ColumnHeadersDefaultCellStyle.Padding = new Padding(8, 0, 0, 0);
                    
                    dgv.CellBorderStyle = DataGridViewCellBorderStyle.None;
                    dgv.GridColor = Color.FromArgb(45, 45, 48);
                }
                else if (child is TextBox txt)
                {
                    txt.BackColor = Color.FromArgb(45, 45, 48);
                    txt.ForeColor = Color.White;
                    txt.BorderStyle = BorderStyle.FixedSingle;
                }
                else if (child is Label lbl)
                {
                    // Sadece siyah varsayılan yazı renklerini beyaza çevir, rengarenk olanları (ör: Kırmızı) koru.
                    if (lbl.ForeColor == Color.Black || lbl.ForeColor == Color.FromArgb(0,0,0) || lbl.ForeColor == SystemColors.ControlText)
                    {
                        // In non-full mode the label keeps its existing colour, so this assignment
                        // changes nothing there; the orange remap that follows runs in both modes.
                        lbl.ForeColor = fullTheme ? Color.White : lbl.ForeColor;
                    }
                    // İnce uyarı ibareleri için renk düzeltmeleri (Koyu temada okunaklı olsun diye turuncu yap):
                    if (lbl.ForeColor == Color.FromArgb(211, 84, 0) || lbl.ForeColor == Color.MediumVioletRed) lbl.ForeColor = Color.Orange;
                }
                else if (child is ComboBox cmb)
                {
                    cmb.BackColor = Color.FromArgb(45, 45, 48);
                    cmb.ForeColor = Color.White;
                    cmb.FlatStyle = FlatStyle.Flat;
                }

                // Alt kontrolleri / Panelleri de koyu yap
                if (fullTheme && (child is Panel || child is GroupBox || child is FlowLayoutPanel || child is TabPage || child is TableLayoutPanel))
                {
                     // Containers coloured (200,200,180) or ControlLightLight, or named pnlTema or
                     // btnCiktiAl, keep their own colours.
                     if (child.BackColor != Color.FromArgb(200, 200, 180) && child.BackColor != SystemColors.ControlLightLight && child.Name != "pnlTema" && child.Name != "btnCiktiAl")
                     {
                     child.BackColor = Color.FromArgb(30, 30, 30);
                     child.ForeColor = Color.White;
                     }
                }
                
                // Tüm alt elementleri (Özyineleme)
                if (child.HasChildren)
                {
                    // fullTheme is passed down unchanged, so nested panels, tab pages and any
                    // other control with children follow the same mode as the form.
                    ApplyControlRecursively(child, fullTheme);
                }
            }
        }
    }
}

/*
 * Creates a new staff user or edits an existing one. It captures the login name, full name,
 * password, role and five permission flags. When an existing user is passed in, every field starts
 * from that user's values; otherwise defaults apply. Saving requires the three text fields to be
 * non-blank, then either appends a new user or overwrites the passed object in place, persists the
 * data store and closes the dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace RalroRa
{
    public class PersonelYetkiForm : MarketDialogBase
    {
        /// <summary>
        /// A null argument means create mode; a non-null user is changed directly on save, so the
        /// caller's object reflects the edits.
        /// </summary>
        public PersonelYetkiForm(Kullanici mevcut = null)
        {
            Kur(mevcut == null ? "👤 Yeni Personel" : "✏️ Personel Düzenle", "Kasiyer yetkilerini seçiniz", 490, 490, Form1.RenkAktifTab);

            TextBox tKul = Alan("Kullanıcı Adı:", 10, mevcut?.KullaniciAdi ?? "");
            TextBox tAd = Alan("Adı Soyadı:", 68, mevcut?.AdSoyad ?? "");
            TextBox tSifre = Alan("Şifre:", 126, mevcut?.Sifre ?? "");

            ComboBox cmbRol = new ComboBox { Location = new Point(220, 185), Width = 190, Font = new Font("Segoe UI", 10), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbRol.Items.AddRange(new object[] { "Kasiyer", "Admin" });
            // A missing role falls back to Kasiyer. The change handler is attached later, so this
            // initial assignment does not tick the permission boxes for an existing Admin.
            cmbRol.Text = mevcut?.Rol ?? "Kasiyer";

            CheckBox cIade = new CheckBox { Text = "Satış İptali ve İade Alma Yetkisi", Location = new Point(24, 220), AutoSize = true, Checked = mevcut?.YetkiIadeAlma ?? false, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };
            CheckBox cFiyat = new CheckBox { Text = "Kasada Fiyat Değiştirme ve İskonto Yetkisi", Location = new Point(24, 246), AutoSize = true, Checked = mevcut?.YetkiFiyatIndirim ?? false, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };
            CheckBox cStok = new CheckBox { Text = "Stok, Ürün, Toptancı ve Etiket Yetkisi", Location = new Point(24, 272), AutoSize = true, Checked = mevcut?.YetkiStokYonetimi ?? false, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };
            // Veresiye is the only permission ticked by default for a new user; the other four
            // start unticked.
            CheckBox cVeresiye = new CheckBox { Text = "Veresiye Defteri ve Tahsilat Yetkisi", Location = new Point(24, 298), AutoSize = true, Checked = mevcut?.YetkiVeresiyeDefteri ?? true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };
            CheckBox cZRap = new CheckBox { Text = "Gün Sonu Z Raporu Görme Yetkisi", Location = new Point(24, 324), AutoSize = true, Checked = mevcut?.YetkiZRaporu ?? false, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };

            cmbRol.SelectedIndexChanged += (s, e) =>
            {
                // Choosing Admin ticks all five boxes, but switching back to Kasiyer leaves them
                // ticked until they are cleared by hand.
                if (cmbRol.Text == "Admin") { cIade.Checked = cFiyat.Checked = cStok.Checked = cVeresiye.Checked = cZRap.Checked = true; }
            };

            PnlGovde.Controls.AddRange(new Control[] {
                new Label{Text="Yetki Grubu:",Location=new Point(20,188),AutoSize=true,Font=new Font("Segoe UI",9.5f,FontStyle.Bold)},cmbRol,cIade,cFiyat,cStok,cVeresiye,cZRap });

            Button save = AltButonlar("✓ PERSONELİ KAYDET", 0, Form1.RenkYesil);
            save.Click += (s, e) =>
            {
                // If any of these fields is blank, the click returns without saving and the dialog
                // stays open.
                if (string.IsNullOrWhiteSpace(tKul.Text) || string.IsNullOrWhiteSpace(tAd.Text) || string.IsNullOrWhiteSpace(tSifre.Text)) return;
                if (mevcut == null)
                {
                    // The new ID is one above the current highest, so IDs 1, 2 and 5 give 6 and
                    // gaps are not reused; an empty list starts at 1.
                    int yeniId = MarketVeritabani.Veri.Kullanicilar.Count > 0 ? MarketVeritabani.Veri.Kullanicilar.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.Kullanicilar.Add(new Kullanici { ID = yeniId, KullaniciAdi = tKul.Text.Trim(), AdSoyad = tAd.Text.Trim(), Sifre = tSifre.Text.Trim(), Rol = cmbRol.Text, YetkiIadeAlma = cIade.Checked, YetkiFiyatIndirim = cFiyat.Checked, YetkiStokYonetimi = cStok.Checked, YetkiVeresiyeDefteri = cVeresiye.Checked, YetkiZRaporu = cZRap.Checked });
                }
                else
                {
                    mevcut.KullaniciAdi = tKul.Text.Trim();
                    mevcut.AdSoyad = tAd.Text.Trim();
                    mevcut.Sifre = tSifre.Text.Trim();
                    mevcut.Rol = cmbRol.Text;
                    mevcut.YetkiIadeAlma = cIade.Checked;
                    mevcut.YetkiFiyatIndirim = cFiyat.Checked;
                    mevcut.YetkiStokYonetimi = cStok.Checked;
                    mevcut.YetkiVeresiyeDefteri = cVeresiye.Checked;
                    mevcut.YetkiZRaporu = cZRap.Checked;
                }
                // The store is saved for both the add and the edit path, and only then is the
                // dialog closed.
                MarketVeritabani.Kaydet();
                Close();
            };
        }
    }
}

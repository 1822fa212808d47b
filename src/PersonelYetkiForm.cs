/*
 * Adds a new staff user or edits an existing Kullanici, covering login name, full name, password,
 * role and five permission flags. When no user is passed, the text fields take their defaults and
 * only YetkiVeresiyeDefteri starts checked. Saving either appends a new Kullanici or overwrites
 * the passed object's properties in place, then persists through MarketVeritabani.Kaydet and
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class PersonelYetkiForm : MarketDialogBase
    {
        public PersonelYetkiForm(Kullanici mevcut = null)
        {
            Kur(mevcut == null ? va.aff.pK() : va.aff.pj(), va.aff.pk(), 490, 490, Form1.RenkAktifTab);

            TextBox tKul = Alan(va.aff.pL(), 10, mevcut?.KullaniciAdi ?? va.aff.h());
            TextBox tAd = Alan(va.aff.pl(), 68, mevcut?.AdSoyad ?? va.aff.h());
            TextBox tSifre = Alan(va.aff.pM(), 126, mevcut?.Sifre ?? va.aff.h());

            ComboBox cmbRol = new ComboBox { Location = new Point(220, 185), Width = 190, Font = new Font(va.aff.K(), 10), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbRol.Items.AddRange(new object[] { va.aff.dM(), va.aff.hT() });
            // The role is set before the change handler below is attached, so opening an existing
            // user keeps that user's stored permission flags.
            cmbRol.Text = mevcut?.Rol ?? va.aff.dM();

            CheckBox cIade = new CheckBox { Text = va.aff.pm(), Location = new Point(24, 220), AutoSize = true, Checked = mevcut?.YetkiIadeAlma ?? false, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold) };
            CheckBox cFiyat = new CheckBox { Text = va.aff.pN(), Location = new Point(24, 246), AutoSize = true, Checked = mevcut?.YetkiFiyatIndirim ?? false, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold) };
            CheckBox cStok = new CheckBox { Text = va.aff.pn(), Location = new Point(24, 272), AutoSize = true, Checked = mevcut?.YetkiStokYonetimi ?? false, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold) };
            CheckBox cVeresiye = new CheckBox { Text = va.aff.pO(), Location = new Point(24, 298), AutoSize = true, Checked = mevcut?.YetkiVeresiyeDefteri ?? true, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold) };
            CheckBox cZRap = new CheckBox { Text = va.aff.po(), Location = new Point(24, 324), AutoSize = true, Checked = mevcut?.YetkiZRaporu ?? false, Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold) };

            // Choosing the second role checks all five permissions. Switching back to the first
            // role leaves them checked rather than clearing them.
            cmbRol.SelectedIndexChanged += (s, e) => {
                if (cmbRol.Text == va.aff.hT()) { cIade.Checked = cFiyat.Checked = cStok.Checked = cVeresiye.Checked = cZRap.Checked = true; }
            };

            this.PnlGovde.Controls.AddRange(new Control[] { new Label { Text = va.aff.pP(), Location = new Point(20, 188), AutoSize = true, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold) }, cmbRol, cIade, cFiyat, cStok, cVeresiye, cZRap });

            Button btnKaydet = AltButonlar(va.aff.pp(), 0, Form1.RenkYesil);
            btnKaydet.Click += (s, e) => {
                // If any of the three text fields is empty after trimming, the save is skipped
                // silently and the dialog stays open.
                if (string.IsNullOrWhiteSpace(tKul.Text.Trim()) || string.IsNullOrWhiteSpace(tAd.Text.Trim()) || string.IsNullOrWhiteSpace(tSifre.Text.Trim())) return;
                if (mevcut == null)
                {
                    // New IDs continue from the highest existing ID, not from the count: IDs 3 and
                    // 7 give 8, and an empty list starts at 1. The username is not compared
                    // against existing users, so a repeated name is stored as entered.
                    int nid = MarketVeritabani.Veri.Kullanicilar.Count > 0 ? MarketVeritabani.Veri.Kullanicilar.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.Kullanicilar.Add(new Kullanici { ID = nid, KullaniciAdi = tKul.Text.Trim(), AdSoyad = tAd.Text.Trim(), Sifre = tSifre.Text.Trim(), Rol = cmbRol.Text, YetkiIadeAlma = cIade.Checked, YetkiFiyatIndirim = cFiyat.Checked, YetkiStokYonetimi = cStok.Checked, YetkiVeresiyeDefteri = cVeresiye.Checked, YetkiZRaporu = cZRap.Checked });
                }
                else
                {
                    // Edits are written straight into the object passed to the constructor, so any
                    // caller holding that reference sees the new values even before the data is
                    // saved.
                    mevcut.KullaniciAdi = tKul.Text.Trim(); mevcut.AdSoyad = tAd.Text.Trim(); mevcut.Sifre = tSifre.Text.Trim(); mevcut.Rol = cmbRol.Text;
                    mevcut.YetkiIadeAlma = cIade.Checked; mevcut.YetkiFiyatIndirim = cFiyat.Checked; mevcut.YetkiStokYonetimi = cStok.Checked; mevcut.YetkiVeresiyeDefteri = cVeresiye.Checked; mevcut.YetkiZRaporu = cZRap.Checked;
                }
                MarketVeritabani.Kaydet(); this.Close();
            };
        }
    }
}

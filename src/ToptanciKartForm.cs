/*
 * Creates a wholesaler card when no Toptanci is passed, or edits the given one in place, then
 * saves with MarketVeritabani.Kaydet and closes. With an empty company name, the save button does
 * nothing.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class ToptanciKartForm : MarketDialogBase
    {
        public ToptanciKartForm(Toptanci mevcut = null)
        {
            Kur(mevcut == null ? va.aff.nn() : va.aff.nN(), va.aff.nO(), 460, 410, Form1.RenkAktifTab);
            TextBox tFirma = Alan(va.aff.no(), 12, mevcut?.FirmaAdi ?? ""), tYetkili = Alan(va.aff.nP(), 72, mevcut?.Yetkili ?? ""), tTel = Alan(va.aff.np(), 132, mevcut?.Telefon ?? ""), tNot = Alan(va.aff.nQ(), 192, mevcut?.Notlar ?? ""), tBorc = Alan(va.aff.nq(), 252, mevcut != null ? mevcut.Borcumuz.ToString() : va.aff.bm());
            AltButonlar(va.aff.nR(), 0, Form1.RenkYesil).Click += (s, e) => { 
                if (string.IsNullOrWhiteSpace(tFirma.Text)) return; 
                // If parsing fails, brc stays 0, so a bad entry stores a zero debt instead of
                // blocking the save.
                decimal.TryParse(tBorc.Text.Replace(va.aff.Cu(), va.aff.CL()), out var brc); 
                if (mevcut == null) { 
                    // IDs continue from the highest existing ID, so with cards 2 and 5 present the
                    // new card gets 6.
                    int id = MarketVeritabani.Veri.Toptancilar.Count > 0 ? MarketVeritabani.Veri.Toptancilar.Max(x => x.ID) + 1 : 1; 
                    MarketVeritabani.Veri.Toptancilar.Add(new Toptanci { ID = id, FirmaAdi = tFirma.Text.Trim(), Yetkili = tYetkili.Text.Trim(), Telefon = tTel.Text.Trim(), Notlar = tNot.Text.Trim(), Borcumuz = brc });
                    // Only a new card with a positive opening debt records a movement. Editing
                    // overwrites Borcumuz without recording one.
                    if (brc > 0) MarketVeritabani.ToptanciHareketEkle(id, tFirma.Text.Trim(), va.aff.Uh(), va.aff.UI(), brc);
                } else { 
                    mevcut.FirmaAdi = tFirma.Text.Trim(); mevcut.Yetkili = tYetkili.Text.Trim(); mevcut.Telefon = tTel.Text.Trim(); mevcut.Notlar = tNot.Text.Trim(); mevcut.Borcumuz = brc; 
                } 
                MarketVeritabani.Kaydet(); DialogResult = DialogResult.OK; Close(); 
            };
        }
    }
}

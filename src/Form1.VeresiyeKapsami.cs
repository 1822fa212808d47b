/*
 * Holds the screen logic behind the main form's pages as nested helper classes whose control
 * fields are filled in from outside, each reading and changing the shared lists in
 * MarketVeritabani.Veri. Every page follows one pattern: a Listele-style method clears its grid
 * and rebuilds it from the data, and each action handler opens a modal dialog and then lists
 * again, so edits made in the dialog show at once. Selection is always resolved by reading the ID
 * cell of the first selected row and looking the record up by ID, so grid rows never hold the
 * objects themselves. Label drawing and printing are handed back to the owning Form1 through its
 * form field. The supplier page also recomputes and saves stored balances each time it lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Backs the credit-customer page: it lists and totals customer balances and reopens the
        /// list after each customer dialog.
        /// </summary>
        private sealed class VeresiyeSayfasi
        {
            public DataGridView dgv;
            public TextBox txtAra;
            public Label lblToplamAlacak;
            public VeresiyeSayfasi() { }
            internal void Listele()
            {
                string aranan = txtAra.Text.Trim();
                string arananLower = aranan.ToLower();
                dgv.Rows.Clear();

                // An empty search matches every customer; rows are ordered by balance from highest
                // to lowest.
                var filtreliListe = (from x in MarketVeritabani.Veri.Musteriler where x.AdSoyad.ToLower().Contains(arananLower) || x.Telefon.Contains(aranan) orderby x.Bakiye descending select x).ToList();

                // Only positive balances are summed, so balances of 120, -30 and 50 give 170, not
                // 140.
                decimal toplamAlacakli = (from x in filtreliListe where x.Bakiye > 0 select x.Bakiye).Sum();
                // The label wording depends on whether a search is active, but both wordings show
                // the same filtered sum.
                lblToplamAlacak.Text = !string.IsNullOrEmpty(aranan) ? "Bulunan Alacaklar: " + toplamAlacakli.ToString("n2") + " ₺" : "Toplam Veresiye Alacağımız: " + toplamAlacakli.ToString("n2") + " ₺";

                foreach (var m in filtreliListe) { int r = dgv.Rows.Add(m.ID, m.AdSoyad, m.Telefon, m.AdresNot, m.Bakiye.ToString("n2") + " ₺"); dgv.Rows[r].Cells["Bakiye"].Style.ForeColor = m.Bakiye > 0 ? RenkKirmizi : RenkYesil; }
            }
            /// <summary>
            /// Does nothing when there is no selection or the ID matches no customer; both the
            /// double-click and the detail button route here.
            /// </summary>
            internal void SeciliMusteriAc()
            {
                if (dgv.SelectedRows.Count > 0)
                {
                    VeresiyeMusteri s = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value));
                    if (s != null)
                    {
                        using (var pencere = new MusteriCariMerkeziForm(s)) pencere.ShowDialog();
                        Listele();
                    }
                }
            }
            internal void YaslandirmaAc(object s, EventArgs e) { using (var pencere = new VeresiyeYaslandirmaForm()) pencere.ShowDialog(); Listele(); }
            internal void MusteriHucreCiftTik(object s, DataGridViewCellEventArgs e) { SeciliMusteriAc(); }
            internal void DetayAc(object s, EventArgs e) { SeciliMusteriAc(); }
            internal void Ara(object s, EventArgs e) { Listele(); }
            internal void MusteriEkle(object s, EventArgs e) { using (var pencere = new MarketMusteriForm(null)) pencere.ShowDialog(); Listele(); }
        }

    }
}

// Derlemeye girmez: ToptanciListesi, ToptanciSayfasi'nın (Form1.VeresiyeKapsami.cs) eksik kopyası (dgv ve Listele yok)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private sealed partial class ToptanciListesi
        {
            /// <summary>
            /// Reads the ID cell of the first selected row and returns the supplier with that ID.
            /// It returns null when no row is selected or no supplier matches. Convert.ToInt32
            /// turns a null cell value into 0, which then matches only a supplier whose ID is 0.
            /// </summary>
            internal Toptanci SeciliToptanci()
            {
                if (dgv.SelectedRows.Count <= 0)
                {
                    return null;
                }
                return MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value));
            }

            internal void Yenile_Click(object s, EventArgs e)
            {
                Listele();
            }

            /// <summary>
            /// ShowDialog blocks until the card form closes, so Listele redraws the grid only
            /// afterwards, with whatever the form changed. The null argument is passed straight to
            /// the card form.
            /// </summary>
            internal void YeniToptanci_Click(object s, EventArgs e)
            {
                new ToptanciKartForm(null).ShowDialog();
                Listele();
            }

            /// <summary>
            /// The selection handlers share one pattern: with no selected supplier they do nothing,
            /// otherwise they show their form modally for that supplier and re-list once it closes.
            /// </summary>
            internal void MalAlim_Click(object s, EventArgs e)
            {
                Toptanci toptanci = SeciliToptanci();
                if (toptanci != null)
                {
                    new ToptanciMalAlimForm(toptanci).ShowDialog();
                    Listele();
                }
            }

            internal void BorcEkle_Click(object s, EventArgs e)
            {
                Toptanci toptanci = SeciliToptanci();
                if (toptanci != null)
                {
                    new ToptanciBorcEkleForm(toptanci).ShowDialog();
                    Listele();
                }
            }

            internal void Odeme_Click(object s, EventArgs e)
            {
                Toptanci toptanci = SeciliToptanci();
                if (toptanci != null)
                {
                    new ToptanciOdemeForm(toptanci).ShowDialog();
                    Listele();
                }
            }

            internal void Detay_Click(object s, EventArgs e)
            {
                Toptanci toptanci = SeciliToptanci();
                if (toptanci != null)
                {
                    new ToptanciDetayForm(toptanci).ShowDialog();
                    Listele();
                }
            }

            /// <summary>
            /// The event arguments are ignored and the selected row is used instead, so a
            /// double-click anywhere, even on a header, opens the detail of whatever row is
            /// currently selected.
            /// </summary>
            internal void Grid_CellDoubleClick(object s, DataGridViewCellEventArgs e)
            {
                Toptanci toptanci = SeciliToptanci();
                if (toptanci != null)
                {
                    new ToptanciDetayForm(toptanci).ShowDialog();
                    Listele();
                }
            }
        }
    }
}

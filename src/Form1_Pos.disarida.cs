// Form1_Pos.cs'ten taşındı: FiyatGorAc'ın ikinci kopyası (Form1.KasaSepeti.cs'teki kullanılır); derlemeye girmez.
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using static RalroRa.MarketVeritabani;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private void FiyatGorAc()
        {
            new FiyatGorKioskForm().ShowDialog();
            txtBarkodGiris?.Focus();
        }
    }
}

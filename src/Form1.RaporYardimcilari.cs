/*
 * Fiş, Z raporu ve personel sayfalarının ortak parçaları: sayfanın üst araç çubuğu, çubuktaki renkli
 * düğme, Z raporunun özet kartı ve Z raporu yazdırma (gün sonu önizlemesine gider).
 */
namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>Sayfanın üstündeki, etiket, tarih ve düğmeleri soldan sağa dizen çubuk.</summary>
        internal FlowLayoutPanel UstBarOlustur()
        {
            return new FlowLayoutPanel { Dock = DockStyle.Top, Height = 50, BackColor = Color.White, Padding = new Padding(12, 6, 12, 6), WrapContents = false };
        }

        /// <summary>Üst çubuktaki renkli, düz düğme.</summary>
        internal Button BarButon(string metin, Color renk, int genislik)
        {
            Button b = new Button { Text = metin, Width = genislik, Height = 32, BackColor = renk, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Cursor = Cursors.Hand, Margin = new Padding(0, 5, 6, 0) };
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        /// <summary>Z raporundaki özet kartı: başlık, büyük tutar, alt bilgi ve solda renkli şerit.</summary>
        internal Control OzetKart(string baslik, string deger, string alt, Color vurgu)
        {
            Panel kart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(4, 0, 4, 0), Padding = new Padding(12, 8, 8, 6) };
            kart.Controls.Add(new Label { Text = deger, Dock = DockStyle.Fill, Font = new Font("Segoe UI", 15f, FontStyle.Bold), ForeColor = vurgu, TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false });
            kart.Controls.Add(new Label { Text = alt, Dock = DockStyle.Bottom, Height = 18, Font = new Font("Segoe UI", 8f), ForeColor = Color.FromArgb(100, 116, 139), UseMnemonic = false });
            kart.Controls.Add(new Label { Text = baslik, Dock = DockStyle.Top, Height = 20, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105), UseMnemonic = false });
            kart.Controls.Add(new Panel { Dock = DockStyle.Left, Width = 5, BackColor = vurgu });
            return kart;
        }

        /// <summary>Son hesaplanan Z raporu tutarlarını gün sonu önizlemesinde gösterir ve yazdırır.</summary>
        internal void HtmlZRaporuYazdir(decimal nakit, decimal kart, decimal veresiye, decimal tahsilat, decimal gider, decimal netKasa, decimal ciro, int fisSayisi, DateTime bas, DateTime bit)
        {
            GunSonuOnizle(bas, bit, fisSayisi, nakit, kart, veresiye, tahsilat, gider, netKasa, ciro);
        }
    }
}

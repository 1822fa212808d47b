/*
 * Adds and removes the product categories held in MarketVeritabani.Veri.Kategoriler. Each change
 * saves the data and rebuilds the list box from that collection.
 */
namespace RalroRa
{
    public class KategoriYonetimForm : MarketDialogBase
    {
        public KategoriYonetimForm()
        {
            Kur("🏷️ KATEGORİ YÖNETİMİ", "Sistemde kayıtlı ürün kategorilerini tanımlayın veya kaldırın", 460, 420, Form1.RenkTeal);
            TextBox txtYeni = Alan("Yeni Kategori Adı (Örn: İÇECEK, ATIŞTIRMALIK):", 10, ""); 
            Button btnEkle = new Button { Text = "➕ SİSTEME EKLE", Location = new Point(20, 68), Size = new Size(this.ClientSize.Width - 45, 36), BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold), FlatStyle = FlatStyle.Flat }; 
            ListBox lst = new ListBox { Location = new Point(20, 114), Size = new Size(this.ClientSize.Width - 45, 150), Font = new Font("Segoe UI", 10.5f, FontStyle.Bold) };

            void YenileListe() { lst.Items.Clear(); foreach (var k in MarketVeritabani.Veri.Kategoriler) lst.Items.Add(k); }
            
            // The name is trimmed and upper-cased before the check, so "içecek " and an existing
            // "İÇECEK" count as duplicates. Empty or duplicate names are ignored with no message,
            // and the text box is kept.
            btnEkle.Click += (s, e) => { string v = txtYeni.Text.Trim().ToUpper(); if (!string.IsNullOrEmpty(v) && !MarketVeritabani.Veri.Kategoriler.Contains(v)) { MarketVeritabani.Veri.Kategoriler.Add(v); MarketVeritabani.Kaydet(); txtYeni.Clear(); YenileListe(); } }; 
            // Does nothing when no category is selected.
            AltButonlar("🗑️ SEÇİLİ KATEGORİYİ SİL", 0, Form1.RenkKirmizi).Click += (s, e) => { if (lst.SelectedItem is string v) { MarketVeritabani.Veri.Kategoriler.Remove(v); MarketVeritabani.Kaydet(); YenileListe(); } }; 
            YenileListe(); 
            PnlGovde.Controls.AddRange(new Control[] { btnEkle, lst });
        }
    }
}

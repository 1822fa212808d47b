// Form1.KasaKapsamlari.cs'ten taşındı: toptancı sayfasının kapanışı.

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private sealed partial class ToptanciSayfasi
        {
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            public System.Windows.Forms.Label lblToplamBorc;

            internal void Listele()
            {
                dgv.Rows.Clear();

                foreach (var topItem in MarketVeritabani.Veri.Toptancilar)
                {
                    // Hesabı etkileyen tüm hareketleri çekiyoruz (Alışlar, Ödemeler, İadeler, İskontolar)
                    var hareketler = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == topItem.ID).ToList();
                    if (hareketler.Count > 0)
                    {
                        decimal h = 0;
                        foreach (var a in hareketler)
                        {
                            // Ödeme, İade ve İskonto bakiyeyi AZALTAN (Artı) işlemlerdir.
                            // Alış ve Reş bakiyeyi ARTTIRAN (Eksi) işlemlerdir.
                            bool bakiyeyiAzaltanIslem = a.IslemTuru.Contains("Ödeme", System.StringComparison.OrdinalIgnoreCase) ||
                                                        a.IslemTuru.Contains("İade", System.StringComparison.OrdinalIgnoreCase) ||
                                                        a.IslemTuru.Contains("İskonto", System.StringComparison.OrdinalIgnoreCase);

                            h += bakiyeyiAzaltanIslem ? -a.Tutar : a.Tutar;
                        }
                        topItem.Borcumuz = h; // Toptancının anlık cari hesabını senkronize et
                    }
                }
                MarketVeritabani.Kaydet(); // Hesaplanan güncel bakiyeyi veritabanına işle

                // Arama kutusundaki kelimeyi alıyoruz
                string aranan = txtAra.Text.Trim().ToLower();

                var filtreliToptancilar = MarketVeritabani.Veri.Toptancilar.Where(x =>
                    x.FirmaAdi.ToLower().Contains(aranan) || x.Yetkili.ToLower().Contains(aranan))
                    .OrderByDescending(x => x.Borcumuz).ToList();

                // Toplam borç göstergesi (sadece gerçek devreden borçlar üzerinden)
                decimal toplamBorc = MarketVeritabani.Veri.Toptancilar.Where(x => x.Borcumuz > 0).Sum(x => x.Borcumuz);
                lblToplamBorc.Text = $"TOPLAM TOPTANCI BORCUMUZ: {toplamBorc:N2} ₺";

                foreach (var t in filtreliToptancilar)
                {
                    var cariHareketleri = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == t.ID).ToList();

                    // Toplam Fiyat ve Kdv'li Toplam = Sadece Alış / Reş (Bakiyeyi Artıran) hareketlerin toplamı
                    decimal toplamAlisFiyati = cariHareketleri.Where(h => !h.IslemTuru.Contains("Ödeme", System.StringComparison.OrdinalIgnoreCase) && !h.IslemTuru.Contains("İade", System.StringComparison.OrdinalIgnoreCase) && !h.IslemTuru.Contains("İskonto", System.StringComparison.OrdinalIgnoreCase)).Sum(h => h.Tutar);

                    // Toplam Ödenen = Tüm Ödeme, İade ve İskonto hareketlerinin toplamı
                    decimal toplamOdeme = cariHareketleri.Where(h => h.IslemTuru.Contains("Ödeme", System.StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("İade", System.StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("İskonto", System.StringComparison.OrdinalIgnoreCase)).Sum(h => h.Tutar);

                    int rowId = dgv.Rows.Add(t.ID, t.FirmaAdi, t.Yetkili, t.Telefon, t.Notlar, $"{toplamAlisFiyati:N2} ₺", $"{toplamOdeme:N2} ₺", $"{t.Borcumuz:N2} ₺");
                    dgv.Rows[rowId].Cells["ToplamOdenen"].Style.ForeColor = Form1.RenkYesil;
                    dgv.Rows[rowId].Cells["Borc"].Style.ForeColor = t.Borcumuz > 0 ? Form1.RenkKirmizi : Form1.RenkYesil;
                }
            }
        }
    }
}

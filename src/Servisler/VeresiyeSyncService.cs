/*
 * Defines the JSON shapes for syncing one credit-sale customer account: a request carrying the
 * shop's identity, the customer's details, their balance and a list of sale or payment entries,
 * the service's reply, and the stored sync settings. System.Text.Json attributes map each property
 * to a snake_case key.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RalroRa.Servisler
{
    public class VeresiyeHareketDto
    {
        /// <summary>
        /// Defaults to local time when the object is created, sent as text in this fixed 24-hour
        /// pattern rather than as a DateTime.
        /// </summary>
        [JsonPropertyName("tarih")] public string Tarih { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// Entries count as sales unless the caller sets another kind.
        /// </summary>
        [JsonPropertyName("tip")] public string Tip { get; set; } = "SATIS";
        [JsonPropertyName("tutar")] public decimal Tutar { get; set; }
        [JsonPropertyName("aciklama")] public string Aciklama { get; set; } = "";
        [JsonPropertyName("fis_detay")] public string FisDetay { get; set; } = "";
    }

    public class VeresiyeSyncIstek
    {
        [JsonPropertyName("market_kodu")] public string MarketKodu { get; set; } = "";
        [JsonPropertyName("market_adi")] public string MarketAdi { get; set; } = "";
        [JsonPropertyName("api_anahtari")] public string ApiAnahtari { get; set; } = "";
        /// <summary>
        /// Sent as the number 1 rather than a JSON boolean.
        /// </summary>
        [JsonPropertyName("bulut_aktif")] public int BulutAktif { get; set; } = 1;
        
        [JsonPropertyName("yerel_musteri_id")] public string YerelMusteriId { get; set; } = "";
        [JsonPropertyName("ad_soyad")] public string AdSoyad { get; set; } = "";
        [JsonPropertyName("telefon")] public string Telefon { get; set; } = "";
        [JsonPropertyName("guncel_bakiye")] public decimal GuncelBakiye { get; set; }
        
        [JsonPropertyName("hareketler")] public List<VeresiyeHareketDto> Hareketler { get; set; } = new();
    }

    public class VeresiyeSyncYanit
    {
        [JsonPropertyName("ok")] public bool Ok { get; set; }
        /// <summary>
        /// These have no default, so they stay null when the reply omits the key.
        /// </summary>
        [JsonPropertyName("hata")] public string Hata { get; set; }
        [JsonPropertyName("token")] public string Token { get; set; }
        [JsonPropertyName("link")] public string Link { get; set; }
        /// <summary>
        /// Typed as a string, unlike the request's decimal balance, so callers must parse it before
        /// doing any arithmetic.
        /// </summary>
        [JsonPropertyName("guncel_bakiye")] public string GuncelBakiye { get; set; }
    }

    public class VeresiyeBulutAyarModel
    {
        [JsonPropertyName("sync_url")] public string SyncUrl { get; set; } = VeresiyeBulutServisi.VarsayilanSyncUrl;
        [JsonPropertyName("market_kodu")] public string MarketKodu { get; set; } = "";
        [JsonPropertyName("api_anahtari")] public string ApiAnahtari { get; set; } = "";

        public const string VarsayilanSyncApiAnahtari = "YOUR_API_KEY";
    }
}

/*
 * Holds one sales receipt record: receipt number, time, cashier, customer, discount, the payment
 * split with amount received and change, net profit, a return flag, send status, balance before
 * and after, and the sold line items.
 */
using System;
using System.Collections.Generic;

namespace RalroRa
{
    public class SatisFisi
    {
        public int ID { get; set; }
        public string FisNo { get; set; } = "";
        public DateTime Tarih { get; set; }
        public string KasiyerAdi { get; set; } = "";
        public string OdemeTuru { get; set; } = "";
        public int MusteriID { get; set; }
        public string MusteriAdi { get; set; } = "";
        public decimal Iskonto { get; set; }
        public decimal NakitTutar { get; set; }
        public decimal KartTutar { get; set; }
        public decimal VeresiyeTutar { get; set; }
        public decimal ToplamTutar { get; set; }
        public decimal AlinanPara { get; set; }
        public decimal ParaUstu { get; set; }
        public decimal NetKar { get; set; }
        public bool IadeMi { get; set; }
        public bool OkcGonderildiMi { get; set; }
        public string OkcDurumNotu { get; set; } = "";
        public decimal EskiBakiye { get; set; }
        public decimal YeniBakiye { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new receipt can take items without a null check.
        /// </summary>
        public List<SepetKalemi> Kalemler { get; set; } = new List<SepetKalemi>();
    }
}

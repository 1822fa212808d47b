/*
 * Holds one audit log entry: time, cashier, action type, detail text and a severity level that
 * defaults to Normal.
 */
using System;

namespace RalroRa
{
    public class SistemLog
    {
        public int ID { get; set; }
        public DateTime Tarih { get; set; }
        public string Kasiyer { get; set; } = "";
        public string IslemTuru { get; set; } = "";
        public string Detay { get; set; } = "";
        public string Kritiklik { get; set; } = "Normal";
    }
}

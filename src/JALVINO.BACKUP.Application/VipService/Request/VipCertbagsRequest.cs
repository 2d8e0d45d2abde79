/*
 * Data carrier for one certbags entry; certbags is a string-to-string dictionary that stays null
 * until a caller assigns one, as do the nullable price and date.
 */
using System;
using System.Collections.Generic;

namespace JALVINO.BACKUP.Application
{
    public sealed class VipCertbagsRequest
    {
        public string certbags_name { get; set; }
        public string memo { get; set; }
        public string certbags_id { get; set; }
        public decimal? certbags_price { get; set; }
        public string status { get; set; }
        public DateTime? oper_date { get; set; }
        public string oper_id { get; set; }
        public Dictionary<string, string> certbags { get; set; }
    }
}

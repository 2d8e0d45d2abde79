/*
 * Plain data carrier with only auto-properties and no logic, so every field starts at its type
 * default: null strings, zero for flow_id, limit_qty and sale_price, DateTime.MinValue for
 * oper_date and '\0' for sell_way.
 */
using System;

namespace JALVINO.BACKUP.Application
{
    public sealed class TendLuggageRequest
    {
        public string flow_no { get; set; }
        public string card_no { get; set; }
        public string card_id { get; set; }
        public int flow_id { get; set; }
        public string branch_no { get; set; }
        public string item_no { get; set; }
        public decimal limit_qty { get; set; }
        public DateTime oper_date { get; set; }
        /// <summary>
        /// Declared as a char, so only a one-character code fits here.
        /// </summary>
        public char sell_way { get; set; }
        public string oper_id { get; set; }
        public string cust_name { get; set; }
        public string cust_tel { get; set; }
        public string memo { get; set; }
        public string other1 { get; set; }
        public string other2 { get; set; }

        public string com_flag { get; set; }
        public string stock_flag { get; set; }
        public string sale_man { get; set; }
        public string item_barcode { get; set; }
        public decimal sale_price { get; set; }
    }
}

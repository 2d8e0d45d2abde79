/*
 * Data carrier for one giftcert: identifiers, pay and send fields, a begin/end date range and
 * gift_money. Every member defaults to null except IsNew, and nothing here validates or relates
 * the values.
 */
using System;

namespace JALVINO.BACKUP.Application
{
    public sealed class VipGiftcertRequest
    {
        public DateTime? begin_date { get; set; }
        /// <summary>
        /// branchlist and branchnamelist, like datalist and datanamelist, are single strings; this
        /// class does not split them or match them against each other.
        /// </summary>
        public string branchlist { get; set; }
        public string branchnamelist { get; set; }
        public string card_id { get; set; }
        public string cert_code { get; set; }
        public string datalist { get; set; }
        public string datanamelist { get; set; }
        public string datatype { get; set; }
        public DateTime? end_date { get; set; }
        public string flow_no { get; set; }
        public decimal? gift_money { get; set; }
        public string gift_type { get; set; }
        public string giftcert_no { get; set; }
        /// <summary>
        /// The only non-nullable member, so a new instance reads false rather than null.
        /// </summary>
        public bool IsNew { get; set; }
        public DateTime? oper_date { get; set; }
        public string oper_id { get; set; }
        public string pay_branch { get; set; }
        public DateTime? pay_date { get; set; }
        public string pay_oper { get; set; }
        public string send_branch { get; set; }
        public string status { get; set; }
        public string memo { get; set; }
        public string plan_no { get; set; }
        public string send_flowno { get; set; }
        public string certbags_id { get; set; }
    }
}

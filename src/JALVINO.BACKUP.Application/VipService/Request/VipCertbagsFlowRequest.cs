/*
 * Data carrier for one certbags flow record: strings for ids and numbers, nullable sale_num,
 * certbags_price and oper_date, so an absent value reads null rather than zero.
 */
using System;

namespace JALVINO.BACKUP.Application
{
    public sealed class VipCertbagsFlowRequest
    {
        public string flow_id { get; set; }
        public string card_id { get; set; }
        public string certbags_id { get; set; }
        public decimal? sale_num { get; set; }
        public decimal? certbags_price { get; set; }
        public string flow_no { get; set; }
        public string branch_no { get; set; }
        public DateTime? oper_date { get; set; }
        public string oper_id { get; set; }
    }
}

/*
 * Data carrier of stored-service settings: counts are nullable ints, amounts nullable decimals and
 * every flag a string, so each unset value reads null.
 */
namespace JALVINO.BACKUP.Application
{
    public sealed class VipStoredInfoRequest
    {
        public string begin_flag { get; set; }
        public string branch_no { get; set; }
        public decimal? consum_amt { get; set; }
        public int? consum_count { get; set; }
        public decimal? cost_amt { get; set; }
        public string memo { get; set; }
        public int? send_count { get; set; }
        public string send_flag { get; set; }
        public string server_id { get; set; }
        public string server_name { get; set; }
        public string server_no { get; set; }
        public string stop_flag { get; set; }
        public string stored_flag { get; set; }
        /// <summary>
        /// int? here, whereas VipStoredRequest.valid_days is decimal?, so copying from that class
        /// needs an explicit cast.
        /// </summary>
        public int? valid_days { get; set; }
    }
}

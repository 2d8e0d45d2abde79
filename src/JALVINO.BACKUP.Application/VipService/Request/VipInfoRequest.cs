/*
 * Carrier for one card change; change_amt and modify_date are nullable, so an omitted amount or
 * date reads null rather than zero.
 */
using System;

namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// 更新会员卡，会员操作流水请求
    /// </summary>
    public sealed class VipInfoRequest
    {
        public string card_id { get; set; }
        public decimal? change_amt { get; set; }
        public string memo { get; set; }
        public DateTime? modify_date { get; set; }
    }
}

using System;

namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// 储值卡类型对象类
    /// </summary>
    public sealed class VipSavCardSpecRequest
    {
        /// <summary>
        /// 储值卡ID
        /// </summary>
        public string card_id { get; set; }
        /// <summary>
        /// 储值类型
        /// </summary>
        public decimal acc_num { get; set; }
        /// <summary>
        /// 实际值
        /// </summary>
        public decimal real_num { get; set; }
        /// <summary>
        /// 检验标志（1：检验商品或分类，2：检验会员级别，3：全部）
        /// </summary>
        public string check_flag { get; set; }
        /// <summary>
        /// 详细检验内容
        /// </summary>
        public string check_items { get; set; }
        /// <summary>
        /// 储值单号
        /// </summary>
        public string savelist_flowno { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime? oper_date { get; set; }
        /// <summary>
        /// 类型（0：金额，1：优惠，2：天数，3：次数，4：计时，5：折, 6: 折扣）
        /// </summary>
        public string value_type { get; set; }

        /// <summary>
        /// 比例
        /// </summary>
        public string pay_rate { get; set; }
        public string spec_name { get; set; }
        /// <summary>
        /// 有效开始日期
        /// </summary>
        public DateTime? begin_date { get; set; }
        /// <summary>
        /// 有效截至日期
        /// </summary>
        public DateTime? end_date { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string memo { get; set; }
    }
}

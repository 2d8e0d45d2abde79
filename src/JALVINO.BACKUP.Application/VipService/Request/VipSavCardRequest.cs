using System;

namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// 储值卡消费详情
    /// </summary>
    public sealed class VipSavCardRequest
    {
        /// <summary>
        /// 储值卡ID
        /// </summary>
        public string card_id { get; set; }
        /// <summary>
        /// 储值卡号
        /// </summary>
        public string card_no { get; set; }
        /// <summary>
        /// 储值卡类型
        /// 此处如果为空，自动查询card_no的类型填入（兼容三个单据）
        /// </summary>
        public string card_type { get; set; }
        /// <summary>
        /// 开单部门
        /// </summary>
        public string branch_no { get; set; }
        /// <summary>
        /// 储值流水号
        /// </summary>
        public string flow_no { get; set; }
        /// <summary>
        /// 开单员
        /// </summary>
        public string oper_id { get; set; }
        /// <summary>
        /// 开单日期
        /// </summary>
        public DateTime? oper_date { get; set; }
        /// <summary>
        /// 本次消费金额
        ///（储值卡消费，yzback传入的是this.real_money;充值，yzback传入的是this.tot_money - this.fav_money;）
        /// </summary>
        public decimal consum_amt { get; set; }
        /// <summary>
        /// 余额(默认为0)
        /// </summary>
        public decimal remain_amt { get; set; }
        /// <summary>
        /// 实收余额，通常是有赠送金额时传入
        /// </summary>
        public decimal? real_amt { get; set; }
        /// <summary>
        /// 外部充值标识（yzback）
        /// </summary>
        public int db_flag { get; set; }
        /// <summary>
        /// 业务类型（yzback传入）
        /// 0-消费，1-充值，2-退货，3-充值退货
        /// </summary>
        public string oper_type { get; set; }
        /// <summary>
        /// 操作描述
        /// </summary>
        public string oper_des { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string memo { get; set; }
        /// <summary>
        /// 其他
        /// </summary>
        public string other { get; set; }

        /// <summary>
        /// 项目次数
        /// </summary>
        public decimal? pay_num { get; set; }

        /// <summary>
        /// 次数使用商品code
        /// </summary>
        public string item_no { get; set; }

        /// <summary>
        /// 储值卡次数明细标识
        /// </summary>
        public string specsav_flag { get; set; }

        /// <summary>
        /// 冲销标识
        /// </summary>
        public string inverse_flag { get; set; }
        /// <summary>
        /// 美发里用的代号
        /// </summary>
        public decimal? GWQAmt { get; set; }
    }
}

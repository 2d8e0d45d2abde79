/*
 * Mutable data carrier for one stored-value sheet with no methods or validation. Most strings are
 * backed by fields that start as "", so a fresh instance reads empty rather than null, while
 * amounts start at 0 and dates at null. The auto-implemented properties mixed in keep language
 * defaults instead: null for strings and nullable numbers, 0 for one_price and sp_flag. No value
 * is derived from another, so totals, discounts and returns must be filled in consistently by
 * whoever builds the object.
 */
using System;

namespace JALVINO.BACKUP.Application
{
    public sealed class VipStoredRequest
    {
        /// <summary>
        /// Starting at "" keeps sheet_no non-null on a new instance; the setter stores whatever it
        /// receives, null included, so the default holds only until something assigns.
        /// </summary>
        private string _sheet_no = "";
        /// <summary>
        /// 单号
        /// </summary>
        public string sheet_no
        {
            get { return _sheet_no; }
            set { _sheet_no = value; }
        }

        /// <summary>
        /// Auto-properties without initializers, so unlike the field-backed strings these stay null
        /// until assigned.
        /// </summary>
        public string package_no { get; set; }
        public string flow_id { get; set; }

        private string _branch_no = "";
        /// <summary>
        /// 门店编码
        /// </summary>
        public string branch_no
        {
            get { return _branch_no; }
            set { _branch_no = value; }
        }

        /// <summary>
        /// Both nullable with no default, so an unset bonus reads null rather than 0; bonus_type is
        /// whole-numbered, bonus_value decimal.
        /// </summary>
        public Nullable<int> bonus_type { get; set; }
        public Nullable<decimal> bonus_value { get; set; }

        private string _server_type_code = "";
        /// <summary>
        /// 会员类别编码
        /// </summary>
        public string server_type_code
        {
            get { return _server_type_code; }
            set { _server_type_code = value; }
        }

        private string _code_name = "";
        /// <summary>
        /// 返点号ID
        /// </summary>
        public string code_name
        {
            get { return _code_name; }
            set { _code_name = value; }
        }

        private string _server_no = "";
        /// <summary>
        /// 返点号
        /// </summary>
        public string server_no
        {
            get { return _server_no; }
            set { _server_no = value; }
        }

        private string _server_name = "";
        /// <summary>
        /// 返点名称
        /// </summary>
        public string server_name
        {
            get { return _server_name; }
            set { _server_name = value; }
        }

        /// <summary>
        /// Backs tot_num below even though it is declared ahead of one_price; it starts at 0.
        /// </summary>
        private int _tot_num = 0;
        /// <summary>
        /// 单价
        /// </summary>
        public decimal one_price { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int tot_num
        {
            // ret_num is decimal? while this total is an int, so the returned quantity can hold
            // fractions the total cannot; comparisons widen tot_num to decimal.
            get { return _tot_num; }
            set { _tot_num = value; }
        }

        /// <summary>
        /// Not computed from one_price and tot_num: with one_price 25 and tot_num 4, tot_money
        /// still reads 0 until a caller sets it to 100.
        /// </summary>
        private decimal? _tot_money = 0;
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? tot_money
        {
            get { return _tot_money; }
            set { _tot_money = value; }
        }

        /// <summary>
        /// Setting tot_money to 100 leaves real_money and fav_money at 0; any split between
        /// received and discounted amounts has to be assigned directly.
        /// </summary>
        private decimal? _real_money = 0;
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal? real_money
        {
            get { return _real_money; }
            set { _real_money = value; }
        }

        private decimal? _fav_money = 0;
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal? fav_money
        {
            get { return _fav_money; }
            set { _fav_money = value; }
        }

        /// <summary>
        /// ret_num and ret_amt start at 0, meaning nothing returned, and being nullable they can
        /// also be cleared to null.
        /// </summary>
        private decimal? _ret_num = 0;
        /// <summary>
        /// 已退数量
        /// </summary>
        public decimal? ret_num
        {
            get { return _ret_num; }
            set { _ret_num = value; }
        }

        private decimal? _ret_amt = 0;
        /// <summary>
        /// 已退金额
        /// </summary>
        public decimal? ret_amt
        {
            get { return _ret_amt; }
            set { _ret_amt = value; }
        }

        private string _sale_man = "";
        /// <summary>
        /// 操作员
        /// </summary>
        public string sale_man
        {
            get { return _sale_man; }
            set { _sale_man = value; }
        }

        private string _sale_name = "";
        /// <summary>
        /// 操作员名
        /// </summary>
        public string sale_name
        {
            get { return _sale_name; }
            set { _sale_name = value; }
        }

        /// <summary>
        /// The only backing string that starts as "0" rather than "", so a new sheet reads with
        /// approve_flag "0".
        /// </summary>
        private string _approve_flag = "0";
        /// <summary>
        /// 审批标志
        /// </summary>
        public string approve_flag
        {
            get { return _approve_flag; }
            set { _approve_flag = value; }
        }

        private string _oper_id = "";
        /// <summary>
        /// 开单员
        /// </summary>
        public string oper_id
        {
            get { return _oper_id; }
            set { _oper_id = value; }
        }

        /// <summary>
        /// Dates start null through default(DateTime?), unlike the numeric fields, so an unset time
        /// is distinguishable from any real date.
        /// </summary>
        private DateTime? _oper_date = default(DateTime?);
        /// <summary>
        /// 开单时间
        /// </summary>
        public DateTime? oper_date
        {
            get { return _oper_date; }
            set { _oper_date = value; }
        }

        private string _confirm_man = "";
        /// <summary>
        /// 确认人
        /// </summary>
        public string confirm_man
        {
            get { return _confirm_man; }
            set { _confirm_man = value; }
        }

        private DateTime? _approve_date = default(DateTime?);
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime? approve_date
        {
            get { return _approve_date; }
            set { _approve_date = value; }
        }

        private string _memo = "";
        /// <summary>
        /// 备注
        /// </summary>
        public string memo
        {
            get { return _memo; }
            set { _memo = value; }
        }

        private string _cust_no = "";
        /// <summary>
        /// 客户号
        /// </summary>
        public string cust_no
        {
            get { return _cust_no; }
            set { _cust_no = value; }
        }

        private string _cust_name = "";

        /// <summary>
        /// 客户名
        /// </summary>
        public string cust_name
        {
            get { return _cust_name; }
            set { _cust_name = value; }
        }

        private DateTime? _valid_date = default(DateTime?);
        /// <summary>
        /// 有效日期
        /// </summary>
        public DateTime? valid_date
        {
            get { return _valid_date; }
            set { _valid_date = value; }
        }

        /// <summary>
        /// Starts at 0 and is separate from valid_date above; nothing here derives one from the
        /// other.
        /// </summary>
        private decimal? _valid_days = 0;
        /// <summary>
        /// 有效期(天)
        /// </summary>
        public decimal? valid_days
        {
            get { return _valid_days; }
            set { _valid_days = value; }
        }

        private string _tel_no = "";
        /// <summary>
        /// 联系电话
        /// </summary>
        public string tel_no
        {
            get { return _tel_no; }
            set { _tel_no = value; }
        }

        private string _card_id = "";
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string card_id
        {
            get { return _card_id; }
            set { _card_id = value; }
        }

        /// <summary>
        /// Starts as "", which is none of the listed codes, until a caller assigns one.
        /// </summary>
        private string _pay_way = "";
        /// <summary>
        /// 1：电话预约 2：微信预约 3：自有
        /// </summary>
        public string pay_way
        {
            get { return _pay_way; }
            set { _pay_way = value; }
        }

        /// <summary>
        /// Likewise starts as "", outside the 0/1/2 codes, until assigned.
        /// </summary>
        private string _stored_flag = "";
        /// <summary>
        /// 0：未使用 1：部分使用 2：全部使用
        /// </summary>
        public string stored_flag
        {
            get { return _stored_flag; }
            set { _stored_flag = value; }
        }

        private decimal? _send_num = 0;
        /// <summary>
        /// 赠送数量
        /// </summary>
        public decimal? send_num
        {
            get { return _send_num; }
            set { _send_num = value; }
        }

        private string _other = "";
        /// <summary>
        /// 预约私密电话号
        /// </summary>
        public string other
        {
            get { return _other; }
            set { _other = value; }
        }

        private string _send_flowno = "";
        /// <summary>
        /// 赠送的业务流水号
        /// </summary>
        public string send_flowno
        {
            get { return _send_flowno; }
            set { _send_flowno = value; }
        }

        private string _memo1 = "";
        /// <summary>
        /// 约定服务时间段
        /// </summary>
        public string memo1
        {
            get { return _memo1; }
            set { _memo1 = value; }
        }

        /// <summary>
        /// cost_amt and single_cost_amt are auto-properties, so both read null until set, unlike
        /// the amount fields above that start at 0.
        /// </summary>
        public decimal? cost_amt { get; set; }

        /// <summary>
        /// Backed like the other strings, so begin_flag starts as "" even without a doc comment.
        /// </summary>
        private string _begin_flag = "";
        public string begin_flag
        {
            get { return _begin_flag; }
            set { _begin_flag = value; }
        }
        /// <summary>
        /// 禅数模式传入，标识明细版本
        /// </summary>
        public int sp_flag { get; set; }
        public decimal? single_cost_amt { get; set; }
        public string ref_flow_id { get; set; }
    }

}

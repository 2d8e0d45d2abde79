if not exists(select 1 from sys.tables where name='t_rm_vip_savelist')
create table t_rm_vip_savelist (
    card_id varchar(20), card_no varchar(20), card_type varchar(10), branch_no varchar(8), flow_no varchar(30),
    oper_type varchar(2), oper_id varchar(6), ope_date datetime, consum_amt numeric(16,4), real_amt numeric(16,4),
    remain_amt numeric(16,4), db_flag int, pay_num numeric(16,4), oper_des varchar(100), memo varchar(200),
    item_no varchar(20), other varchar(100), specsav_flag varchar(10), inverse_flag varchar(10), GWQAmt numeric(16,4)
)
GO
if not exists(select 1 from sys.tables where name='t_rm_vip_specsav')
create table t_rm_vip_specsav (
    card_id varchar(20), acc_num numeric(16,4), real_num numeric(16,4), check_flag varchar(1), check_items varchar(2000),
    savelist_flowno varchar(30), oper_date datetime, value_type varchar(1), pay_rate varchar(20), spec_name varchar(100),
    begin_date datetime, end_date datetime, dec_num numeric(16,4), last_num numeric(16,4), last_date datetime, memo varchar(200)
)
GO
if not exists(select 1 from sys.tables where name='t_rm_tend_luggage_info')
create table t_rm_tend_luggage_info (
    flow_no varchar(30), card_no varchar(20), card_id varchar(20), flow_id int, branch_no varchar(8), item_no varchar(20),
    limit_qty numeric(16,4), real_qty numeric(16,4), oper_date datetime, sell_way char(1), oper_id varchar(6),
    cust_name varchar(50), cust_tel varchar(30), memo varchar(200), other1 varchar(100), other2 varchar(100),
    com_flag varchar(1), sale_man varchar(10), item_barcode varchar(30), sale_price numeric(16,4)
)
GO
if not exists(select 1 from sys.tables where name='t_rm_gift_certificate')
create table t_rm_gift_certificate (
    giftcert_no varchar(20), gift_type char(6), gift_money numeric(16,4), oper_id varchar(6), oper_date datetime,
    status char(1), begin_date datetime, end_date datetime, send_branch varchar(8), flow_no varchar(20), pay_oper varchar(6),
    pay_date datetime, pay_branch varchar(6), branchlist varchar(2000), datatype varchar(20), datalist varchar(2000),
    card_id varchar(20), cert_code varchar(4), memo varchar(200), plan_no varchar(20), send_flowno varchar(50),
    certbags_id varchar(4), usecard_id varchar(20)
)
GO
if not exists(select 1 from sys.tables where name='t_vip_certbags_set')
create table t_vip_certbags_set (
    certbags_id varchar(4), certbags_name varchar(50), memo varchar(200), certbags_price numeric(16,4),
    status char(1), oper_date datetime, oper_id varchar(6)
)
GO
if not exists(select 1 from sys.tables where name='t_vip_certbags_set_detail')
create table t_vip_certbags_set_detail (
    certbags_id varchar(4), cert_code varchar(20), cert_num numeric(16,4)
)
GO
if not exists(select 1 from sys.tables where name='t_vip_certbags_flow')
create table t_vip_certbags_flow (
    card_id varchar(20), certbags_id varchar(4), sale_num numeric(16,4), certbags_price numeric(16,4), flow_no varchar(30),
    branch_no varchar(8), oper_id varchar(6), oper_date datetime
)
GO
if not exists(select 1 from sys.tables where name='t_rm_vip_storedinfo')
create table t_rm_vip_storedinfo (
    server_no varchar(20), server_id varchar(20), server_name varchar(100), consum_amt numeric(16,4), consum_count int,
    valid_days int, branch_no varchar(8), stored_flag varchar(1), stop_flag varchar(1), memo varchar(200), begin_flag varchar(1)
)
GO
if not exists(select 1 from sys.tables where name='t_rm_vip_stored')
create table t_rm_vip_stored (
    sheet_no varchar(30), branch_no varchar(8), server_type_code varchar(20), server_no varchar(20),
    tot_num int, tot_money numeric(16,4), real_money numeric(16,4), fav_money numeric(16,4), ret_num numeric(16,4),
    ret_amt numeric(16,4), sale_man varchar(10), approve_flag char(1), oper_id varchar(6), oper_date datetime,
    confirm_man varchar(10), approve_date datetime, memo varchar(200), cust_no varchar(20), cust_name varchar(50),
    valid_date datetime, tel_no varchar(30), card_id varchar(20), pay_way varchar(1), send_num numeric(16,4),
    single_cost_amt numeric(16,4), cost_amt numeric(16,4), other varchar(100), send_flowno varchar(50)
)
GO
if not exists(select 1 from sys.tables where name='t_rm_vip_stored_saleflow')
create table t_rm_vip_stored_saleflow (
    sheet_no varchar(30), branch_no varchar(8), server_no varchar(20), approve_flag char(1), oper_id varchar(6),
    oper_date datetime, confirm_man varchar(10), approve_date datetime, sale_way varchar(1), consume_count numeric(16,4),
    consume_amt numeric(16,4), sale_man varchar(10), memo varchar(200), ref_flow_id varchar(50)
)
GO
if not exists(select 1 from sys.tables where name='t_rm_vip_info')
create table t_rm_vip_info (
    card_id varchar(20), oper_date datetime, change_amt numeric(16,4), modify_date datetime
)
GO

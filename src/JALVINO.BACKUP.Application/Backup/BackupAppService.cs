/*
 * Writes member, stored-value, gift-certificate, luggage, certificate-bag and prepaid-service
 * records into a per-client SQL Server database, and keeps the client table that names those
 * databases. Every write method first calls GetConnectString, which decodes the base connection
 * string from configuration, looks up the client's database name in t_sys_system and puts it into
 * that string. The write methods then run parameterized SQL through EvmetorDbContext. Where one
 * method covers several operations, the _action given to the constructor picks the SQL text. The
 * settings methods work on the base database directly, and AddSetting runs CreateClient to create
 * a client database and restore it from a script through ExecuteSqlFile.
 */
using JALVINO.BACKUP.Application.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// 备份应用
    /// </summary>
    public sealed class BackupAppService
    {
        #region 初始化
        /// <summary>
        /// Client key that GetConnectString trims and upper-cases to find this client's row in
        /// t_sys_system; only the two-argument constructor sets it.
        /// </summary>
        private string _client;
        /// <summary>
        /// Operation selector that VipGiftcertUpdate, VipStoredUpdate and VipInfoUpdate switch on
        /// to choose their SQL text; the other methods ignore it.
        /// </summary>
        private string _action;
        /// <summary>
        /// Leaves _client and _action null, so only the methods that build their own connection
        /// (QuerySettings, AddSetting, DeleteSetting, CreateClient) can run; GetConnectString would
        /// throw a NullReferenceException on _client.Trim().
        /// </summary>
        public BackupAppService()
        {

        }
        /// <summary>
        /// Stores the client key and action used by every later call on this instance; neither
        /// value is checked or trimmed here.
        /// </summary>
        public BackupAppService(string client,string action)
        {
            _client = client;
            _action = action;
        }
        #endregion
        /// <summary>
        /// Builds the per-client connection string, or returns null or empty when the client has no
        /// row, and every write method skips its SQL in that case. For example, with _client " ab1
        /// " the lookup uses "AB1", and a stored value "eyshop01 " replaces each BKESHOP occurrence
        /// in the decoded base string with "eyshop01".
        /// </summary>
        string GetConnectString()
        {
            string result = string.Empty;
            // The configured value is Base64 text, not a usable connection string, so it must be
            // decoded before it can be used.
            string connectString = ConfigurationManager.ConnectionStrings["issESHOP5"].ConnectionString;
            // Decoding as ASCII means that any non-ASCII byte in the decoded value becomes '?'.
            string connString = Encoding.ASCII.GetString(Convert.FromBase64String(connectString));
            using (EvmetorDbContext db = new EvmetorDbContext(connString))
            {
                string sqlText = "select sys_var_value from t_sys_system where sys_var_id=@sys_var_id";
                SqlParameter[] sqlParameters = new SqlParameter[]
                {
                    new SqlParameter("@sys_var_id",_client.Trim().ToUpper())
                };
                // FirstOrDefault gives null when no row matches, and the IsNullOrEmpty check below
                // then passes that null straight back as the result.
                result = db.Database.SqlQuery<string>(sqlText, sqlParameters).FirstOrDefault();
                if (!string.IsNullOrEmpty(result))
                {
                    // Every occurrence of BKESHOP is replaced, not just the database name, so the
                    // base string must contain that text exactly where the client database name
                    // goes.
                    result = connString.Replace("BKESHOP", result.Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// 将逗号分隔的券号拆分为参数，返回参数名列表
        /// </summary>
        private static string BuildInParameters(string values, ref SqlParameter[] sqlParameters)
        {
            // Copies the existing parameters so the new ones are appended after them; the caller's
            // array is swapped for the longer one through the ref argument.
            List<SqlParameter> list = new List<SqlParameter>(sqlParameters);
            List<string> names = new List<string>();
            // A null value is treated as empty, and splitting an empty string yields one empty
            // part, so the IN list always has at least one parameter and never produces "in ()".
            string[] parts = (values ?? string.Empty).Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                // Names are numbered from 0 in split order, so they don't collide with each other;
                // the prefix keeps them apart from the fixed parameter names the caller already
                // uses.
                string name = "@giftcert_in" + i;
                names.Add(name);
                // Trims spaces, then surrounding single quotes, then spaces again, so "'A1', ' A2
                // '" gives the values A1 and A2. The values are bound as parameters and are never
                // spliced into the SQL.
                list.Add(new SqlParameter(name, parts[i].Trim().Trim('\'').Trim()));
            }
            // Writes the extended array back through the ref argument; the caller must pass this
            // same array to ExecuteSqlCommandAsync, or the @giftcert_inN names will have no
            // values.
            sqlParameters = list.ToArray();
            // Returns the text placed inside IN ( ), for example "@giftcert_in0,@giftcert_in1" for
            // two values.
            return string.Join(",", names);
        }

        #region 储值大卡
        
        /// <summary>
        /// Inserts one stored-value card transaction row into t_rm_vip_savelist. The returned
        /// CommonResponse is the same whether or not a connection was found, so callers can't tell
        /// a skipped write from a done one.
        /// </summary>
        public async Task<CommonResponse> VipSavCard(VipSavCardRequest request)
        {
            string sqlText = @"
insert into t_rm_vip_savelist(card_id,card_no,card_type,branch_no,flow_no,oper_type,oper_id,ope_date,consum_amt,real_amt,remain_amt,db_flag,pay_num,oper_des,memo,item_no,other,specsav_flag,inverse_flag,GWQAmt)
values(@card_id,@card_no,@card_type,@branch_no,@flow_no,@oper_type,@oper_id,@ope_date,@consum_amt,@real_amt,@remain_amt,@db_flag,@pay_num,@oper_des,@memo,@item_no,@other,@specsav_flag,@inverse_flag,@GWQAmt)";
            // Optional values become DBNull. ope_date falls back to the current local time and
            // item_no falls back to "9999". Array position doesn't matter, because SQL Server
            // matches the parameters by name.
            SqlParameter[]  sqlParameters = new SqlParameter[20]
            {
                new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@card_no",request.card_no),
                new SqlParameter("@card_type",request.card_type??((object)DBNull.Value)),
                new SqlParameter("@branch_no",request.branch_no),
                new SqlParameter("@flow_no",request.flow_no),
                new SqlParameter("@oper_type",request.oper_type),
                new SqlParameter("@oper_id",request.oper_id),
                new SqlParameter("@ope_date",request.oper_date.HasValue?request.oper_date.Value:DateTime.Now),
                new SqlParameter("@consum_amt",request.consum_amt),
                new SqlParameter("@real_amt",request.real_amt.HasValue?(object)request.real_amt.Value:DBNull.Value),
                new SqlParameter("@remain_amt",request.remain_amt),
                new SqlParameter("@db_flag",request.db_flag),
                new SqlParameter("@pay_num",request.pay_num.HasValue?(object)request.pay_num.Value:DBNull.Value),
                new SqlParameter("@oper_des",request.oper_des),
                new SqlParameter("@memo",request.memo??((object)DBNull.Value)),
                new SqlParameter("@item_no",request.item_no??"9999"),
                new SqlParameter("@other",request.other??((object)DBNull.Value)),
                new SqlParameter("@specsav_flag",request.specsav_flag??((object)DBNull.Value)),
                new SqlParameter("@inverse_flag",request.inverse_flag??((object)DBNull.Value)),
                new SqlParameter("@GWQAmt",request.GWQAmt.HasValue?(object)request.GWQAmt.Value:DBNull.Value)
            };
            // An empty connection means the client wasn't found; the insert is then skipped
            // silently instead of raising an error.
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, sqlParameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        /// <summary>
        /// 储值大卡消费明细表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<CommonResponse> VipSavCardSpec(VipSavCardSpecRequest request)
        {
            // Inserts one detail row for a stored-value card transaction; savelist_flowno ties it
            // to the transaction flow, and VipSavCardSpecUpdate later looks rows up by that value.
            string sqlText = @"
insert into t_rm_vip_specsav (card_id,acc_num,real_num,check_flag,check_items,savelist_flowno,oper_date,value_type,pay_rate,spec_name,begin_date,end_date) 
values (@card_id,@acc_num,@real_num,@check_flag,@check_items,@savelist_flowno,@oper_date,@value_type,@pay_rate,@spec_name,@begin_date,@end_date)";
            // begin_date is sent as a "yyyy-MM-dd" string. end_date is sent as the same format
            // followed by " 23:59:59", so a range ending on a given day includes that whole day.
            // oper_date defaults to now.
            SqlParameter[] sqlParameters = new SqlParameter[12]
            {
                new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@acc_num",request.acc_num),
                new SqlParameter("@real_num",request.real_num),
                new SqlParameter("@check_flag",request.check_flag),
                new SqlParameter("@check_items",request.check_items),
                new SqlParameter("@savelist_flowno",request.savelist_flowno),
                new SqlParameter("@oper_date",request.oper_date.HasValue?request.oper_date.Value:DateTime.Now),
                new SqlParameter("@value_type",request.value_type),
                new SqlParameter("@pay_rate",request.pay_rate),
                new SqlParameter("@spec_name",request.spec_name??((object)DBNull.Value)),
                new SqlParameter("@begin_date",request.begin_date.HasValue?request.begin_date.Value.ToString("yyyy-MM-dd"):((object)DBNull.Value)),
                new SqlParameter("@end_date",request.end_date.HasValue?request.end_date.Value.ToString("yyyy-MM-dd")+" 23:59:59":((object)DBNull.Value))
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, sqlParameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        /// <summary>
        /// 储值大卡消费明细表 退款
        /// </summary>
        /// <returns></returns>
        public async Task<CommonResponse> VipSavCardSpecUpdate(VipSavCardSpecRequest request)
        {
            // Refunds detail rows by marking their whole accumulated amount as deducted and
            // recording what was left. SQL Server evaluates every SET expression against the row's
            // values before the update, so with acc_num 10 and dec_num 3 the row gets dec_num 10
            // and last_num 7. Only value_type '1' rows with a positive remainder for this flow
            // number and card are touched, so repeating the call changes nothing.
            string sqlText = @"
UPDATE t_rm_vip_specsav 
SET dec_num = acc_num,last_num = acc_num - ISNULL(dec_num,0),last_date = GETDATE(),memo = @memo 
WHERE savelist_flowno = @savelist_flowno AND value_type = '1' AND acc_num - ISNULL(dec_num,0) > 0  and card_id=@card_id";
            // Only three values are bound. memo is passed as it is, so a null memo sets no value
            // for the parameter.
            SqlParameter[] sqlParameters = new SqlParameter[3]
            {
                new SqlParameter("@savelist_flowno",request.savelist_flowno),
                    new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@memo",request.memo)
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, sqlParameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region 寄存行李
        /// <summary>
        /// Inserts one luggage-deposit record. real_qty is always written as NULL, and sale_man
        /// falls back to "9999" when it isn't given.
        /// </summary>
        public async Task<CommonResponse> TendLuggage(TendLuggageRequest request)
        {
            string sqlText = @"
insert into t_rm_tend_luggage_info(flow_no,card_no,card_id,flow_id,branch_no,item_no,limit_qty,real_qty,oper_date,sell_way,oper_id,cust_name,cust_tel,memo,other1,other2,com_flag,sale_man,item_barcode,sale_price)
values (@flow_no,@card_no,@card_id,@flow_id,@branch_no,@item_no,@limit_qty,@real_qty,@oper_date,@sell_way,@oper_id,@cust_name,@cust_tel,@memo,@other1,@other2,@com_flag,@sale_man,@item_barcode,@sale_price)";
            SqlParameter[] sqlParameters = new SqlParameter[20]
            {
                new SqlParameter("@flow_no",request.flow_no),
                new SqlParameter("@card_no",request.card_no),
                new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@flow_id",request.flow_id),
new SqlParameter("@branch_no",request.branch_no),
new SqlParameter("@item_no",request.item_no),
new SqlParameter("@limit_qty",request.limit_qty),
                new SqlParameter("@real_qty",DBNull.Value),
new SqlParameter("@oper_date",request.oper_date),
new SqlParameter("@sell_way",request.sell_way),
new SqlParameter("@oper_id",request.oper_id),
new SqlParameter("@cust_name",request.cust_name??((object)DBNull.Value)),
new SqlParameter("@cust_tel",request.cust_tel??((object)DBNull.Value)),
new SqlParameter("@memo",request.memo??((object)DBNull.Value)),
new SqlParameter("@other1",request.other1??((object)DBNull.Value)),
new SqlParameter("@other2",request.other2??((object)DBNull.Value)),
new SqlParameter("@com_flag",request.com_flag??((object)DBNull.Value)),
new SqlParameter("@sale_man",(request.sale_man??"9999")),
new SqlParameter("@item_barcode",request.item_barcode??((object)DBNull.Value)),
new SqlParameter("@sale_price",request.sale_price)
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, sqlParameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region 储值券
        /// <summary>
        /// 修改储值券
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<CommonResponse> VipGiftcertUpdate(VipGiftcertRequest request)
        {
            // The card id, certificate number and status are trimmed before the parameters are
            // built, because those values are matched against stored keys in the WHERE clauses
            // below.
            if (!string.IsNullOrEmpty(request.card_id))
            {
                request.card_id = request.card_id.Trim();
            }

            if (!string.IsNullOrEmpty(request.giftcert_no))
            {
                request.giftcert_no = request.giftcert_no.Trim();
            }

            if (!string.IsNullOrEmpty(request.status))
            {
                request.status = request.status.Trim();
            }
            string sqlText = string.Empty;
            // Built before the switch because the IN-list cases append @giftcert_inN parameters to
            // this array through BuildInParameters. Every statement runs with the full set, and
            // parameters a text doesn't reference are sent unused.
            SqlParameter[] sqlParameters = new SqlParameter[9]
            {
                new SqlParameter("@send_flowno",request.send_flowno??(object)DBNull.Value),
                new SqlParameter("@flow_no",request.flow_no??(object)DBNull.Value),
                new SqlParameter("@pay_oper",request.pay_oper??(object)DBNull.Value),
                new SqlParameter("@pay_date",request.pay_date??(object)DBNull.Value),
                new SqlParameter("@pay_branch",request.pay_branch??(object)DBNull.Value),
                new SqlParameter("@status",request.status),
                new SqlParameter("@giftcert_no",request.giftcert_no),
                new SqlParameter("@usecard_id",request.card_id??((object)DBNull.Value)),
                new SqlParameter("@memo",request.memo??((object)DBNull.Value))
            };

            // The action chooses which rows are matched and which columns change; the other cases
            // use the fixed @giftcert_no parameter, and the IN-list cases use the comma-separated
            // giftcert_no split into separate parameters.
            switch (_action)
            {
                // Clears the payment fields and the using card on every certificate tied to this
                // flow number and sets the given status, which releases the certificates held by
                // that flow.
                case "CanalGiftTempNo":
                    sqlText = @"
update t_rm_gift_certificate
set flow_no = null,pay_oper = null, pay_date = null,pay_branch = null, status =@status,usecard_id=null
where flow_no = @flow_no"; 
                    break;
                // Changes status only for the listed certificates that also belong to the given
                // card (bound as @usecard_id but compared with card_id), so numbers owned by
                // another card are left alone.
                case "RefundVipPlus":
                    sqlText = string.Format(@"
update t_rm_gift_certificate 
set status = @status 
where card_id = @usecard_id and giftcert_no in ({0})", BuildInParameters(request.giftcert_no, ref sqlParameters)); 
                    break;
                // Sets status on every listed certificate, whichever card it belongs to.
                case "UpdateGiftCertStatus":
                    sqlText = string.Format(@"
update t_rm_gift_certificate 
set status = @status 
where giftcert_no in ({0})", BuildInParameters(request.giftcert_no, ref sqlParameters)); 
                    break;
                // Records payment details and the using card on exactly one certificate, matched
                // by its single trimmed number.
                case "UpdateGiftInfo":
                    sqlText = @"
update t_rm_gift_certificate
set flow_no = @flow_no, pay_oper = @pay_oper, pay_date = @pay_date,pay_branch = @pay_branch, status = @status,usecard_id=@usecard_id
where giftcert_no = @giftcert_no"; 
                    break;
                // Same assignment as UpdateGiftInfo, but applied to every number in a
                // comma-separated list.
                case "UpdateGiftCert":
                    sqlText = string.Format(@"
update t_rm_gift_certificate
set flow_no = @flow_no, pay_oper = @pay_oper, pay_date = @pay_date,pay_branch = @pay_branch, status = @status,usecard_id=@usecard_id
where giftcert_no in ({0})", BuildInParameters(request.giftcert_no, ref sqlParameters));
                    break;
                // Clears the payment fields only when both the certificate number and the flow
                // number match. usecard_id is left as it is, unlike in CanalGiftTempNo.
                case "UpdateGiftInfoRoball":
                    sqlText = @"
update t_rm_gift_certificate
set flow_no = null,pay_oper = null, pay_date = null,pay_branch = null, status = @status
where giftcert_no = @giftcert_no and flow_no = @flow_no";
                    break;
                // Same statement text as UpdateGiftInfo: payment details and using card for a
                // single certificate number.
                case "UpdateGift":
                    sqlText = @"
update t_rm_gift_certificate
set flow_no = @flow_no, pay_oper = @pay_oper, pay_date = @pay_date,pay_branch = @pay_branch, status = @status,usecard_id=@usecard_id
where giftcert_no = @giftcert_no";
                    break;
                // Deletes every listed certificate row outright, whatever its status.
                case "DeleteGiftCertNo":
                    sqlText = string.Format(@"
delete t_rm_gift_certificate 
where giftcert_no in ({0})", BuildInParameters(request.giftcert_no, ref sqlParameters));
                    break;
                // Sets only the issuing flow number on the listed certificates; the other columns
                // stay as they are.
                case "UpdateGiftCertSendFlow":
                    sqlText = string.Format(@"
update t_rm_gift_certificate
set send_flowno=@send_flowno 
where giftcert_no in ({0})", BuildInParameters(request.giftcert_no, ref sqlParameters));
                    break;
                // Reverses a card's certificates issued by one flow: only status '1' rows with
                // matching send_flowno and card_id get the new status and memo.
                case "SavCardInverseAmt":
                    sqlText = @"
update t_rm_gift_certificate
set status=@status,memo=@memo
where send_flowno=@send_flowno and status='1' and card_id=@usecard_id";
                    break;
            }

            // The client database is looked up only after the SQL is chosen, so an unknown client
            // skips the statement and still returns an empty response.
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, sqlParameters);
                }
            }

            CommonResponse response = new CommonResponse();
            return response;
        }

        /// <summary>
        /// 新增储值券
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public async Task<CommonResponse> VipGiftcert(List<VipGiftcertRequest> items)
        {
            // Inserts a certificate only when its number isn't already present, so a repeated
            // number in the batch, or across retries, is skipped instead of raising a duplicate
            // error. The existence check reads with NOLOCK.
            string sqlText = @"
if not exists (select giftcert_no from t_rm_gift_certificate with(nolock) where giftcert_no = @giftcert_no )
begin 
    insert into t_rm_gift_certificate(giftcert_no,gift_type,gift_money,oper_id,oper_date,status,begin_date,end_date,send_branch,flow_no,pay_oper,pay_date,pay_branch,branchlist,datatype,datalist,card_id,cert_code,memo,plan_no,send_flowno,certbags_id) 
    values (@giftcert_no,@gift_type,@gift_money,@oper_id,@oper_date,@status,@begin_date,@end_date,@send_branch,@flow_no,@pay_oper,@pay_date,@pay_branch,@branchlist,@datatype,@datalist,@card_id,@cert_code,@memo,@plan_no,@send_flowno,@certbags_id)
end";
            // When the client isn't found, the method returns before touching any item, so an
            // empty connection means nothing is written.
            string connection = GetConnectString();
            if (string.IsNullOrEmpty(connection))
            {
                CommonResponse res = new CommonResponse();
                return res;
            }
            // Each certificate is sent in its own context and command, with no transaction across
            // the list; a failure partway leaves the earlier certificates inserted and stops the
            // rest.
            foreach (var giftcert in items)
            {
                // The parameters are typed with explicit SQL types and sizes; their positions 0 to
                // 21 are what the index assignments below rely on, so adding or reordering entries
                // here means updating every index.
                SqlParameter[] parameters = new SqlParameter[22]
                {
                    new SqlParameter("@giftcert_no",SqlDbType.VarChar,20),
                    new SqlParameter("@gift_type",SqlDbType.Char,6),
                    new SqlParameter("@gift_money",SqlDbType.Decimal,9),
                    new SqlParameter("@oper_id",SqlDbType.VarChar,6),
                    new SqlParameter("@oper_date",SqlDbType.DateTime),
                    new SqlParameter("@status",SqlDbType.Char,1),
                    new SqlParameter("@begin_date",SqlDbType.DateTime),
                    new SqlParameter("@end_date",SqlDbType.DateTime),
                    new SqlParameter("@send_branch",SqlDbType.VarChar,8),
                    new SqlParameter("@flow_no",SqlDbType.VarChar,20),
                    new SqlParameter("@pay_oper",SqlDbType.VarChar,6),
                    new SqlParameter("@pay_date",SqlDbType.DateTime),
                    new SqlParameter("@pay_branch",SqlDbType.VarChar,6),
                    new SqlParameter("@branchlist",SqlDbType.VarChar),
                    new SqlParameter("@datatype",SqlDbType.VarChar),
                    new SqlParameter("@datalist",SqlDbType.VarChar),
                    new SqlParameter("@card_id",SqlDbType.VarChar,20),
                    new SqlParameter("@cert_code",SqlDbType.VarChar,4),
                    new SqlParameter("@memo",SqlDbType.VarChar,200),
                    new SqlParameter("@plan_no",SqlDbType.VarChar,20),
                    new SqlParameter("@send_flowno",SqlDbType.VarChar,50),
                    new SqlParameter("@certbags_id",SqlDbType.VarChar,4),
                };
                // giftcert_no is assigned without a null check and is the key both for the
                // existence test and for the insert.
                parameters[0].Value = giftcert.giftcert_no;
                // Each nullable field is mapped to DBNull when null, because a typed SqlParameter
                // whose Value is null is not sent as SQL NULL.
                if(giftcert.gift_type == null)
                {
                    parameters[1].Value = DBNull.Value;
                }else
                {
                    parameters[1].Value = giftcert.gift_type;
                }
                if(giftcert.gift_money == null)
                {
                    parameters[2].Value = DBNull.Value;
                }else
                {
                    parameters[2].Value = giftcert.gift_money;
                }
                if(giftcert.oper_id == null)
                {
                    parameters[3].Value = DBNull.Value;
                }else
                {
                    parameters[3].Value = giftcert.oper_id;
                }
                if(giftcert.oper_date == null)
                {
                    parameters[4].Value = DBNull.Value;
                }else
                {
                    parameters[4].Value = giftcert.oper_date;
                }
                if(giftcert.status == null)
                {
                    parameters[5].Value = DBNull.Value;
                }else
                {
                    parameters[5].Value = giftcert.status;
                }
                if(giftcert.begin_date == null)
                {
                    parameters[6].Value = DBNull.Value;
                }else
                {
                    parameters[6].Value = giftcert.begin_date;
                }
                if(giftcert.end_date == null)
                {
                    parameters[7].Value = DBNull.Value;
                }else
                {
                    parameters[7].Value = giftcert.end_date;
                }
                if(giftcert.send_branch == null)
                {
                    parameters[8].Value = DBNull.Value;
                }else
                {
                    parameters[8].Value = giftcert.send_branch;
                }
                if(giftcert.flow_no == null)
                {
                    parameters[9].Value = DBNull.Value;
                }else
                {
                    parameters[9].Value = giftcert.flow_no;
                }
                if(giftcert.pay_oper == null)
                {
                    parameters[10].Value = DBNull.Value;
                }else
                {
                    parameters[10].Value = giftcert.pay_oper;
                }
                if(giftcert.pay_date == null)
                {
                    parameters[11].Value = DBNull.Value;
                }else
                {
                    parameters[11].Value = giftcert.pay_date;
                }
                if(giftcert.pay_branch == null)
                {
                    parameters[12].Value = DBNull.Value;
                }else
                {
                    parameters[12].Value = giftcert.pay_branch;
                }
                if(giftcert.branchlist == null)
                {
                    parameters[13].Value = DBNull.Value;
                }else
                {
                    parameters[13].Value = giftcert.branchlist;
                }
                if(giftcert.datatype == null)
                {
                    parameters[14].Value = DBNull.Value;
                }else
                {
                    parameters[14].Value = giftcert.datatype;
                }
                if(giftcert.datalist == null)
                {
                    parameters[15].Value = DBNull.Value;
                }else
                {
                    parameters[15].Value = giftcert.datalist;
                }
                if(giftcert.card_id == null)
                {
                    parameters[16].Value = DBNull.Value;
                }else
                {
                    parameters[16].Value = giftcert.card_id;
                }
                if(giftcert.cert_code == null)
                {
                    parameters[17].Value = DBNull.Value;
                }else
                {
                    parameters[17].Value = giftcert.cert_code;
                }
                if(giftcert.memo == null)
                {
                    parameters[18].Value = DBNull.Value;
                }else
                {
                    parameters[18].Value = giftcert.memo;
                }
                if(giftcert.plan_no == null)
                {
                    parameters[19].Value = DBNull.Value;
                }else
                {
                    parameters[19].Value = giftcert.plan_no;
                }
                if(giftcert.send_flowno == null)
                {
                    parameters[20].Value = DBNull.Value;
                }else
                {
                    parameters[20].Value = giftcert.send_flowno;
                }
                if(giftcert.certbags_id == null)
                {
                    parameters[21].Value = DBNull.Value;
                }else
                {
                    parameters[21].Value = giftcert.certbags_id;
                }
                // A new context is opened for every certificate against the same resolved
                // connection string.
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }

            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region ==========行李袋
        /// <summary>
        /// Saves one certificate-bag definition and replaces its contents: it upserts the header
        /// row, deletes all of its detail rows, then inserts one detail row per entry in
        /// request.certbags.
        /// </summary>
        public async Task<CommonResponse> VipCertbags(VipCertbagsRequest request)
        {
            // The if-exists block keeps one header row per certbags_id. The trailing delete always
            // runs, so the detail list is rebuilt from scratch on every save.
            string sqlText = @"
if not exists(select 1 from t_vip_certbags_set where certbags_id=@certbags_id)
begin
    INSERT INTO [t_vip_certbags_set]
               ([certbags_id]
               ,[certbags_name]
               ,[memo]
               ,[certbags_price]
               ,[status]
               ,[oper_date]
               ,[oper_id])
         VALUES
               (@certbags_id
               ,@certbags_name
               ,@memo
               ,@certbags_price
               ,@status
               ,@oper_date
               ,@oper_id)
end
else
begin
        UPDATE [t_vip_certbags_set]
           SET [certbags_name] = @certbags_name
              ,[memo] = @memo
              ,[certbags_price] = @certbags_price
              ,[status] = @status
              ,[oper_date] = @oper_date
              ,[oper_id] = @oper_id
         WHERE [certbags_id] = @certbags_id
end
delete t_vip_certbags_set_detail where [certbags_id] = @certbags_id
";
            // Optional fields are passed without DBNull mapping, so a null memo or name sets no
            // value for its parameter.
            SqlParameter[] parameters = new SqlParameter[7]
            {
                new SqlParameter("@certbags_id",request.certbags_id),
                new SqlParameter("@certbags_name",request.certbags_name),
                new SqlParameter("@memo",request.memo),
                new SqlParameter("@certbags_price",request.certbags_price),
                new SqlParameter("@status",request.status),
                new SqlParameter("@oper_date",request.oper_date),
                new SqlParameter("@oper_id",request.oper_id),
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }

            // request.certbags is read without a null check, so callers must pass a collection
            // (possibly empty); an empty one leaves the bag with no detail rows after the delete
            // above.
            if (request.certbags.Count > 0)
            {
                sqlText = @"
INSERT INTO [t_vip_certbags_set_detail]
           ([certbags_id]
           ,[cert_code]
           ,[cert_num])
     VALUES
           (@certbags_id
           ,@cert_code
           ,@cert_num)
";
                // Each entry's Value holds a certificate code and a count separated by '|', as in
                // the sample on this line.
                foreach (var item in request.certbags)
                {//"S1000001    |  9      "
                    // Takes the text before the first '|'; it isn't trimmed, so the sample gives
                    // "S1000001" followed by its trailing spaces.
                    var cert_code = item.Value.Split('|')[0];
                    // Takes the text after the first '|', also untrimmed; a value with no '|'
                    // makes the [1] index throw IndexOutOfRangeException.
                    var cert_num = item.Value.Split('|')[1];
                    parameters = new SqlParameter[3]
                    {
                        new SqlParameter("@certbags_id",request.certbags_id),
                        new SqlParameter("@cert_code",cert_code),
                        new SqlParameter("@cert_num",cert_num),
                    };
                    // Detail rows are inserted one per context and command, separate from the
                    // header statement, so no transaction covers the whole save.
                    using (EvmetorDbContext db = new EvmetorDbContext(connection))
                    {
                        await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                    }
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        /// <summary>
        /// 行李袋销售流水
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<CommonResponse> VipCertbagsFlow(List<VipCertbagsFlowRequest> request)
        {
            // Records certificate-bag sales, one row per list entry.
            string sqlText = @"
insert into t_vip_certbags_flow(card_id,certbags_id,sale_num,certbags_price,flow_no,branch_no,oper_id,oper_date)
values(@card_id,@certbags_id,@sale_num,@certbags_price,@flow_no,@branch_no,@oper_id,@oper_date)
";
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                // An empty list writes nothing. Each entry runs in its own context, and values are
                // bound as given, without DBNull mapping.
                foreach (var item in request)
                {
                    SqlParameter[] parameters = new SqlParameter[8]
                    {
                        new SqlParameter("@card_id",item.card_id),
                        new SqlParameter("@certbags_id",item.certbags_id),
                        new SqlParameter("@sale_num",item.sale_num),
                        new SqlParameter("@certbags_price",item.certbags_price),
                        new SqlParameter("@flow_no",item.flow_no),
                        new SqlParameter("@branch_no",item.branch_no),
                        new SqlParameter("@oper_id",item.oper_id),
                        new SqlParameter("@oper_date",item.oper_date),
                    };
                    using (EvmetorDbContext db = new EvmetorDbContext(connection))
                    {
                        await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                    }
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region ===========寄存流水
        /// <summary>
        /// 新增寄存流水
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<CommonResponse> VipStoredInfo(VipStoredInfoRequest request)
        {
            // Inserts one prepaid-service definition row; only server_no and server_id are passed
            // without a null fallback.
            string sqlText = @"
insert into t_rm_vip_storedinfo( server_no ,server_id ,server_name ,consum_amt ,consum_count ,valid_days ,branch_no ,stored_flag ,stop_flag ,memo, begin_flag)
values(@server_no,@server_id,@server_name,@consum_amt,@consum_count,@valid_days,@branch_no,@stored_flag,@stop_flag,@memo,@begin_flag)
";
            // The ?? fallbacks send SQL NULL for absent optional fields; the explicit object cast
            // gives both branches one type.
            SqlParameter[] parameters = new SqlParameter[11]
            {
                new SqlParameter("@server_no",request.server_no),
                new SqlParameter("@server_id",request.server_id),
                new SqlParameter("@server_name",request.server_name??((object)DBNull.Value)),
                new SqlParameter("@consum_amt",request.consum_amt??((object)DBNull.Value)),
                new SqlParameter("@consum_count",request.consum_count??((object)DBNull.Value)),
                new SqlParameter("@valid_days",request.valid_days??((object)DBNull.Value)),
                new SqlParameter("@branch_no",request.branch_no??((object)DBNull.Value)),
                new SqlParameter("@stored_flag",request.stored_flag??((object)DBNull.Value)),
                new SqlParameter("@stop_flag",request.stop_flag??((object)DBNull.Value)),
                new SqlParameter("@memo",request.memo??((object)DBNull.Value)),
                new SqlParameter("@begin_flag",request.begin_flag??((object)DBNull.Value))
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region ====================编辑/增删改单据
        /// <summary>
        /// Inserts one prepaid-service sheet into t_rm_vip_stored. sale_man defaults to "9999" and
        /// oper_date to the current time.
        /// </summary>
        public async Task<CommonResponse> VipStored(VipStoredRequest request)
        {
            string sqlText = @"
INSERT INTO t_rm_vip_stored ( sheet_no ,branch_no ,server_type_code ,server_no ,tot_num ,tot_money ,real_money ,fav_money ,ret_num ,ret_amt ,sale_man ,approve_flag ,oper_id ,oper_date , confirm_man ,approve_date ,memo ,cust_no ,cust_name ,valid_date ,tel_no ,card_id ,pay_way,send_num,single_cost_amt,cost_amt) 
VALUES  (@sheet_no,@branch_no,@server_type_code,@server_no,@tot_num,@tot_money,@real_money,@fav_money,@ret_num,@ret_amt,@sale_man,@approve_flag,@oper_id,@oper_date,@confirm_man,@approve_date,@memo,@cust_no,@cust_name,@valid_date,@tel_no,@card_id,@pay_way,@send_num,@single_cost_amt,@cost_amt )";
            // The 26 names match the 26 columns in the insert; the last two are listed in a
            // different order than in the SQL, which is harmless because binding is by name.
            SqlParameter[] parameters = new SqlParameter[26]{
                new SqlParameter("@sheet_no",request.sheet_no),
                new SqlParameter("@branch_no",request.branch_no),
                new SqlParameter("@server_type_code",request.server_type_code),
                new SqlParameter("@server_no",request.server_no),
                new SqlParameter("@tot_num",request.tot_num),
                new SqlParameter("@tot_money",request.tot_money??((object)DBNull.Value)),
                new SqlParameter("@real_money",request.real_money??((object)DBNull.Value)),
                new SqlParameter("@fav_money",request.fav_money??((object)DBNull.Value)),
                new SqlParameter("@ret_num",request.ret_num),
                new SqlParameter("@ret_amt",request.ret_amt),
                new SqlParameter("@sale_man",request.sale_man??"9999"),
                new SqlParameter("@approve_flag",request.approve_flag),
                new SqlParameter("@oper_id",request.oper_id),
                 new SqlParameter("@oper_date", request.oper_date??DateTime.Now),
                new SqlParameter("@confirm_man",request.confirm_man??((object)DBNull.Value)),
                new SqlParameter("@approve_date",request.approve_date??((object)DBNull.Value)),
                new SqlParameter("@memo",request.memo??((object)DBNull.Value)),
                new SqlParameter("@cust_no",request.cust_no),
                new SqlParameter("@cust_name",request.cust_name),
                new SqlParameter("@valid_date",request.valid_date??((object)DBNull.Value)),
                new SqlParameter("@tel_no",request.tel_no),
                new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@pay_way",request.pay_way??((object)DBNull.Value)),
                new SqlParameter("@send_num",request.send_num??((object)DBNull.Value)),
                new SqlParameter("@cost_amt",request.cost_amt??((object)DBNull.Value)),
                new SqlParameter("@single_cost_amt", request.single_cost_amt??((object)DBNull.Value))
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        /// <summary>
        /// Edits, approves or deletes a prepaid-service sheet according to _action, always keyed by
        /// sheet_no.
        /// </summary>
        public async Task<CommonResponse> VipStoredUpdate(VipStoredRequest request)
        {
            string sqlText = string.Empty;
            // With the parameterless constructor _action is null, and a null string matches none
            // of these cases, not even the empty-string one.
            switch (_action)
            {
                case "UpJiCiSheet":
                    // Rewrites the editable fields of a sheet; it doesn't check approve_flag, so
                    // the statement itself doesn't stop edits to an approved sheet.
                    sqlText = @" 
update t_rm_vip_stored set 
server_type_code=@server_type_code,server_no=@server_no,tot_num=@tot_num,tot_money=@tot_money,real_money=@real_money,
fav_money=@fav_money,sale_man=@sale_man,oper_id=@oper_id,oper_date=@oper_date,confirm_man=@confirm_man,memo=@memo,
cust_no=@cust_no,cust_name=@cust_name,valid_date=@valid_date,tel_no=@tel_no,card_id=@card_id,pay_way=@pay_way,send_num = @send_num,ret_num = @ret_num 
where sheet_no =@sheet_no
";
                    break;
                case "UpJiCiApprovedSheet":
                    // For approved sheets only the customer name and valid date are changed.
                    sqlText = @"
update t_rm_vip_stored set
cust_name=@cust_name,valid_date=@valid_date
where sheet_no =@sheet_no
";
                    break;
                case "ApproveJiCiSheet":
                    // The approve_flag='0' filter makes approval apply once; repeating it on an
                    // already approved sheet changes no row.
                    sqlText = @"
update t_rm_vip_stored 
set confirm_man=@confirm_man,approve_date=@approve_date,approve_flag=@approve_flag,other=@other
where approve_flag='0' and sheet_no=@sheet_no
";
                    break;
                // An empty action deletes the sheet unless approve_flag is '1', so approved sheets
                // survive the delete.
                case "":
                    sqlText = @" 
delete from t_rm_vip_stored where sheet_no = @sheet_no and approve_flag!='1'
";
                    break;
            }
            // One shared set of 28 parameters serves every case, and each statement uses only the
            // names it needs; @memo1 and @cost_amt aren't referenced by any of the texts above.
            SqlParameter[] parameters = new SqlParameter[28]{
                new SqlParameter("@sheet_no",request.sheet_no),
                new SqlParameter("@branch_no",request.branch_no),
                new SqlParameter("@server_type_code",request.server_type_code),
                new SqlParameter("@server_no",request.server_no),
                new SqlParameter("@tot_num",request.tot_num),
                new SqlParameter("@tot_money",request.tot_money??((object)DBNull.Value)),
                new SqlParameter("@real_money",request.real_money??((object)DBNull.Value)),
                new SqlParameter("@fav_money",request.fav_money??((object)DBNull.Value)),
                new SqlParameter("@ret_num",request.ret_num),
                new SqlParameter("@ret_amt",request.ret_amt),
                new SqlParameter("@sale_man",request.sale_man??"9999"),
                new SqlParameter("@approve_flag",request.approve_flag),
                new SqlParameter("@oper_id",request.oper_id),
                 new SqlParameter("@oper_date", request.oper_date??DateTime.Now),
                new SqlParameter("@confirm_man",request.confirm_man??((object)DBNull.Value)),
                new SqlParameter("@approve_date",request.approve_date??((object)DBNull.Value)),
                new SqlParameter("@memo",request.memo??((object)DBNull.Value)),
                new SqlParameter("@cust_no",request.cust_no),
                new SqlParameter("@cust_name",request.cust_name),
                new SqlParameter("@valid_date",request.valid_date??((object)DBNull.Value)),
                new SqlParameter("@tel_no",request.tel_no),
                new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@pay_way",request.pay_way??((object)DBNull.Value)),
                new SqlParameter("@send_num",request.send_num??((object)DBNull.Value)),
                new SqlParameter("@cost_amt",request.cost_amt??((object)DBNull.Value)),
                new SqlParameter("@single_cost_amt", request.single_cost_amt??((object)DBNull.Value)),
                new SqlParameter("@other", request.other??((object)DBNull.Value)),
                new SqlParameter("@memo1", request.memo1??((object)DBNull.Value))
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region  储值流水表
        /// <summary>
        /// Writes prepaid-service sale-flow rows. Normally it inserts one row from the request
        /// values; for a stored-value card reversal it copies rows from the sheets matched by
        /// issuing flow and card.
        /// </summary>
        public async Task<CommonResponse> VipStoredSaleflow(VipStoredRequest request)
        {
            string sqlText = @"
INSERT INTO t_rm_vip_stored_saleflow( sheet_no ,branch_no ,server_no ,approve_flag ,oper_id , oper_date ,confirm_man ,approve_date ,sale_way ,consume_count ,consume_amt ,sale_man ,memo,ref_flow_id)
VALUES  ( @sheet_no ,@branch_no ,@server_no ,@approve_flag ,@oper_id ,@oper_date ,@confirm_man ,@approve_date ,@sale_way ,@consume_count ,@consume_amt ,@sale_man ,@memo,@ref_flow_id)";
            // The reversal branch is chosen only when memo, after trimming, is exactly 储值卡反冲.
            if(!string.IsNullOrEmpty(request.memo) && request.memo.Trim().Equals("储值卡反冲"))
            {
                // Inserts one flow row for each t_rm_vip_stored row with this send_flowno and
                // card_id, using sale_way 'A' and the sheet's ret_num and ret_amt as count and
                // amount. oper_id and oper_date also fill confirm_man and approve_date, and zero
                // matching sheets insert nothing.
                sqlText = @"
INSERT INTO t_rm_vip_stored_saleflow( sheet_no ,branch_no ,server_no ,approve_flag ,oper_id , oper_date ,confirm_man ,approve_date ,sale_way ,consume_count ,consume_amt ,sale_man ,memo,ref_flow_id)
SELECT s.sheet_no ,s.branch_no ,s.server_no ,@approve_flag ,@oper_id ,@oper_date ,@oper_id ,@oper_date ,'A' ,s.ret_num ,s.ret_amt ,@sale_man ,@memo,@ref_flow_id
FROM t_rm_vip_stored s
WHERE s.send_flowno = @send_flowno and card_id=@card_id ";
            }
            // The request fields are mapped onto the flow columns: pay_way becomes sale_way,
            // tot_num becomes consume_count and tot_money becomes consume_amt. @send_flowno and
            // @card_id are used only by the reversal text.
            SqlParameter[] parameters = new SqlParameter[16]{
                new SqlParameter("@sheet_no",request.sheet_no),
                new SqlParameter("@branch_no",request.branch_no),
                new SqlParameter("@server_no",request.server_no),
                new SqlParameter("@approve_flag",request.approve_flag),
                new SqlParameter("@oper_id",request.oper_id),
                new SqlParameter("@oper_date",request.oper_date??((object)DBNull.Value)),
                new SqlParameter("@confirm_man",request.confirm_man),
                new SqlParameter("@approve_date",request.approve_date??((object)DBNull.Value)),
                new SqlParameter("@sale_way",request.pay_way),
                new SqlParameter("@consume_count",request.tot_num),
                new SqlParameter("@consume_amt",request.tot_money),
                new SqlParameter("@sale_man",request.sale_man),
                new SqlParameter("@memo",request.memo),
                new SqlParameter("@send_flowno",request.send_flowno??((object)DBNull.Value)),
                new SqlParameter("@card_id",request.card_id??((object)DBNull.Value)),
                new SqlParameter("@ref_flow_id",request.ref_flow_id??((object)DBNull.Value))
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }

            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion

        #region 
        /// <summary>
        /// Adjusts a member's change_amt balance, first creating the member row if needed, so the
        /// update below always has a row to change.
        /// </summary>
        public async Task<CommonResponse> VipInfoUpdate(VipInfoRequest request)
        {
            // The existence insert runs for every action; with an action other than LEV or LEP
            // only the bare row is created.
            string sqlText = @" 
if not exists(select 1 from t_rm_vip_info where card_id=@card_id)
begin
    insert into t_rm_vip_info(card_id,oper_date)values(@card_id,getdate())
end
";
            switch (_action)
            {
                // Adds change_amt. ISNULL counts a NULL balance as 0, so a new row given 50 ends
                // at 50.
                case "LEV":
                    sqlText += @" 
update t_rm_vip_info set change_amt=isnull(change_amt,0)+@change_amt,modify_date=@modify_date where card_id=@card_id
";
                    break;
                // Subtracts change_amt the same way; after the 50 above, subtracting 20 leaves 30.
                // The result isn't checked and can become negative.
                case "LEP":
                    sqlText += @" 
update t_rm_vip_info set change_amt=isnull(change_amt,0)-@change_amt,modify_date=@modify_date where card_id=@card_id
";
                    break;
            }
            // modify_date falls back to the current time when not given.
            SqlParameter[] parameters = new SqlParameter[3]{
                new SqlParameter("@change_amt",request.change_amt),
                new SqlParameter("@card_id",request.card_id),
                new SqlParameter("@modify_date",request.modify_date??DateTime.Now)
            };
            string connection = GetConnectString();
            if (!string.IsNullOrEmpty(connection))
            {
                using (EvmetorDbContext db = new EvmetorDbContext(connection))
                {
                    await db.Database.ExecuteSqlCommandAsync(sqlText, parameters);
                }
            }
            CommonResponse response = new CommonResponse();
            return response;
        }
        #endregion
        #region 服务器数据库备份还原
        /// <summary>
        /// Returns every row of t_sys_system from the base database named in configuration, with no
        /// BKESHOP replacement, so this lists all clients, not one client's data.
        /// </summary>
        public List<t_sys_system> QuerySettings()
        {
           List<t_sys_system> result=new List<t_sys_system>();
            string sqlText = @"select * from t_sys_system";
            string connectString = ConfigurationManager.ConnectionStrings["issESHOP5"].ConnectionString;
            string connString = Encoding.ASCII.GetString(Convert.FromBase64String(connectString));
            using (EvmetorDbContext db = new EvmetorDbContext(connString))
            {
                // SqlQuery maps columns to t_sys_system properties by name; an empty table gives
                // an empty list.
                result = db.Database.SqlQuery<t_sys_system>(sqlText).ToList();
            }
            return result;
        }
        /// <summary>
        /// Saves a client id and database name, then creates and restores that client's database
        /// from the script at path. It returns false only when the row write affects no rows;
        /// validation, SQL or script failures throw instead.
        /// </summary>
        public bool AddSetting(t_sys_system item,string path)
        {
            // A missing client id throws before anything is written. The text passed is the
            // exception's parameter name.
            if(string.IsNullOrEmpty(item.sys_var_id))
            {
                throw new ArgumentNullException("客户ID");
            }
            // With no database name given, the client id is used as the database name.
            if (string.IsNullOrEmpty(item.sys_var_value))
            {
                item.sys_var_value = item.sys_var_id;
            }
            // ToLower runs before Trim and Substring, so "  EYshop" gives "ey". A value shorter
            // than two characters after trimming makes Substring throw
            // ArgumentOutOfRangeException.
            string first2Chars = item.sys_var_value.ToLower().Trim().Substring(0,2);
            // Only database names starting with these four prefixes pass; the check is
            // case-insensitive because of the ToLower above.
            List< string> validchars = new List<string>() { "ey", "wt", "ew", "es" };
            if (!validchars.Contains(first2Chars))
            {
                throw new ArgumentOutOfRangeException($"客户ID需要以{string.Join(",",validchars)}开头");
            }
            bool result = false;
            // Updates the row for an existing client id and inserts one otherwise, so calling
            // again with the same id changes the database name and doesn't duplicate the row.
            string sqlText = @"
if exists(select 1 from t_sys_system where sys_var_id=@sys_var_id)
begin
    update t_sys_system set sys_var_value=@sys_var_value where sys_var_id=@sys_var_id
end
else
begin
    insert into t_sys_system(sys_var_id,sys_var_value)values(@sys_var_id,@sys_var_value)
end
";
            SqlParameter[] sqlParameters = new SqlParameter[]
            {
                new SqlParameter("@sys_var_id",item.sys_var_id),
                new SqlParameter("@sys_var_value",item.sys_var_value)
            };
            string connectString = ConfigurationManager.ConnectionStrings["issESHOP5"].ConnectionString;
            string connString = Encoding.ASCII.GetString(Convert.FromBase64String(connectString));

            using (EvmetorDbContext db = new EvmetorDbContext(connString))
            {
                int num= db.Database.ExecuteSqlCommand(sqlText, sqlParameters);
                // The executed UPDATE or INSERT reports one affected row in the normal case,
                // making result true.
                result = num > 0;
            }
            // The client database is created only after the settings row was written, so a failed
            // row write never creates a database.
            if(result)
            {
                result = CreateClient(item,path);
            }
            return result;
        }
        /// <summary>
        /// Removes one client's row from t_sys_system and returns true when at least one row was
        /// deleted; the client's database itself is left in place.
        /// </summary>
        public bool DeleteSetting(t_sys_system item)
        {
            bool result = false;
            string sqlText = @"delete t_sys_system where sys_var_id=@sys_var_id";
            SqlParameter[] sqlParameters = new SqlParameter[]
            {
                new SqlParameter("@sys_var_id",item.sys_var_id)
            };
            string connectString = ConfigurationManager.ConnectionStrings["issESHOP5"].ConnectionString;
            string connString = Encoding.ASCII.GetString(Convert.FromBase64String(connectString));

            using (EvmetorDbContext db = new EvmetorDbContext(connString))
            {
                int num = db.Database.ExecuteSqlCommand(sqlText, sqlParameters);
                result = num > 0;
            }
            return result;
        }
        /// <summary>
        /// 创建连接串,创建数据库执行还原脚本
        /// </summary>
        /// <returns></returns>
        public bool CreateClient(t_sys_system item,string path)
        {
            // Creates the client database on the server when it doesn't exist, then runs the
            // script at path inside it. The name is the trimmed sys_var_value, for example
            // "eyshop01" gives CREATE DATABASE [eyshop01].
            bool result = false;
            string databaseName = item.sys_var_value.Trim();
            // Names can't be parameters in CREATE DATABASE, so the name is escaped instead: ' is
            // doubled inside the string literal and ] is doubled inside the brackets, so a]b
            // becomes [a]]b].
            string sqlText = $@"
IF NOT EXISTS(SELECT * FROM sys.databases WHERE name = '{databaseName.Replace("'", "''")}')
BEGIN
    CREATE DATABASE [{databaseName.Replace("]", "]]")}]
END
";
            string connectString = ConfigurationManager.ConnectionStrings["issESHOP5"].ConnectionString;
            string connString = Encoding.ASCII.GetString(Convert.FromBase64String(connectString));
            // Connects to master, since a database can't be created while connected to a database
            // that doesn't exist yet.
            connString = connString.Replace("BKESHOP", "master");
            using (EvmetorDbContext db = new EvmetorDbContext(connString))
            {
                // EF6 wraps ExecuteSqlCommand in a transaction by default, and CREATE DATABASE
                // can't run inside one, so transaction wrapping is turned off here.
                db.Database.ExecuteSqlCommand(System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction,
                    sqlText);
            }

            // Swaps master for the new database name. Every occurrence of "master" in the string
            // is replaced, not only the database name.
            connString = connString.Replace("master", item.sys_var_value.Trim());
            using (EvmetorDbContext db = new EvmetorDbContext(connString))
            {
                // By the time this throws, the database above already exists, so a missing script
                // leaves an empty database behind.
                if(!File.Exists(path))
                {
                    throw new FileNotFoundException($"未找到文件{path}");
                }
                // The script runs batch by batch in the new database; a failing batch raises the
                // wrapped exception from ExecuteSqlFile, and the batches before it stay applied.
                ExecuteSqlFile(path, db);
                result = true;
            }
            return result;
        }
        /// <summary>
		/// 执行SQL文件
		/// </summary>
		/// <param name="sqlFilePath">文件</param>
		internal static void ExecuteSqlFile(string sqlFilePath,EvmetorDbContext rep)
        {
            // Holds the batch most recently assigned, so that the catch block can show which SQL
            // failed.
            string singleSql = "";
            try
            {
                // The script is read as UTF-8 and processed one line at a time.
                using (StreamReader sr = new StreamReader(sqlFilePath, encoding: Encoding.UTF8))
                {
                    List<string> sqls = new List<string>();
                    string bufferLine;
                    while ((bufferLine = sr.ReadLine()) != null)
                    {
                        // A line that is only GO (any case, surrounding spaces allowed) ends a
                        // batch. GO is a client-side separator and isn't valid SQL, so it is never
                        // sent to the server.
                        if (bufferLine.Trim().ToLower().Equals("go"))
                        {
                            // Consecutive GO lines, or a GO at the very start, produce no empty
                            // command because nothing runs while the list is empty.
                            if (sqls.Count > 0)
                            {
                                // 执行语句
                                singleSql = String.Join("\n", sqls.ToArray());
                                rep.Database.ExecuteSqlCommand(singleSql);
                                // 清除
                                sqls.Clear();
                            }
                        }
                        else if (!String.IsNullOrEmpty(bufferLine.Trim())) // 将非空行加载就待执行列表中
                        {
                            // Blank or whitespace-only lines are dropped, while other lines keep
                            // their original spacing; a GO placed on the same line as other text
                            // is sent as part of the batch.
                            sqls.Add(bufferLine);
                        }
                    }

                    // Runs the statements after the last GO, so a script that doesn't end in GO
                    // still executes fully.
                    if (sqls.Count > 0)
                    {
                        // 执行语句
                        singleSql = String.Join("\n", sqls.ToArray());
                        rep.Database.ExecuteSqlCommand(singleSql);
                        // 清除
                        sqls.Clear();
                    }

                }

            }
            catch (Exception ex)
            {
                // Shows at most the first 200 characters of the failing batch, followed by " ..."
                // when it was cut.
                string tmp = singleSql.Length > 200 ? singleSql.Substring(0, 200) + " ..." : singleSql;
                // Every failure, including a file read error, is rethrown as a plain Exception
                // carrying the file path, the SQL excerpt and the original message; the original
                // exception isn't attached as InnerException.
                throw new Exception($"数据库升级异常！\n脚本文件:{sqlFilePath} \nSQL语句:{tmp} \n错误信息:{ex.Message}");
            }
        }
        #endregion
    }
}

/*
 * xUnit tests that post each backup job to the web API, check its success flag and then read the
 * stored rows straight from the SQLite files. Every test shares one Backend fixture and so one
 * eytest database, which is why each test uses its own keys (C1, S1, prefixes A, B, E, H) to keep
 * its rows apart. Expected values are given as SQLite returns them: whole numbers as long,
 * fractions as double, and dates as text.
 */
namespace JALVINO.BACKUP.Tests;

/// <summary>Each job of BackupAppService through POST /api/backup/{endpoint}, read back from the client's database.</summary>
public sealed class BackupTests(Backend backend) : IClassFixture<Backend>
{
    /// <summary>
    /// The anonymous object is sent as a JSON body; its ISO timestamp is expected back as text with
    /// a space separator and milliseconds.
    /// </summary>
    static readonly object Card = new { card_id = "C1", card_no = "N1", branch_no = "B1", flow_no = "F1", oper_type = "1", oper_id = "9", oper_date = "2026-12-10T10:20:30", consum_amt = 12.34, remain_amt = 100.5, db_flag = 1, oper_des = "充值", memo = "会员充值" };

    void Success(string endpoint, object body, string action = null) =>
        Assert.True(backend.Post(endpoint, body, action).GetProperty("success").GetBoolean());

    [Fact]
    public void VipSavCard_records_the_flow_and_an_unregistered_client_writes_nothing()
    {
        Success("VipSavCard", Card);
        // The unregistered client NOBODY is still told success, and the Assert.Single that follows
        // shows that its post added no second row for C1.
        Assert.True(backend.Post("VipSavCard", Card, client: "NOBODY").GetProperty("success").GetBoolean());
        object[] row = Assert.Single(backend.Rows("select card_no, ope_date, consum_amt, remain_amt, oper_des, memo, item_no from t_rm_vip_savelist where card_id='C1'"));
        // item_no "9999" is not in the body, so it is filled in on the way to the table.
        Assert.Equal(new object[] { "N1", "2026-12-10 10:20:30.000", 12.34, 100.5, "充值", "会员充值", "9999" }, row);
    }

    [Fact]
    public void VipSavCardSpec_records_details_and_the_refund_touches_only_value_type_1_with_something_left()
    {
        // Two detail rows are created for the same card and flow, one with value type 0 and one
        // with value type 1.
        foreach (string type in new[] { "0", "1" })
        {
            Success("VipSavCardSpec", new { card_id = "S1", acc_num = 5, real_num = 4, check_flag = "3", check_items = "", savelist_flowno = "SF1", value_type = type, pay_rate = "1", begin_date = "2026-01-01T00:00:00", end_date = "2026-12-31T00:00:00" });
        }
        // The stored begin date keeps only the day, and the end date is pushed to the last second
        // of its day.
        Assert.Equal(new object[] { "2026-01-01", "2026-12-31 23:59:59" }, backend.Rows("select begin_date, end_date from t_rm_vip_specsav where card_id='S1'")[0]);
        Success("VipSavCardSpecUpdate", new { card_id = "S1", savelist_flowno = "SF1", memo = "退款" });
        // A second refund of the same flow changes nothing: the memo stays 退款, as the next
        // assertion shows.
        Success("VipSavCardSpecUpdate", new { card_id = "S1", savelist_flowno = "SF1", memo = "again" });
        // The value type 0 row is untouched and keeps nulls, while the type 1 row gets dec_num and
        // last_num of 5, equal to its acc_num.
        Assert.Equal(new[] { new object[] { "0", DBNull.Value, DBNull.Value, DBNull.Value }, new object[] { "1", 5L, 5L, "退款" } },
            backend.Rows("select value_type, dec_num, last_num, memo from t_rm_vip_specsav where card_id='S1' order by value_type"));
    }

    [Fact]
    public void TendLuggage_records_the_deposit()
    {
        Success("TendLuggage", new { flow_no = "L1", card_no = "N1", card_id = "C1", flow_id = 3, branch_no = "B1", item_no = "I1", limit_qty = 2, oper_date = "2026-12-10T10:00:00", sell_way = "A", oper_id = "9", cust_name = "张三", sale_price = 8.5 });
        // sale_man "9999" is not sent in the body, and integers such as flow_id 3 come back as
        // long.
        Assert.Equal(new object[] { 3L, 2L, "A", "张三", "9999", 8.5 }, Assert.Single(backend.Rows("select flow_id, limit_qty, sell_way, cust_name, sale_man, sale_price from t_rm_tend_luggage_info where flow_no='L1'")));
    }

    /// <summary>
    /// gift_money is decimal here, but whole amounts are read back from SQLite as long, so 10 is
    /// compared as 10L.
    /// </summary>
    static object Gift(string no, decimal money) => new { giftcert_no = no, gift_type = "T1", gift_money = money, status = "0", oper_date = "2026-12-01T08:00:00", card_id = "G", memo = "赠券" };

    [Fact]
    public void VipGiftcert_adds_certificates_and_skips_numbers_that_exist()
    {
        Success("VipGiftcert", new[] { Gift("A1", 10), Gift("A2", 20) });
        // A1 already exists, so this batch is skipped and A1 keeps its money of 10 rather than 99.
        Success("VipGiftcert", new[] { Gift("A1", 99) });
        Assert.Equal(new[] { new object[] { "A1", 10L, "赠券" }, new object[] { "A2", 20L, "赠券" } },
            backend.Rows("select giftcert_no, gift_money, memo from t_rm_gift_certificate where giftcert_no like 'A%' order by giftcert_no"));
    }

    [Fact]
    public void VipGiftcertUpdate_pays_a_certificate_and_changes_a_comma_list()
    {
        Success("VipGiftcert", new[] { Gift("B1", 10), Gift("B2", 10), Gift("B3", 10) });
        // The Action header picks the operation. The number " B1 " with surrounding spaces still
        // updates the row stored as B1, and card_id lands in usecard_id.
        Success("VipGiftcertUpdate", new { giftcert_no = " B1 ", status = "1", flow_no = "P1", pay_oper = "7", pay_date = "2026-12-02T09:00:00", pay_branch = "B9", card_id = "U1" }, "UpdateGiftInfo");
        Assert.Equal(new object[] { "1", "P1", "7", "B9", "U1" }, backend.Rows("select status, flow_no, pay_oper, pay_branch, usecard_id from t_rm_gift_certificate where giftcert_no='B1'")[0]);
        // A comma list whose items may be quoted: both B2 and B3 get status 2.
        Success("VipGiftcertUpdate", new { giftcert_no = "B2,'B3'", status = "2" }, "UpdateGiftCertStatus");
        Success("VipGiftcertUpdate", new { giftcert_no = "B1,B2", status = "2" }, "DeleteGiftCertNo");
        // After B1 and B2 are deleted, only B3 is left, with the status 2 it was given above.
        Assert.Equal(new[] { new object[] { "B3", "2" } }, backend.Rows("select giftcert_no, status from t_rm_gift_certificate where giftcert_no like 'B%'"));
    }

    [Fact]
    public void VipCertbags_saved_twice_updates_the_set_and_replaces_its_details()
    {
        // Each certbags entry maps a detail number to "code|count".
        Success("VipCertbags", new { certbags_id = "K1", certbags_name = "礼包", memo = "m", certbags_price = 50, status = "1", oper_date = "2026-12-01T00:00:00", oper_id = "9", certbags = new Dictionary<string, string> { ["1"] = "S1000001|9", ["2"] = "S1000002|1" } });
        Success("VipCertbags", new { certbags_id = "K1", certbags_name = "新礼包", memo = "m", certbags_price = 60, status = "1", oper_date = "2026-12-01T00:00:00", oper_id = "9", certbags = new Dictionary<string, string> { ["1"] = "S1000003|2" } });
        Assert.Equal(new object[] { "新礼包", 60L }, Assert.Single(backend.Rows("select certbags_name, certbags_price from t_vip_certbags_set where certbags_id='K1'")));
        // The second save replaces the set's name and price and leaves only its one new detail,
        // code S1000003 with count 2.
        Assert.Equal(new object[] { "S1000003", 2L }, Assert.Single(backend.Rows("select cert_code, cert_num from t_vip_certbags_set_detail where certbags_id='K1'")));
    }

    [Fact]
    public void VipCertbagsFlow_records_each_sale()
    {
        // The sequence is sent as a JSON array, and each element becomes its own flow row.
        Success("VipCertbagsFlow", new[] { "F1", "F2" }.Select(flow => new { card_id = "C2", certbags_id = "K1", sale_num = 1, certbags_price = 50.5, flow_no = flow, branch_no = "B1", oper_id = "9", oper_date = "2026-12-01T00:00:00" }));
        Assert.Equal(new[] { new object[] { "F1", 50.5 }, new object[] { "F2", 50.5 } }, backend.Rows("select flow_no, certbags_price from t_vip_certbags_flow where card_id='C2' order by flow_no"));
    }

    [Fact]
    public void VipStoredInfo_adds_the_service()
    {
        Success("VipStoredInfo", new { server_no = "SV1", server_id = "1", server_name = "洗车", consum_amt = 30, consum_count = 10, valid_days = 365 });
        // Whole numbers sent as JSON integers come back from SQLite as long.
        Assert.Equal(new object[] { "洗车", 30L, 10L, 365L }, Assert.Single(backend.Rows("select server_name, consum_amt, consum_count, valid_days from t_rm_vip_storedinfo where server_no='SV1'")));
    }

    /// <summary>
    /// By default a sheet is unapproved (flag "0") and on card C3; its ret_num 2 and ret_amt 60
    /// reappear later as the consumption amounts of a reversal.
    /// </summary>
    static object Sheet(string no, string flag = "0", string card = "C3") => new { sheet_no = no, server_no = "SV1", tot_num = 10, tot_money = 300, ret_num = 2, ret_amt = 60, approve_flag = flag, card_id = card, memo = "次卡" };

    [Fact]
    public void VipStored_adds_the_sheet()
    {
        Success("VipStored", Sheet("D1"));
        // sale_man is not sent in the body and is stored as an empty string.
        Assert.Equal(new object[] { "SV1", 10L, 300L, "0", "次卡", "" }, Assert.Single(backend.Rows("select server_no, tot_num, tot_money, approve_flag, memo, sale_man from t_rm_vip_stored where sheet_no='D1'")));
    }

    [Fact]
    public void VipStoredUpdate_edits_approves_once_and_deletes_only_unapproved_sheets()
    {
        Success("VipStored", Sheet("E1"));
        Success("VipStored", Sheet("E2"));
        Success("VipStoredUpdate", new { sheet_no = "E1", server_no = "SV2", tot_num = 4, tot_money = 120, cust_name = "李四" }, "UpJiCiSheet");
        Success("VipStoredUpdate", new { sheet_no = "E1", approve_flag = "1", confirm_man = "8", other = "x" }, "ApproveJiCiSheet");
        // A second approval with flag 2 and confirm_man 7 is ignored, because E1 keeps flag 1 and
        // confirm_man 8.
        Success("VipStoredUpdate", new { sheet_no = "E1", approve_flag = "2", confirm_man = "7", other = "y" }, "ApproveJiCiSheet");
        // An empty Action header deletes the sheet, but only while it is unapproved: E1 was
        // approved above and survives, while E2 is removed.
        Success("VipStoredUpdate", new { sheet_no = "E1" }, "");
        Success("VipStoredUpdate", new { sheet_no = "E2" }, "");
        Assert.Equal(new[] { new object[] { "SV2", 4L, "李四", "1", "8", "x" } }, backend.Rows("select server_no, tot_num, cust_name, approve_flag, confirm_man, other from t_rm_vip_stored where sheet_no like 'E%'"));
    }

    [Fact]
    public void VipStoredSaleflow_records_a_sale_and_copies_the_sheets_of_a_reversal()
    {
        // pay_way "1" is expected back in the sale_way column.
        Success("VipStoredSaleflow", new { sheet_no = "H0", server_no = "SV1", tot_num = 1, tot_money = 30, pay_way = "1", memo = "消费" });
        Assert.Equal(new object[] { "SV1", "1", 1L, 30L, "消费" }, Assert.Single(backend.Rows("select server_no, sale_way, consume_count, consume_amt, memo from t_rm_vip_stored_saleflow where sheet_no='H0'")));
        Success("VipStored", Sheet("H1", card: "C4"));
        Success("VipStored", Sheet("H2", card: "C4"));
        // Rows here runs an update on the file directly, to give both sheets the send flow number
        // that the reversal looks up.
        backend.Rows("update t_rm_vip_stored set send_flowno='SEND1' where sheet_no in ('H1','H2')");
        Success("VipStoredSaleflow", new { send_flowno = "SEND1", card_id = "C4", oper_id = "9", oper_date = "2026-12-03T00:00:00", memo = "储值卡反冲", ref_flow_id = "R1" });
        // Each sheet with send_flowno SEND1 is copied into a reversal row with sale_way "A",
        // consumption 2 and 60 taken from the sheet, confirm_man from oper_id 9, and ref_flow_id
        // R1.
        Assert.Equal(new[] { new object[] { "H1", "A", 2L, 60L, "9", "R1" }, new object[] { "H2", "A", 2L, 60L, "9", "R1" } },
            backend.Rows("select sheet_no, sale_way, consume_count, consume_amt, confirm_man, ref_flow_id from t_rm_vip_stored_saleflow where memo='储值卡反冲' order by sheet_no"));
    }

    [Fact]
    public void VipInfoUpdate_creates_the_member_then_adds_and_subtracts()
    {
        // LEV creates member M1 with 10.5, and LEP then subtracts 3, so 10.5 - 3 = 7.5 is
        // expected.
        Success("VipInfoUpdate", new { card_id = "M1", change_amt = 10.5, modify_date = "2026-12-04T00:00:00" }, "LEV");
        Success("VipInfoUpdate", new { card_id = "M1", change_amt = 3 }, "LEP");
        Assert.Equal(7.5, Assert.Single(backend.Rows("select change_amt from t_rm_vip_info where card_id='M1'"))[0]);
    }

    [Fact]
    public void QuerySettings_lists_the_registered_clients()
    {
        // The eytest entry comes from the fixture's AddSetting.
        Assert.Contains(backend.Post("QuerySettings", null).GetProperty("data").EnumerateArray(), item => item.GetProperty("sys_var_value").GetString() == "eytest");
    }

    [Fact]
    public void AddSetting_refuses_bad_ids_and_keeps_an_id_that_exists()
    {
        // An empty id is refused with a message that names the client id.
        Assert.Contains("客户ID", backend.Post($"AddSetting?path={Backend.Script}", new { sys_var_id = "" }).GetProperty("message").GetString());
        // "ab1" is refused because the id must start with ey, wt, ew or es, as the expected
        // message lists.
        Assert.Contains("客户ID需要以ey,wt,ew,es开头", backend.Post($"AddSetting?path={Backend.Script}", new { sys_var_id = "ab1" }).GetProperty("message").GetString());
        Assert.True(backend.Post($"AddSetting?path={Backend.Script}", new { sys_var_id = "wt2" }).GetProperty("data").GetBoolean());
        // The new client's database holds 11 schema entries, counted over all of sqlite_master.
        Assert.Equal(11, backend.Rows("select name from sqlite_master", "wt2").Count);
        // Adding an id that already exists still reports true, and the BKESHOP settings table
        // keeps a single row for it.
        Assert.True(backend.Post($"AddSetting?path={Backend.Script}", new { sys_var_id = "wt2" }).GetProperty("data").GetBoolean());
        Assert.Single(backend.Rows("select * from t_sys_system where sys_var_id='wt2'", "BKESHOP"));
    }

    [Fact]
    public void DeleteSetting_removes_the_client()
    {
        // The result of this add is not checked; the test relies only on the delete that follows.
        backend.Post($"AddSetting?path={Backend.Script}", new { sys_var_id = "es3" });
        Assert.True(backend.Post("DeleteSetting", new { sys_var_id = "es3" }).GetProperty("data").GetBoolean());
        // The row is removed from t_sys_system in BKESHOP.
        Assert.Empty(backend.Rows("select * from t_sys_system where sys_var_id='es3'", "BKESHOP"));
    }

    [Fact]
    public void CreateClient_creates_the_database_from_the_script_and_refuses_a_missing_file()
    {
        Assert.True(backend.Post($"CreateClient?path={Backend.Script}", new { sys_var_value = "ew4" }).GetProperty("data").GetBoolean());
        // The file ew4.db is created with 11 tables from the client script.
        Assert.Equal(11, backend.Rows("select name from sqlite_master where type='table'", "ew4").Count);
        // A script path that does not exist is answered with a file-not-found message.
        Assert.Contains("未找到文件", backend.Post("CreateClient?path=/nowhere.sql", new { sys_var_value = "ew5" }).GetProperty("message").GetString());
    }
}

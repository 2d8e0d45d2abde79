create table t_sys_system (
    sys_var_id varchar(30) not null primary key,
    sys_var_value varchar(100) null
)
GO

-- 报表系统的表：报表定义、报表模板、模板系列
create table SYS_REPORT (
    rep_name varchar(100) not null primary key,
    rep_desc nvarchar(200),
    rep_versiontype int,
    rep_sql ntext,
    rep_sql2 ntext,
    rep_param ntext,
    conn_id nvarchar(100),
    del_flag int,
    pycode varchar(100),
    wbcode varchar(100),
    sort_order int,
    create_time datetime,
    lastupdate_time datetime,
    sys_default int
);

create table SYS_REPORT_TEMPLATE (
    rep_name varchar(100) not null,
    tmp_sername nvarchar(100) not null,
    tmp_verison int not null,
    tmp_repsystem varchar(20),
    tmp_template image,
    lastupdate_time datetime,
    primary key (rep_name, tmp_sername, tmp_verison)
);

create table SYS_REPORT_SERIES (
    ser_name nvarchar(100) not null primary key,
    ser_remark nvarchar(200),
    sort_order int,
    ser_enabled int
);

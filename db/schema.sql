-- The back office's database in its plainest working form, for PostgreSQL behind the SQL Server
-- stand-in (stubs/SqlServer). Names are unquoted so that any case matches; procedures are functions.
set client_min_messages = warning;

-- Users, the session values sign-in fills from their row, and the pages each may open.
create table if not exists tbl_master_user (
    user_id serial primary key,
    user_loginid varchar(50) unique not null,
    user_password varchar(50) not null,
    user_name varchar(100),
    user_segid int,
    user_lastsegment varchar(50),
    user_exchangesegmentid int,
    user_lastcompany varchar(10),
    user_lastfinyear varchar(10),
    user_lastsettno varchar(8)
);
create table if not exists tbl_user_pages (
    user_id int not null,
    page_file varchar(100) not null,
    primary key (user_id, page_file)
);

-- Clients.
create table if not exists tbl_master_contact (
    cnt_id serial primary key,
    cnt_internalid varchar(10) unique not null,
    cnt_firstname varchar(50),
    cnt_middlename varchar(50),
    cnt_lastname varchar(50),
    cnt_ucc varchar(20)
);

-- Stamp duty: per client and date (summary) and per security (detail), exchange (Exch) or provisional (Prov).
create table if not exists trans_stampsummary (
    stampsummary_id serial primary key,
    stampsummary_customerid varchar(10),
    stampsummary_customerucc varchar(20),
    stampsummary_cntrno varchar(20),
    stampsummary_stampdate timestamp,
    stampsummary_totalstamp numeric(18,4),
    stampsummary_roundoffamount numeric(18,4),
    stampsummary_netstamp numeric(18,4),
    stampsummary_segmentid int,
    stampsummary_companyid varchar(10),
    stampsummary_type varchar(4)
);
create table if not exists trans_stamp (
    stamp_id serial primary key,
    stamp_customerid varchar(10),
    stamp_securitysymbol varchar(50),
    stamp_securityseries varchar(10),
    stamp_strikeprice numeric(18,4) default 0,
    stamp_expirydate timestamp,
    stamp_futuresalevalue numeric(18,4) default 0,
    stamp_futurestamp numeric(18,4) default 0,
    stamp_optionsalevalue numeric(18,4) default 0,
    stamp_optionstamp numeric(18,4) default 0,
    stamp_deliverybuyvalue numeric(18,4) default 0,
    stamp_deliverybuystamp numeric(18,4) default 0,
    stamp_differencesalevalue numeric(18,4) default 0,
    stamp_differencestamp numeric(18,4) default 0,
    stamp_totalstamp numeric(18,4) default 0,
    stamp_stampdate timestamp,
    stamp_companyid varchar(10),
    stamp_segmentid int,
    stamp_type varchar(4)
);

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
    cnt_ucc varchar(20),
    cnt_stpprovider varchar(1),
    cnt_companyid varchar(10),
    cnt_status int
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

-- Products, their exchange listings, corporate actions, daily statistics, issued capital and index membership.
create table if not exists master_exchangesegments (
    exchangesegment_id serial primary key,
    exchange_shortname varchar(20) not null
);
create table if not exists master_products (
    products_id serial primary key,
    products_name varchar(100) not null
);
create table if not exists master_equity (
    equity_seriesid serial primary key,
    equity_productid int,
    equity_exchsegmentid int,
    equity_tickersymbol varchar(50),
    equity_tickercode varchar(50),
    equity_series varchar(10),
    equity_tradinglot numeric(18,4) default 0,
    equity_tradinguom varchar(10),
    equity_deliverylot numeric(18,4) default 0,
    equity_deliveryuom varchar(10),
    equity_quotecurrencyid int,
    equity_listingdate timestamp,
    equity_group varchar(10),
    equity_stt varchar(10),
    equity_stamp varchar(10)
);
create table if not exists trans_corporateactions (
    corpaction_id serial primary key,
    corpaction_productseriesid int,
    corpaction_type varchar(30),
    corpaction_recorddate timestamp,
    corpaction_bcstart timestamp,
    corpaction_bcend timestamp,
    corpaction_exdate timestamp,
    corpaction_ndstart timestamp,
    corpaction_ndend timestamp,
    corpaction_dividendrate numeric(18,4),
    corpaction_dividendamount numeric(18,4),
    corpaction_ratio varchar(20),
    corpaction_remarks varchar(200),
    corpaction_createuser int,
    corpaction_createdatetime timestamp,
    corpaction_modifyuser int,
    corpaction_modifydatetime timestamp
);
create table if not exists trans_dailystatistics (
    dailystat_productid int,
    dailystat_date timestamp,
    dailystat_open numeric(18,4),
    dailystat_high numeric(18,4),
    dailystat_low numeric(18,4),
    dailystat_close numeric(18,4),
    dailystat_volume bigint
);
create table if not exists master_issuedcapital (
    issuedcapital_productid int,
    issuedcapital_date timestamp,
    issuedcapital_shares bigint,
    issuedcapital_facevalue numeric(18,4)
);
create table if not exists master_indexmember (
    indexmember_productid int,
    indexmember_indexname varchar(50),
    indexmember_fromdate timestamp,
    indexmember_weight numeric(18,4)
);

-- One product's details by module; the segment argument is the pages' flag or segment, which no module narrows by.
create or replace function sp_eqty_new(module varchar, productid int, exchsegmentid int default 0,
    fromdt varchar default null, todt varchar default null) returns setof refcursor language plpgsql as $$
declare result refcursor := 'sp_eqty_new';
begin
    if module = 'SelExchange' then
        open result for select e.equity_seriesid as "Equity_SeriesID", s.exchange_shortname as "Exchange_ShortName",
            e.equity_tickersymbol as "Equity_TickerSymbol", e.equity_tickercode as "Equity_TickerCode", e.equity_series as "Equity_Series",
            e.equity_tradinglot as "Equity_TradingLot", e.equity_tradinguom as "Equity_TradingUOM", e.equity_deliverylot as "Equity_DeliveryLot",
            e.equity_deliveryuom as "Equity_DeliveryUOM", e.equity_listingdate as "Equity_ListingDate", e.equity_group as "Equity_Group",
            e.equity_stt as active, e.equity_stamp as "Equity_Stamp"
        from master_equity e left join master_exchangesegments s on s.exchangesegment_id = e.equity_exchsegmentid
        where e.equity_productid = productid order by e.equity_seriesid;
    elsif module = 'SelCropAction' then
        open result for select corpaction_id as "CorpAction_ID", corpaction_type as "CorpAction_Type", corpaction_recorddate as "CorpAction_RecordDate",
            corpaction_bcstart as "CorpAction_BCStart", corpaction_bcend as "CorpAction_BCEnd", corpaction_exdate as "CorpAction_ExDate",
            corpaction_ndstart as "CorpAction_NDStart", corpaction_ndend as "CorpAction_NDEnd", corpaction_dividendrate as "CorpAction_DividendRate",
            corpaction_dividendamount as "CorpAction_DividendAmount", corpaction_ratio as "CorpAction_Ratio", corpaction_remarks as "CorpAction_Remarks"
        from trans_corporateactions where corpaction_productseriesid = productid order by corpaction_id;
    elsif module = 'SelDailyStatistics' then
        open result for select dailystat_date as "Date", dailystat_open as "Open", dailystat_high as "High", dailystat_low as "Low",
            dailystat_close as "Close", dailystat_volume as "Volume"
        from trans_dailystatistics where dailystat_productid = productid
            and dailystat_date between cast(nullif(fromdt, '') as timestamp) and cast(nullif(todt, '') as timestamp)
        order by dailystat_date;
    elsif module = 'SelIssuedCapital' then
        open result for select issuedcapital_date as "Date", issuedcapital_shares as "Shares", issuedcapital_facevalue as "FaceValue",
            issuedcapital_shares * issuedcapital_facevalue as "Capital"
        from master_issuedcapital where issuedcapital_productid = productid order by issuedcapital_date;
    else
        open result for select indexmember_indexname as "IndexName", indexmember_fromdate as "FromDate", indexmember_weight as "Weight"
        from master_indexmember where indexmember_productid = productid order by indexmember_indexname;
    end if;
    return next result;
end $$;

-- Contract notes of a settlement, their trades, and the STP files made of them.
create table if not exists master_settlements (
    settlements_number varchar(7),
    settlements_typesuffix varchar(1),
    settlements_finyear varchar(10),
    settlements_startdatetime timestamp
);
create table if not exists trans_contractnotes (
    contractnotes_id serial primary key,
    contractnotes_customerid varchar(10),
    contractnotes_number varchar(20),
    contractnotes_settlementnumber varchar(7),
    contractnotes_settlementtype varchar(1),
    contractnotes_finyear varchar(10),
    contractnotes_companyid varchar(10),
    contractnotes_segmentid int,
    contractnotes_status varchar(1),
    contractnotes_stptype varchar(1),
    contractnotes_stpgeneratedby int,
    contractnotes_stpgeneratedatetime timestamp
);
create table if not exists trans_contracttrades (
    ct_contractnumber varchar(20),
    ct_customerid varchar(10),
    ct_security varchar(50),
    ct_buysell varchar(1),
    ct_quantity int,
    ct_price numeric(18,4)
);
create table if not exists trans_exportfiles (
    exportfiles_id serial primary key,
    exportfiles_segid int,
    exportfiles_type varchar(20),
    exportfiles_name varchar(200),
    exportfiles_userid int,
    exportfiles_batchnumber varchar(20),
    exportfiles_path varchar(300),
    exportfiles_datetime timestamp default localtimestamp
);
create sequence if not exists stp_batch;

-- A client's STP file for the contract notes given (comma-separated): first its name, date and batch,
-- then its lines, one row a line: FT-ISO15022 (0) and STeADY (2) as text, NSEiT (1) as numbered fields.
create or replace function sp_stpfiles(segment int, companytid varchar, settno varchar, exporttype varchar, cntrno varchar,
    client varchar, finyear varchar, "date" varchar) returns setof refcursor language plpgsql as $$
declare head refcursor := 'stp_head'; lines refcursor := 'stp_lines';
begin
    open head for select case exporttype when '0' then 'FTISO' when '1' then 'NSEIT' else 'STEADY' end || '_' || client || '_'
        || replace(cntrno, ',', '_') as "FILENAME1", to_char(cast("date" as timestamp), 'DDMMYYYY') as "FILEDATE", nextval('stp_batch') as "BatchNumber";
    return next head;
    create temp table if not exists stp_trades (note varchar, security varchar, buysell varchar, quantity int, price numeric) on commit drop;
    insert into stp_trades select n.contractnotes_number, t.ct_security, t.ct_buysell, t.ct_quantity, t.ct_price
        from trans_contractnotes n join trans_contracttrades t on t.ct_contractnumber = n.contractnotes_number and t.ct_customerid = n.contractnotes_customerid
        where n.contractnotes_number = any(string_to_array(cntrno, ',')) and n.contractnotes_customerid = client
          and n.contractnotes_settlementnumber = left(settno, 7) and n.contractnotes_settlementtype = substr(settno, 8, 1)
          and n.contractnotes_companyid = companytid and n.contractnotes_segmentid = segment and n.contractnotes_finyear = finyear;
    if exporttype = '1' then
        open lines for select 0 as linenumber, client as "Client", note as "ContractNote", security as "Security", buysell as "BuySell",
            quantity as "Quantity", price as "Price" from stp_trades order by note, security;
    elsif exporttype = '0' then
        open lines for select line as "Line" from (
            select note, 0 as part, '' as security, ':16R:GENL' as line from stp_trades group by note
            union all select note, 1, '', ':20C::SEME//' || note from stp_trades group by note
            union all select note, 2, '', ':98A::TRAD//' || to_char(cast("date" as timestamp), 'YYYYMMDD') from stp_trades group by note
            union all select note, 3, security, ':35B:' || security || ' :36B::CONF//UNIT/' || quantity || ' :90B::DEAL//ACTU/INR' || price
                || ' :22H::BUSE//' || case buysell when 'B' then 'BUYI' else 'SELL' end from stp_trades
            union all select note, 4, '', ':16S:GENL' from stp_trades group by note) as l order by note, part, security;
    else
        open lines for select line as "Line" from (
            select note, 0 as part, '' as security, 'CNH|' || client || '|' || note || '|' || to_char(cast("date" as timestamp), 'DD/MM/YYYY') as line
                from stp_trades group by note
            union all select note, 1, security, 'CNT|' || security || '|' || buysell || '|' || quantity || '|' || price from stp_trades) as l
        order by note, part, security;
    end if;
    return next lines;
end $$;

create or replace function sp_insert_exportfiles(segid int, file_type varchar, file_name varchar, userid int, batch_number varchar,
    file_path varchar) returns void language sql as $$
    insert into trans_exportfiles(exportfiles_segid, exportfiles_type, exportfiles_name, exportfiles_userid, exportfiles_batchnumber, exportfiles_path)
    values (segid, file_type, file_name, userid, batch_number, file_path) $$;

-- Depository participants' charges: the main settings of a charge group or client at a DP, their log,
-- and the charge lines (per codes: 1 unit, 2 ISIN, 3 instruction, 4 certificate, 5 day, 7 100 units, else month).
create table if not exists tbl_master_companydp (
    dp_dpid varchar(8) primary key,
    dp_depository varchar(10)
);
create table if not exists master_chargegroup (
    chargegroup_code varchar(10),
    chargegroup_name varchar(100),
    chargegroup_type int
);
create table if not exists master_cdslclients (
    cdslclients_boid varchar(16) primary key,
    cdslclients_firstholdername varchar(100)
);
create table if not exists master_nsdlclients (
    nsdlclients_benaccountid bigint primary key,
    nsdlclients_benfirstholdername varchar(100)
);
create table if not exists master_dpcharge (
    dpcharge_code varchar(10) primary key,
    dpcharge_name varchar(100)
);
create table if not exists config_dpchargemain (
    dpchargemain_id bigserial primary key,
    dpchargemain_dpid varchar(16),
    dpchargemain_benacgrpid varchar(16),
    dpchargemain_datefrom timestamp,
    dpchargemain_dateto timestamp,
    dpchargemain_acop numeric(18,2),
    dpchargemain_docm numeric(18,2),
    dpchargemain_amc numeric(18,2),
    dpchargemain_amcapplicablefrom int,
    dpchargemain_amcfrequency int,
    dpchargemain_amccalculationbasis int,
    dpchargemain_amcchargebasis int,
    dpchargemain_inbk numeric(18,2),
    dpchargemain_inbkapplicablefrom int,
    dpchargemain_securitydeposit numeric(18,2),
    dpchargemain_deposittype int,
    dpchargemain_billingcycle int,
    dpchargemain_minbillamount numeric(18,2),
    dpchargemain_maxbillamount numeric(18,2),
    dpchargemain_servtaxbasis int,
    dpchargemain_billingday int,
    dpchargemain_paymentdueday int,
    dpchargemain_delaycharge numeric(18,2),
    dpchargemain_trnrndoff int,
    dpchargemain_netrndoff int,
    dpchargemain_createuser int,
    dpchargemain_createdatetime timestamp,
    dpchargemain_modifyuser int,
    dpchargemain_modifydatetime timestamp,
    dpchargemain_krac numeric(18,2),
    dpchargemain_sett numeric(18,2)
);
create table if not exists config_dpchargemain_log (like config_dpchargemain);
alter table config_dpchargemain_log add column if not exists dpchargemain_status varchar(1);
create table if not exists config_dpchargedetail (
    dpchargedetail_id serial primary key,
    dpchargedetail_mainid bigint,
    dpchargedetail_chargetype varchar(10),
    dpchargedetail_fixedamount numeric(18,2) default 0,
    dpchargedetail_faper int,
    dpchargedetail_rate numeric(18,6) default 0,
    dpchargedetail_rateper int,
    dpchargedetail_minamount numeric(18,2) default 0,
    dpchargedetail_minamountper int,
    dpchargedetail_maxamount numeric(18,2) default 0,
    dpchargedetail_maxamountper int
);

create or replace function dpchargemaininsert(dpchargemain_benacgrpid varchar, dpchargemain_dpid varchar, dpchargemain_datefrom varchar,
    dpchargemain_acop varchar, dpchargemain_docm varchar, dpchargemain_amc varchar, dpchargemain_amcfrequency varchar,
    dpchargemain_amccalculationbasis varchar, dpchargemain_amcchargebasis varchar, dpchargemain_inbk varchar,
    dpchargemain_inbkapplicablefrom varchar, dpchargemain_amcapplicablefrom varchar, dpchargemain_trnrndoff varchar,
    dpchargemain_netrndoff varchar, dpchargemain_securitydeposit varchar, dpchargemain_deposittype varchar,
    dpchargemain_billingcycle varchar, dpchargemain_servtaxbasis varchar, dpchargemain_minbillamount varchar,
    dpchargemain_maxbillamount varchar, dpchargemain_delaycharge varchar, dpchargemain_billingday varchar,
    dpchargemain_paymentdueday varchar, dpchargemain_createuser varchar, dpchargemain_createdatetime varchar,
    dpchargemain_modifyuser varchar, dpchargemain_kracharges varchar, dpchargemain_sett varchar, out resultid bigint)
language sql as $$
    insert into config_dpchargemain(dpchargemain_benacgrpid, dpchargemain_dpid, dpchargemain_datefrom, dpchargemain_acop, dpchargemain_docm,
        dpchargemain_amc, dpchargemain_amcfrequency, dpchargemain_amccalculationbasis, dpchargemain_amcchargebasis, dpchargemain_inbk,
        dpchargemain_inbkapplicablefrom, dpchargemain_amcapplicablefrom, dpchargemain_trnrndoff, dpchargemain_netrndoff,
        dpchargemain_securitydeposit, dpchargemain_deposittype, dpchargemain_billingcycle, dpchargemain_servtaxbasis,
        dpchargemain_minbillamount, dpchargemain_maxbillamount, dpchargemain_delaycharge, dpchargemain_billingday,
        dpchargemain_paymentdueday, dpchargemain_createuser, dpchargemain_createdatetime, dpchargemain_modifyuser,
        dpchargemain_krac, dpchargemain_sett)
    values (dpchargemain_benacgrpid, dpchargemain_dpid, cast(nullif(dpchargemain_datefrom, '') as timestamp),
        cast(nullif(dpchargemain_acop, '') as numeric), cast(nullif(dpchargemain_docm, '') as numeric), cast(nullif(dpchargemain_amc, '') as numeric),
        cast(nullif(dpchargemain_amcfrequency, '') as int), cast(nullif(dpchargemain_amccalculationbasis, '') as int),
        cast(nullif(dpchargemain_amcchargebasis, '') as int), cast(nullif(dpchargemain_inbk, '') as numeric),
        cast(nullif(dpchargemain_inbkapplicablefrom, '') as int), cast(nullif(dpchargemain_amcapplicablefrom, '') as int),
        cast(nullif(dpchargemain_trnrndoff, '') as int), cast(nullif(dpchargemain_netrndoff, '') as int),
        cast(nullif(dpchargemain_securitydeposit, '') as numeric), cast(nullif(dpchargemain_deposittype, '') as int),
        cast(nullif(dpchargemain_billingcycle, '') as int), cast(nullif(dpchargemain_servtaxbasis, '') as int),
        cast(nullif(dpchargemain_minbillamount, '') as numeric), cast(nullif(dpchargemain_maxbillamount, '') as numeric),
        cast(nullif(dpchargemain_delaycharge, '') as numeric), cast(nullif(dpchargemain_billingday, '') as int),
        cast(nullif(dpchargemain_paymentdueday, '') as int), cast(nullif(dpchargemain_createuser, '') as int),
        cast(nullif(dpchargemain_createdatetime, '') as timestamp), cast(nullif(dpchargemain_modifyuser, '') as int),
        cast(nullif(dpchargemain_kracharges, '') as numeric), cast(nullif(dpchargemain_sett, '') as numeric))
    returning dpchargemain_id $$;

-- A client's own charge from the charge of dpchargemain_id: the main settings given, and that charge's lines copied.
create or replace function dpchargemaininsertdetail(dpchargemain_benacgrpid varchar, dpchargemain_dpid varchar, dpchargemain_datefrom varchar,
    dpchargemain_acop varchar, dpchargemain_docm varchar, dpchargemain_amc varchar, dpchargemain_amcfrequency varchar,
    dpchargemain_amccalculationbasis varchar, dpchargemain_amcchargebasis varchar, dpchargemain_inbk varchar,
    dpchargemain_inbkapplicablefrom varchar, dpchargemain_amcapplicablefrom varchar, dpchargemain_trnrndoff varchar,
    dpchargemain_netrndoff varchar, dpchargemain_securitydeposit varchar, dpchargemain_deposittype varchar,
    dpchargemain_billingcycle varchar, dpchargemain_servtaxbasis varchar, dpchargemain_minbillamount varchar,
    dpchargemain_maxbillamount varchar, dpchargemain_delaycharge varchar, dpchargemain_billingday varchar,
    dpchargemain_paymentdueday varchar, dpchargemain_createuser varchar, dpchargemain_createdatetime varchar,
    dpchargemain_modifyuser varchar, dpchargemain_id varchar, dpchargemain_kracharges varchar, dpchargemain_sett varchar,
    out resultid bigint)
language sql as $$
    select dpchargemaininsert(dpchargemain_benacgrpid, dpchargemain_dpid, dpchargemain_datefrom, dpchargemain_acop, dpchargemain_docm,
        dpchargemain_amc, dpchargemain_amcfrequency, dpchargemain_amccalculationbasis, dpchargemain_amcchargebasis, dpchargemain_inbk,
        dpchargemain_inbkapplicablefrom, dpchargemain_amcapplicablefrom, dpchargemain_trnrndoff, dpchargemain_netrndoff,
        dpchargemain_securitydeposit, dpchargemain_deposittype, dpchargemain_billingcycle, dpchargemain_servtaxbasis,
        dpchargemain_minbillamount, dpchargemain_maxbillamount, dpchargemain_delaycharge, dpchargemain_billingday,
        dpchargemain_paymentdueday, dpchargemain_createuser, dpchargemain_createdatetime, dpchargemain_modifyuser,
        dpchargemain_kracharges, dpchargemain_sett);
    insert into config_dpchargedetail(dpchargedetail_mainid, dpchargedetail_chargetype, dpchargedetail_fixedamount, dpchargedetail_faper,
        dpchargedetail_rate, dpchargedetail_rateper, dpchargedetail_minamount, dpchargedetail_minamountper, dpchargedetail_maxamount,
        dpchargedetail_maxamountper)
    select currval('config_dpchargemain_dpchargemain_id_seq'), dpchargedetail_chargetype, dpchargedetail_fixedamount, dpchargedetail_faper,
        dpchargedetail_rate, dpchargedetail_rateper, dpchargedetail_minamount, dpchargedetail_minamountper, dpchargedetail_maxamount,
        dpchargedetail_maxamountper
    from config_dpchargedetail where dpchargedetail_mainid = cast(dpchargemain_id as bigint);
    select currval('config_dpchargemain_dpchargemain_id_seq') $$;

-- Companies, contact statuses, clients' trades, and setting dormant clients' status.
create table if not exists tbl_master_company (
    cmp_internalid varchar(10) primary key,
    cmp_name varchar(100)
);
create table if not exists tbl_master_contactstatus (
    cntstu_id int primary key,
    cntstu_status varchar(50)
);
create table if not exists trans_exchangetrades (
    exchangetrades_customerid varchar(10),
    exchangetrades_companyid varchar(10),
    exchangetrades_tradedate timestamp
);
create table if not exists trans_contactstatuslog (
    statuslog_customerid varchar(10),
    statuslog_oldstatus int,
    statuslog_newstatus int,
    statuslog_userid int,
    statuslog_datetime timestamp default localtimestamp
);

-- A company's clients with no trade in the Days before TradeDate: listed (F), or given SetStatus with the user logged (S).
create or replace function fetchsetstatus_inactiveclient(companyid varchar, tradedate varchar, days int, fetchset varchar,
    setstatus varchar, userid int)
returns table ("ClientID" varchar, "ClientName" text, "UCC" varchar, "Company" varchar, "LastTradeDate" text,
    "DormantDays" int, "Status" varchar, "TradeDate" text, "Days" int) language plpgsql as $$
begin
    create temp table if not exists dormant on commit drop as
        select c.cnt_internalid as client, max(t.exchangetrades_tradedate) as lasttrade
        from tbl_master_contact c left join trans_exchangetrades t
            on t.exchangetrades_customerid = c.cnt_internalid and t.exchangetrades_companyid = c.cnt_companyid
            and t.exchangetrades_tradedate <= cast(tradedate as timestamp)
        where c.cnt_companyid = companyid
        group by c.cnt_internalid
        having coalesce(max(t.exchangetrades_tradedate), '1900-01-01') < cast(tradedate as timestamp) - days * interval '1 day';
    if fetchset = 'S' then
        insert into trans_contactstatuslog(statuslog_customerid, statuslog_oldstatus, statuslog_newstatus, statuslog_userid)
            select c.cnt_internalid, c.cnt_status, cast(trim(setstatus) as int), userid from tbl_master_contact c join dormant d on d.client = c.cnt_internalid;
        update tbl_master_contact set cnt_status = cast(trim(setstatus) as int) where cnt_internalid in (select client from dormant);
        return;
    end if;
    return query select c.cnt_internalid, trim(coalesce(c.cnt_firstname, '') || ' ' || coalesce(c.cnt_lastname, '')), c.cnt_ucc, m.cmp_name,
            to_char(d.lasttrade, 'DD-MM-YYYY'), cast(cast(tradedate as date) - cast(d.lasttrade as date) as int), s.cntstu_status,
            to_char(cast(tradedate as timestamp), 'DD-MM-YYYY'), days
        from dormant d join tbl_master_contact c on c.cnt_internalid = d.client
            left join tbl_master_company m on m.cmp_internalid = c.cnt_companyid
            left join tbl_master_contactstatus s on s.cntstu_id = c.cnt_status
        order by c.cnt_internalid;
end $$;

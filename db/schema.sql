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

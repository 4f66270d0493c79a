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

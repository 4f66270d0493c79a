-- Stand-in for Microsoft SQL Server: the T-SQL functions and the string + operator that the project's
-- statements use, defined in PostgreSQL. Loaded by the start script before db/schema.sql.
create or replace function isnull(value anycompatible, fallback anycompatible) returns anycompatible
    language sql immutable as 'select coalesce(value, fallback)';

create or replace function getdate() returns timestamp
    language sql stable as 'select localtimestamp(3)';

create or replace function tsql_string_concat(a text, b text) returns text
    language sql immutable as 'select a || b';
drop operator if exists + (text, text);
create operator + (leftarg = text, rightarg = text, function = tsql_string_concat);

-- CONVERT(type, value, style) with the styles used: 1 (money with commas), 6 (dd mon yy),
-- 100 (mon dd yyyy hh:miAM), 113 (dd mon yyyy hh:mi:ss:mmm); a length in the type cuts the text.
create or replace function tsql_cut(type text, value text) returns text language sql immutable as $$
    select case when type ~ '\(\d+\)' then left(value, substring(type from '\((\d+)\)')::int) else value end $$;

create or replace function tsql_convert(type text, value numeric, style int) returns text language sql immutable as $$
    select tsql_cut(type, case when style = 1 then trim(to_char(value, 'FM999,999,999,999,990.00'))
                               else value::text end) $$;

create or replace function tsql_convert(type text, value money, style int) returns text language sql immutable as $$
    select tsql_convert(type, value::numeric, style) $$;

create or replace function tsql_convert(type text, value timestamp, style int) returns text language sql immutable as $$
    select tsql_cut(type, case style
        when 6 then to_char(value, 'DD Mon YY')
        when 100 then to_char(value, 'Mon ') || lpad(to_char(value, 'FMDD'), 2) || to_char(value, ' YYYY ')
            || lpad(to_char(value, 'FMHH12'), 2) || to_char(value, ':MIAM')
        when 113 then to_char(value, 'DD Mon YYYY HH24:MI:SS:MS')
        else to_char(value, 'YYYY-MM-DD HH24:MI:SS') end) $$;

create or replace function tsql_convert(type text, value text, style int) returns text language sql immutable as $$
    select tsql_cut(type, value) $$;

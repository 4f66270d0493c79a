#!/usr/bin/env bash
# Builds and starts what the site needs, or stops what it started, or runs the tests in between.
#   ./run.sh start   PostgreSQL, the SQL Server stand-in, Mono's FastCGI server and nginx on 127.0.0.1:8080
#   ./run.sh stop    stops what start started
#   ./run.sh test    start, the tests, stop
#   ./run.sh install installs from Debian what this machine lacks (start does it too)
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
mkdir -p "$RUN"

install() {
    local need=""
    command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
    command -v mcs >/dev/null || need="$need mono-mcs"
    command -v nginx >/dev/null || need="$need nginx-light"
    ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1 || need="$need postgresql"
    command -v curl >/dev/null || need="$need curl"
    if [ -n "$need" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need
    fi
}

start_postgres() {
    local version
    version=$(ls /usr/lib/postgresql | sort -n | tail -1)
    if ! pg_ctlcluster "$version" main status >/dev/null 2>&1; then
        pg_ctlcluster "$version" main start
        echo "$version" > "$RUN/postgres.started"
    fi
    su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='backoffice'\"" | grep -q 1 ||
        su postgres -c "psql -qc \"create role backoffice login password 'backoffice'\""
    su postgres -c "psql -tAc \"select 1 from pg_database where datname='backoffice'\"" | grep -q 1 ||
        su postgres -c "psql -qc \"create database backoffice owner backoffice\""
    su postgres -c "psql -qc \"alter database backoffice set datestyle = 'ISO, MDY'\""
    PGPASSWORD=backoffice psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U backoffice backoffice \
        -f stubs/SqlServer/compat.sql -f db/schema.sql
}

start() {
    install
    dotnet build -v q -nologo src/Site.csproj
    dotnet build -v q -nologo stubs/SqlServer/SqlServer.csproj -o stubs/SqlServer/bin
    start_postgres
    dotnet stubs/SqlServer/bin/SqlServer.dll > "$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN;
    fastcgi_temp_path $RUN;
    server {
        listen 127.0.0.1:8080;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    nginx -c "$RUN/nginx.conf"
    for _ in $(seq 120); do
        curl -s -o /dev/null -m 60 http://127.0.0.1:8080/Login.aspx && { echo "site on http://127.0.0.1:8080/Login.aspx"; return; }
        sleep 1
    done
    echo "the site did not start" >&2
    return 1
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
    for p in fastcgi sqlserver; do
        [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
        rm -f "$RUN/$p.pid"
    done
    if [ -f "$RUN/postgres.started" ]; then
        pg_ctlcluster "$(cat "$RUN/postgres.started")" main stop || true
        rm -f "$RUN/postgres.started"
    fi
}

case "$1" in
    install) install ;;
    start) start ;;
    stop) stop ;;
    test)
        trap stop EXIT
        start
        dotnet test tests/Tests.csproj ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac

#!/bin/bash
# start | stop | test: the User Profile page on nginx and fastcgi-mono-server4, with its PostgreSQL database.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/.run"
DB=mfprofile

start() {
    service postgresql start >/dev/null
    local SQL="runuser -u postgres -- psql -qtA -c"
    $SQL "SELECT 1 FROM pg_roles WHERE rolname = '$DB'" | grep -q 1 || $SQL "CREATE ROLE $DB LOGIN PASSWORD '$DB'"
    $SQL "SELECT 1 FROM pg_database WHERE datname = '$DB'" | grep -q 1 || $SQL "CREATE DATABASE $DB OWNER $DB"
    PGPASSWORD=$DB psql -q -h 127.0.0.1 -U $DB -d $DB -v ON_ERROR_STOP=1 -f "$ROOT/db/schema.sql" >/dev/null
    dotnet build "$ROOT/FT/FT.csproj" -nologo -v q
    mkdir -p "$RUN"
    cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN; fastcgi_temp_path $RUN;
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
    nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf"
    # the first request compiles the page
    for i in $(seq 60); do
        curl -sf -o /dev/null http://127.0.0.1:8080/MF_frmUserProfile.aspx && break
        sleep 2
    done
    echo "The User Profile page: http://127.0.0.1:8080/MF_frmUserProfile.aspx"
}

stop() {
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
    [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
    rm -f "$RUN"/*.pid
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test)
        start
        set +e
        dotnet test "$ROOT/tests"
        RC=$?
        stop
        exit $RC ;;
    *) echo "usage: $0 start|stop|test"; exit 2 ;;
esac

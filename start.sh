#!/bin/bash
# Starts PostgreSQL (creating the database and loading db/schema.sql), builds the page and serves it
# with fastcgi-mono-server4 behind nginx on 127.0.0.1; stops an earlier start first.
set -e
cd "$(dirname "$0")"
mkdir -p run
service postgresql start >/dev/null
runuser -u postgres -- psql -qc "CREATE ROLE webadmin LOGIN PASSWORD 'webadmin'" 2>/dev/null || true
runuser -u postgres -- createdb -O webadmin webadmin 2>/dev/null || true
PGPASSWORD=webadmin PGOPTIONS='-c client_min_messages=warning' \
    psql -h 127.0.0.1 -U webadmin -d webadmin -q -v ON_ERROR_STOP=1 -f db/schema.sql
dotnet build -nologo -v q OdinSingleInterfaceConfig.csproj >run/build.log || { cat run/build.log; exit 1; }
[ -f run/nginx.pid ] && nginx -p "$PWD/" -c conf/nginx.conf -s stop 2>/dev/null || true
[ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null && sleep 1 || true
setsid fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9089 >run/fastcgi.log 2>&1 &
echo $! >run/fastcgi.pid
nginx -p "$PWD/" -c conf/nginx.conf
URL=http://127.0.0.1:8089/OdinSingleInterfaceConfig.aspx
for i in $(seq 60); do curl -sf "$URL" >/dev/null && break; sleep 1; done
echo "$URL"

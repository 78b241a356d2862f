#!/usr/bin/env bash
# Installs what is missing, builds, starts PostgreSQL (loading db/schema.sql), the Mono FastCGI
# server for this folder and nginx on 127.0.0.1:8080. Safe to run again: it restarts the servers.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
mkdir -p .run

if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null || ! command -v pg_ctlcluster >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light postgresql curl
fi

dotnet build PFAjaxRequest.csproj -nologo -v q

pgver=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
pg_ctlcluster "$pgver" main status >/dev/null || pg_ctlcluster "$pgver" main start
runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'pfeedback'" | grep -q 1 ||
    runuser -u postgres -- psql -qc "CREATE ROLE pfeedback LOGIN PASSWORD 'pfeedback'"
runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'pfeedback'" | grep -q 1 ||
    runuser -u postgres -- psql -qc "CREATE DATABASE pfeedback OWNER pfeedback"
PGPASSWORD=pfeedback PGOPTIONS='-c client_min_messages=warning' psql -h localhost -U pfeedback -d pfeedback -v ON_ERROR_STOP=1 -qf db/schema.sql

if [ -f .run/fastcgi.pid ] && kill "$(cat .run/fastcgi.pid)" 2>/dev/null; then
    while kill -0 "$(cat .run/fastcgi.pid)" 2>/dev/null; do sleep 0.2; done
fi
nohup fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:9091 > .run/fastcgi.log 2>&1 &
echo $! > .run/fastcgi.pid

if [ -f .run/nginx.pid ] && kill -0 "$(cat .run/nginx.pid)" 2>/dev/null; then
    nginx -p "$root" -c nginx.conf -s reload
else
    nginx -p "$root" -c nginx.conf
fi

for _ in $(seq 1 120); do
    curl -fso /dev/null http://127.0.0.1:8080/stubs/SignIn.aspx && break
    sleep 1
done
curl -fso /dev/null http://127.0.0.1:8080/stubs/SignIn.aspx
echo "Serving http://127.0.0.1:8080/src/PFAjaxRequest.aspx (sign in first: http://127.0.0.1:8080/stubs/SignIn.aspx?UserCode=U1&HoCode=H1)"

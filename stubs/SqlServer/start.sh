#!/bin/bash
# Stand-in for SQL Server: starts a PostgreSQL cluster under run/ and the TDS listener (SqlServer.dll) that hands
# SQL Server work to it. Usage: start.sh [port]  (port default 14330; PostgreSQL port: PGPORT, default 54330).
set -e
here=$(cd "$(dirname "$0")" && pwd); root=$(cd "$here/../.." && pwd)
port=${1:-${SQLSERVER_PORT:-14330}}; pgport=${PGPORT:-54330}
run=$root/run/sqlserver; mkdir -p "$run"; data=$run/pg
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
as_pg() { if [ "$(id -u)" = 0 ]; then (cd / && runuser -u postgres -- "$@"); else "$@"; fi; }
if [ "$(id -u)" = 0 ]; then
  chown postgres "$run"
  as_pg test -w "$run" 2>/dev/null || { data=${TMPDIR:-/tmp}/sqlserver-standin-pg; mkdir -p "$data"; chown postgres "$data"; }
fi
[ -f "$data/PG_VERSION" ] || as_pg "$bin/initdb" -D "$data" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
as_pg "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1 || as_pg "$bin/pg_ctl" -D "$data" -w -l "$data/log" \
  -o "-p $pgport -k $data -c listen_addresses=127.0.0.1" start >/dev/null
dotnet build "$here/SqlServer.csproj" -v q -nologo -o "$run/bin" >/dev/null
old=$(cat "$run/pid.$port" 2>/dev/null || true)
if [ -n "$old" ] && grep -q SqlServer.dll "/proc/$old/cmdline" 2>/dev/null; then
  kill "$old"; for i in $(seq 50); do kill -0 "$old" 2>/dev/null || break; sleep 0.2; done
fi
SQLSERVER_PG="Host=127.0.0.1;Port=$pgport;Username=postgres" nohup dotnet "$run/bin/SqlServer.dll" "$port" \
  >"$run/sqlserver.$port.log" 2>&1 & pid=$!; echo $pid >"$run/pid.$port"
for i in $(seq 120); do (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0; kill -0 $pid 2>/dev/null || break; sleep 0.5; done
echo "SQL Server stand-in did not start; see $run/sqlserver.$port.log" >&2; exit 1

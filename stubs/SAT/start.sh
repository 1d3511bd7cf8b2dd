#!/bin/bash
# Stand-in for the SAT's mass download web services (and the licence services, which always refuse): builds and
# starts SAT.dll in the background, with the central request service (RequestServer.cs) reading the EncryptionKey of
# LORVAVEX_SYS (default the program's Lorvavex.sys). Usage: start.sh CFDI_FOLDER [port]  (port default 14380, or SAT_PORT).
set -e
here=$(cd "$(dirname "$0")" && pwd); root=$(cd "$here/../.." && pwd)
folder=$(cd "${1:?usage: start.sh CFDI_FOLDER [port]}" && pwd); port=${2:-${SAT_PORT:-14380}}
run=$root/run/sat; mkdir -p "$run"
dotnet build "$here/SAT.csproj" -v q -nologo >/dev/null
[ -f "$run/pid" ] && kill "$(cat "$run/pid")" 2>/dev/null && sleep 1
nohup dotnet "$here/bin/Debug/SAT.dll" "$port" "$folder" "${LORVAVEX_SYS:-$root/AuditaNET/ZalraTor/Lorvavex.sys}" >"$run/sat.log" 2>&1 & echo $! >"$run/pid"
for i in $(seq 60); do (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0; sleep 0.5; done
echo "SAT stand-in did not start; see $run/sat.log" >&2; exit 1

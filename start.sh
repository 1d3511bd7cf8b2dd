#!/bin/bash
# Starts AuditaNET as its users do: builds it, starts the stand-ins it talks to (stubs/SqlServer on 127.0.0.1,14330,
# stubs/SAT on 127.0.0.1:14380 serving the CFDI XML of tests/data), creates the database objects (Sql/CreateDatabase.cs)
# and runs AuditaNET.exe with the arguments given, under Xvfb when there is no display.
#   ./start.sh                          main window
#   ./start.sh admin admin CHK          a menu option (user pass OPTION [args] [ProjectId=n])
#   ./start.sh [EXEC] admin admin ANRI folder    a batch run
set -euo pipefail
cd "$(dirname "$0")"
dotnet build AuditaNET.sln -nologo -v q >/dev/null
bash stubs/SqlServer/start.sh
bash stubs/SAT/start.sh "${SAT_CFDI_FOLDER:-tests/data}"
cd AuditaNET/bin/Debug
csharp -r:LORVAVEX.PROCNASA.dll Sql/CreateDatabase.cs
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then exec mono AuditaNET.exe "$@"; else exec xvfb-run -a mono AuditaNET.exe "$@"; fi

#!/bin/bash
# Builds the whole solution, starts the stand-ins the tests use (SQL Server and SAT, stubs/) and runs the
# tests under Mono, in an X display of their own (Xvfb). The README's test command.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build AuditaNET.sln -nologo -v q
bash stubs/SqlServer/start.sh
bash stubs/SAT/start.sh tests/data
RUNNER="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe | head -1)"
export MONO_IOMAP=all
log=$(mktemp)
set +e
xvfb-run -a mono "$RUNNER" tests/AuditaNET.Tests/bin/Debug/AuditaNET.Tests.dll -parallel none | tee "$log"
rc=${PIPESTATUS[0]}
set -e
# The summary as one plain line: passed and failed (errors count as failed).
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" | tail -1 |
  { read t e f s && echo "tests: $((t - e - f - s)) passed, $((e + f)) failed"; }
rm -f "$log"
exit $rc

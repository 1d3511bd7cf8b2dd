#!/bin/bash
# Builds the whole solution and runs the tests under Mono (the README's test command).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build AuditaNET.sln -nologo -v q
RUNNER="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe | head -1)"
export MONO_IOMAP=all
mono "$RUNNER" tests/AuditaNET.Tests/bin/Debug/AuditaNET.Tests.dll -parallel none

#!/usr/bin/env bash
# Builds the whole solution and runs the tests (the one command README names).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Enterprise.sln -c Release -m:2 -v:q -nologo
# the pserverconfig window's checks run under Mono, as the tool runs (README: Start the programs)
(cd tests/pserverconfig.Check/bin/Release/net48 && MONO_IOMAP=all xvfb-run -a mono pserverconfig.Check.exe)
dotnet test tests/Enterprise.Tests/Enterprise.Tests.csproj -c Release --no-build -nologo

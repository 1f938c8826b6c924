#!/usr/bin/env bash
# Builds the whole solution and runs the tests (the one command README names).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Enterprise.sln -c Release -m:2 -v:q -nologo
dotnet test tests/Enterprise.Tests/Enterprise.Tests.csproj -c Release --no-build -nologo

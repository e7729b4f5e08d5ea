#!/bin/bash
# Builds everything and runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -c Release -nologo -v q
dotnet build example/Example.csproj -c Release -nologo -v q
RUNNER="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$RUNNER" tests/bin/Release/net48/Tests.dll -noshadow -parallel none "$@"

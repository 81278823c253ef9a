#!/bin/bash
# Builds the whole solution and runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
dotnet build NC_Converters.slnx
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll

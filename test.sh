#!/usr/bin/env bash
# Builds the solution and runs all tests under Mono and Xvfb, installing them when missing.
set -uo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel xvfb xauth || exit 1
fi
dotnet build LicensingManager.sln || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mkdir -p TestResults
xvfb-run -a mono "$runner" tests/LicensingManager.Tests/bin/Debug/net48/LicensingManager.Tests.dll -xml TestResults/results.xml
rc=$?
if [ -f TestResults/results.xml ]; then
    count() { grep -o "<assembly [^>]*" TestResults/results.xml | grep -o " $1=\"[0-9]*\"" | grep -o "[0-9]*"; }
    echo "tests: $(count passed) passed, $(count failed) failed, $(count skipped) skipped"
fi
exit $rc

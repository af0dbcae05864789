#!/bin/bash
# Builds the whole suite and runs every test under Mono, on a virtual display.
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build MiveNix.sln -nologo -v:q || exit 1
export MONO_IOMAP=all
export HOME="$(mktemp -d)"   # the settings files of the tests go to a fresh home
xvfb-run -a mono bin/xunit.console.exe bin/Tests.dll -noappdomain -parallel none -xml bin/TestResults.xml
status=$?
passed=$(grep -o '<assembly [^>]*' bin/TestResults.xml | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
failed=$(grep -o '<assembly [^>]*' bin/TestResults.xml | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status

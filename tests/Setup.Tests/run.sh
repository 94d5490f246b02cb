#!/usr/bin/env bash
# Builds the Setup tests (net48) and runs them under Mono with Xvfb; the last line is "N passed, N failed".
cd "$(dirname "$0")"
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
out="bin${BUILD_SLOT:+.$BUILD_SLOT}/Debug/net48"
blog=$(mktemp)
dotnet build Setup.Tests.csproj -nologo -v q >"$blog" 2>&1
rc=$?
grep -E " error " "$blog" | sort -u | tail -20
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472"
if [ "$rc" -ne 0 ] || [ ! -f "$runner/xunit.console.exe" ]; then echo "Setup.Tests build failed"; echo "0 passed, 1 failed"; exit 1; fi
# The runner sits next to the tests and runs them in its own domain, so the program's base
# directory (where it looks for Setup\Lang and Setup\Pack) is the test output folder.
cp -n "$runner"/* "$out"/
log=$(mktemp)
(cd "$out" && timeout 300 xvfb-run -a mono xunit.console.exe Setup.Tests.dll -noshadow -appdomains denied -parallel none) 2>&1 | tee "$log"
total=$(grep -oE "Total: [0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
failed=$(grep -oE "Failed: [0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
errors=$(grep -oE "Errors: [0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
skipped=$(grep -oE "Skipped: [0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
if [ -z "$total" ]; then echo "0 passed, 1 failed"; exit 1; fi
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ]

#!/usr/bin/env bash
# Builds Program.sln and runs every test project; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MONO_IOMAP=all
dotnet build Program.sln -nologo -v q 2>&1 | grep -E " error |Build succeeded|Error\(s\)" | sort -u | tail -40
[ "${PIPESTATUS[0]}" -eq 0 ] || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
log=$(mktemp)
dotnet test Program.sln --no-build -nologo 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
passed=$(grep -oE "Passed: +[0-9]+" "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE "Failed: +[0-9]+" "$log" | awk '{s+=$2} END {print s+0}')
[ "$rc" -eq 0 ] || [ "$failed" -gt 0 ] || failed=$((failed+1))
# The Setup tests run under Mono (net48 WinForms); their script prints "N passed, N failed" last.
if [ -f tests/Setup.Tests/run.sh ]; then
  mono_log=$(mktemp)
  bash tests/Setup.Tests/run.sh > "$mono_log" 2>&1
  cat "$mono_log"
  line=$(tail -1 "$mono_log")
  if [[ "$line" =~ ^([0-9]+)\ passed,\ ([0-9]+)\ failed$ ]]; then
    passed=$((passed+BASH_REMATCH[1])); failed=$((failed+BASH_REMATCH[2]))
  else
    failed=$((failed+1))
  fi
fi
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]

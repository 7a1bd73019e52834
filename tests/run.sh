#!/usr/bin/env bash
# Builds every project, then runs the tests one class per process: each test starts the game anew, and a class's
# games run in one process as the player's would in one session; separate processes keep one class's game state
# (the game's static fields) out of the next. Ends with the plain total "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build AirlineManager.sln -nologo -v q || exit 1
passed=0 failed=0
for file in tests/AirlineManager.Tests/*Tests.cs; do
  class=$(basename "$file" .cs)
  out=$(dotnet test tests/AirlineManager.Tests --no-build -nologo --filter "FullyQualifiedName~AirlineManager.Tests.$class." 2>&1)
  echo "$out" | grep -E '^\s+Failed |Error Message|Passed!|Failed!' -A2 | head -60
  p=$(echo "$out" | grep -oE 'Passed: +[0-9]+' | grep -oE '[0-9]+' | tail -1); f=$(echo "$out" | grep -oE 'Failed: +[0-9]+' | grep -oE '[0-9]+' | tail -1)
  [ -n "${p:-}" ] || { echo "$out" | tail -20; f=$((${f:-0} + 1)); }
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]

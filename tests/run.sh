#!/bin/bash
# Builds, then runs each test class in a process of its own: the engine stand-in and the game keep
# process-wide state (statics, as the app on a device does), so each class starts as a new app.
# Extra arguments go to dotnet build and dotnet test (e.g. --artifacts-path DIR).
cd "$(dirname "$0")/.."
dotnet build tests/Game.Tests.csproj "$@" || exit 1
passed=0 failed=0
for class in $(grep -ho '^public class [A-Za-z]*Tests\b' tests/*.cs | awk '{print $3}' | sort -u); do
	out=$(dotnet test tests/Game.Tests.csproj --no-build "$@" --filter "FullyQualifiedName~$class." 2>&1)
	echo "$out" | grep -E '^\s*(Failed|Passed)!|\[FAIL\]|Error Message|^\s+(Assert|Expected|Actual)' | sed "s/^/$class: /"
	p=$(echo "$out" | grep -oE 'Passed: +[0-9]+' | grep -oE '[0-9]+' | tail -1)
	f=$(echo "$out" | grep -oE 'Failed: +[0-9]+' | grep -oE '[0-9]+' | tail -1)
	[ -z "$p$f" ] && f=1
	passed=$((passed + ${p:-0})) failed=$((failed + ${f:-0}))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]

#!/bin/bash
# Builds the solution, then runs the tests one test class at a time, each in a Mono process of its own: the program
# keeps its settings, environment, language, undo manager and engine in static instances (it runs one project at a
# time), so a class's windows and singletons must not meet another's. Run it under a display: xvfb-run -a ./test.sh
cd "$(dirname "$0")"
dotnet build Sumo.sln -nologo -v q -clp:NoSummary || exit 1
classes=$(dotnet test Sumo.sln --no-build --list-tests 2>/dev/null | sed -n 's/^    \(Sumo\.Tests\.[^(]*\)\.[^.(]*\((.*)\)\?$/\1/p' | sort -u)
log=$(mktemp)
status=0
for class in $classes; do
    echo "== $class"
    timeout 900 dotnet test Sumo.sln --no-build --filter "FullyQualifiedName~$class." > "$log" 2>&1 || status=1
    grep -E '^(Passed|Failed)!|^  Failed |Error Message|^   [^ ]' "$log"
done
rm -f "$log"
exit $status

#!/usr/bin/env bash
# Installs what the build and the tests need (Mono, the stand-ins' host names and certificate),
# builds the solution, starts the stand-ins, runs every test project under Mono and stops the
# stand-ins. Its last line sums the results: "N passed, N failed".
set -u
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! command -v cert-sync >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel ca-certificates-mono >/dev/null || exit 1
fi
bash stubs/CrmStandIn/standin.sh setup || exit 1
dotnet build OutlookContactsParser.sln -nologo -v q || exit 1

bash stubs/CrmStandIn/standin.sh start || exit 1
trap 'bash stubs/CrmStandIn/standin.sh stop' EXIT

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
passed=0
failed=0
for project in tests/*/; do
    name=$(basename "$project")
    out=$(MONO_IOMAP=all mono "$runner" "$project/bin/Debug/net48/$name.dll" -noshadow -parallel none 2>&1)
    echo "$out"
    summary=$(echo "$out" | grep -E "^\s*$name\s+Total:" | tail -n 1)
    if [ -z "$summary" ]; then
        failed=$((failed + 1))
        continue
    fi
    total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
    bad=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+), Failed: ([0-9]+).*/\1 \2/' | awk '{print $1 + $2}')
    skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
    passed=$((passed + total - bad - skipped))
    failed=$((failed + bad))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]

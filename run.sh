#!/usr/bin/env bash
# bash run.sh test          installs what is needed (Mono, the stand-ins' host names and certificate),
#                           builds the solution, starts the stand-ins, runs every test project under
#                           Mono and stops the stand-ins; the last line is "N passed, N failed".
# bash run.sh start 002|001 the same set-up and build, then the example host runs that edition
#                           (002 Bitrix24, 001 amoCRM) against the stand-ins.
set -u
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! command -v cert-sync >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel ca-certificates-mono >/dev/null || exit 1
fi
bash stubs/CrmStandIn/standin.sh setup || exit 1
dotnet build OutlookContactsParser.sln -nologo -v q || exit 1

bash stubs/CrmStandIn/standin.sh start || exit 1
trap 'bash stubs/CrmStandIn/standin.sh stop' EXIT
export MONO_IOMAP=all

if [ "${1:-}" = "start" ]; then
    mono stubs/OutlookHost/bin/Debug/net48/OutlookHost.exe "${2:-002}_OutlookContactsParser/bin/Debug/net48/OutlookContactsParser.dll" stubs/OutlookHost/mailbox.json
    exit
fi

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
passed=0
failed=0
for project in tests/*/; do
    name=$(basename "$project")
    out=$(mono "$runner" "$project/bin/Debug/net48/$name.dll" -noshadow -parallel none 2>&1)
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

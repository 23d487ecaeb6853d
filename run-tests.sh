#!/usr/bin/env bash
# Builds everything, starts the SQL Server stand-in on a fresh data folder, runs the tests (which start
# and stop the PM server stand-ins themselves) and the example, then stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build ZentaRa.slnx

port=14330
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$port" "$data" src/Schema > "$data/sqlserver.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for _ in $(seq 100); do
    if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then break; fi
    sleep 0.2
done

# The summary adapters work in local time; the tests are written for UTC.
status=0
TZ=UTC dotnet test tests/ZentaRa.Tests/ZentaRa.Tests.csproj --no-build 2>&1 | tee "$data/test.log" || status=$?
summary=$(grep -E 'Failed: +[0-9]+, Passed: +[0-9]+' "$data/test.log" | tail -n 1 || true)
if [ -n "$summary" ]; then
    echo "$(sed -E 's/.*Passed: +([0-9]+).*/\1/' <<<"$summary") passed, $(sed -E 's/.*Failed: +([0-9]+),.*/\1/' <<<"$summary") failed"
fi
[ "$status" -eq 0 ] || exit "$status"

mono examples/ZentaRa.Example/bin/Debug/net48/ZentaRa.Example.exe

#!/bin/bash
# Builds everything and runs every test under Mono; installs Mono first on a new machine.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete libmono-sqlite4.0-cil libsqlite3-0 >/dev/null
fi
dotnet build tests/Tests.csproj -nologo -v q
# The runner runs beside the tests, in their own AppDomain: unloading a second one aborts the app's
# download threads, which Mono does not survive.
cp -u ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Debug/net48/
set +e
mono tests/bin/Debug/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll -noshadow -noappdomain "$@" | tee /tmp/test-output.$$
status=${PIPESTATUS[0]}
set -e
summary=$(grep -Eo 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' /tmp/test-output.$$ | tail -1)
rm -f /tmp/test-output.$$
if [ -n "$summary" ]; then
  read -r total errors failed <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
  echo "$((total - failed)) passed, $((failed + errors)) failed"
fi
exit "$status"

#!/bin/bash
# Starts the app: the content-service stand-in on one fixed loopback port (the real service keeps
# one address, and the app stores songs' full addresses), then the player (stubs/Player) pointed at
# it with AUDIO_API_HOST. Commands are read from standard input.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete libmono-sqlite4.0-cil libsqlite3-0 >/dev/null
fi
if [ ! -f stubs/Player/bin/Debug/net48/Player.exe ] || [ -n "$(find src stubs -newer stubs/Player/bin/Debug/net48/Player.exe \( -name '*.cs' -o -name '*.csproj' -o -name '*.json' \) -not -path '*/obj/*' -not -path '*/bin/*' | head -1)" ]; then
  dotnet build stubs/Player/Player.csproj -nologo -v q >&2
  dotnet build stubs/ContentService/ContentService.csproj -nologo -v q >&2
fi
port=5000
service_out=$(mktemp)
mono stubs/ContentService/bin/Debug/net48/ContentService.exe $port --until-killed </dev/null >"$service_out" &
service=$!
trap 'kill $service 2>/dev/null; rm -f "$service_out"' EXIT
for _ in $(seq 100); do [ -s "$service_out" ] && break; kill -0 $service 2>/dev/null || break; sleep 0.1; done
[ -s "$service_out" ] || { echo "the content service did not start on 127.0.0.1:$port (port in use?)" >&2; exit 1; }
export AUDIO_API_HOST=$(head -1 "$service_out")
mono stubs/Player/bin/Debug/net48/Player.exe

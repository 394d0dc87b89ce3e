#!/usr/bin/env bash
# Starts an app as the page and the plug-in would: builds, starts the photo search stand-in on
# 127.0.0.1 and the plug-in host stand-in, with the HTTP proxy setting pointed at the former.
# Usage: stubs/run.sh 002_LiveSearchSimpleImageSearch|003_MashupImageSearch [--no-html-access] [--designer] [--init-params k=v,k=v]
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
part="${1:?usage: stubs/run.sh PART [--no-html-access] [--designer] [--init-params k=v,k=v]}"
shift
port="${PHOTOSEARCH_PORT:-8089}"
dotnet build "$root/SilverlightImageSearch.slnx" -v q -nologo >&2
dotnet "$root/stubs/PhotoSearch/bin/Debug/net10.0/PhotoSearch.dll" "$port" >&2 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
app="$(basename "$root/$part"/*.csproj .csproj)"
export http_proxy="http://127.0.0.1:$port" HTTP_PROXY="http://127.0.0.1:$port"
dotnet "$root/stubs/SilverlightHost/bin/Debug/net10.0/SilverlightHost.dll" "$root/$part/bin/Debug/net10.0/$app.dll" "$@"

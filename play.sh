#!/usr/bin/env bash
# Starts the ranking server stand-in on 127.0.0.1:PORT (default 7777), then the game pointed at it, with any
# flags given (--ai, --ListNumber, --DeleteDate); the server stops when the game ends.
cd "$(dirname "$0")"
port=${PORT:-7777}
dotnet build example -v q --nologo >/dev/null && dotnet build stubs/RankServer -v q --nologo >/dev/null || exit 1
dotnet stubs/RankServer/bin/Debug/net10.0/RankServer.dll "$port" >&2 &
server=$!
trap 'kill $server' EXIT
dotnet example/bin/Debug/net10.0/example.dll --server "127.0.0.1:$port" "$@"

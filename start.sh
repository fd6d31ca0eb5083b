#!/usr/bin/env bash
# Starts Program: the game's server stand-in with the sample catalogue in the background, then the
# example on the commands read from standard input, with PAINTBOOK_HOST pointed at that server.
# The server stops when the example ends. PORT sets the server's port (default 8765).
set -e
cd "$(dirname "$0")"
dotnet build Program.slnx -nologo -v q >&2
port=${PORT:-8765}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$port" stubs/Server/catalogue >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.1; done
PAINTBOOK_HOST=http://127.0.0.1:$port dotnet example/bin/Debug/net10.0/Example.dll

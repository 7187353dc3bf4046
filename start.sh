#!/usr/bin/env bash
# Starts OpcWatch under Mono: builds if needed, starts the stand-in OPC UA server from stubs/ on
# opc.tcp://127.0.0.1:4840 unless one already answers there, and passes a projects file on.
set -e
cd "$(dirname "$0")"
if [ ! -f src/bin/Debug/net48/OpcWatch.exe ] || [ ! -f stubs/OpcServer/bin/Debug/net48/OpcServer.exe ]; then
  dotnet build OpcWatch.sln -nologo -v q
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/4840) 2>/dev/null; then
  mono stubs/OpcServer/bin/Debug/net48/OpcServer.exe opc.tcp://127.0.0.1:4840 &
  for i in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/4840) 2>/dev/null && break; sleep 0.2; done
fi
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a mono src/bin/Debug/net48/OpcWatch.exe "$@"
fi
exec mono src/bin/Debug/net48/OpcWatch.exe "$@"

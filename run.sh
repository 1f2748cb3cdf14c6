#!/usr/bin/env bash
# Builds, tests and starts RAM Test Pro on Linux under Mono.
#   ./run.sh test    builds everything and runs all tests
#   ./run.sh start   builds the program and starts it, with the stand-ins from stubs/
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
app=src/bin/Debug/net48/ramtest_gui.exe

# The kernel32 stand-in answers the processor-count calls through LD_PRELOAD.
mkdir -p build
gcc -shared -fPIC -O2 -o build/libkernel32stub.so stubs/kernel32/kernel32.c
preload="$root/build/libkernel32stub.so"

case "${1:-}" in
    test)
        LD_PRELOAD="$preload" dotnet test tests/ramtest_gui.Tests.csproj
        ;;
    start)
        dotnet build src/ramtest_gui.csproj -nologo -v q
        port=${UPLOAD_PORT:-8765}
        python3 stubs/upload_server.py "$port" build/uploads &
        server=$!
        trap 'kill $server' EXIT
        export RAMTEST_UPLOAD_URL="http://127.0.0.1:$port/"
        if [ -n "${DISPLAY:-}" ]; then
            LD_PRELOAD="$preload" mono "$app"
        else
            xvfb-run -a env LD_PRELOAD="$preload" mono "$app"
        fi
        ;;
    *)
        echo "usage: $0 test|start" >&2
        exit 2
        ;;
esac

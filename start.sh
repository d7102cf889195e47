#!/usr/bin/env bash
# Starts the update server's stand-in (stubs/update, a static web server on 127.0.0.1:8090)
# and the program, under Xvfb where no display is set. Build first (see README.md).
set -u
cd "$(dirname "$0")"
python3 -m http.server 8090 --bind 127.0.0.1 --directory stubs/update >/dev/null 2>&1 &
web=$!
trap 'kill $web' EXIT
cd welnovan/bin/Debug/net48
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
    xvfb-run -a mono welnovan.exe
else
    mono welnovan.exe
fi

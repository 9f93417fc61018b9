#!/bin/bash
# Installs what is missing (as root), starts Xvfb when there is no DISPLAY, builds the program and
# the stand-ins, and runs the tests with what the start command sets for the program.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || ! command -v gcc >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb gcc
fi
if [ -z "$DISPLAY" ]; then
    n=99
    while [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
    Xvfb :$n -screen 0 1280x1024x24 >/dev/null 2>&1 &
    trap "kill $!" EXIT
    export DISPLAY=:$n
    sleep 1
fi
. stubs/env.sh
dotnet test tests/V6Setup.Tests

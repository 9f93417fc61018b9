#!/bin/bash
# Installs what is missing (as root), starts Xvfb when there is no DISPLAY, builds and runs the tests.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb
fi
if [ -z "$DISPLAY" ]; then
    n=99
    while [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
    Xvfb :$n -screen 0 1280x1024x24 >/dev/null 2>&1 &
    trap "kill $!" EXIT
    export DISPLAY=:$n
    sleep 1
fi
export MONO_IOMAP=all
dotnet test tests/V6Setup.Tests

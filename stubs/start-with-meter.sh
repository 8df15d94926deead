#!/usr/bin/env bash
# Starts EvdaZo on Linux against the meter's stand-in (stubs/MeterStandIn): builds, compiles the
# pty shim (stubs/ptyshim.c), links a socat pseudo-terminal pair (/dev/ttyACM0 for the program,
# /tmp/evdazo-meter for the stand-in), starts the stand-in with the options given
# (e.g. --vendor C1 --table 1.0.0), runs the program under Mono with the shim preloaded,
# and stops the helpers when the program exits. On Windows the program needs none of this.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo
cc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl
export LD_PRELOAD="$PWD/stubs/ptyshim.so"
meter_pid=
socat pty,raw,echo=0,link=/dev/ttyACM0 pty,raw,echo=0,link=/tmp/evdazo-meter &
socat_pid=$!
trap 'kill $meter_pid $socat_pid 2>/dev/null' EXIT
while [ ! -e /tmp/evdazo-meter ] || [ ! -e /dev/ttyACM0 ]; do sleep 0.1; done
mono stubs/MeterStandIn/bin/Debug/net48/MeterStandIn.exe --port /tmp/evdazo-meter "$@" &
meter_pid=$!
mono src/bin/Debug/net48/EvdaZo.exe

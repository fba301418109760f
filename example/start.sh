#!/usr/bin/env bash
# The start: joins a pseudo serial pair with socat, puts the radio stand-in (stubs/XBeeDevice) on one
# end with two remote radios, and runs the example host, whose end is /tmp/xbee-example/xbee.
# Usage: bash example/start.sh [WEBPORT [STOREFOLDER]]
set -e
cd "$(dirname "$0")/.."
command -v socat >/dev/null || { echo "socat is missing: apt-get install -y socat" >&2; exit 1; }
dotnet build example -v q -nologo >/dev/null
dotnet build stubs/XBeeDevice -v q -nologo >/dev/null
line=/tmp/xbee-example
mkdir -p $line
socat pty,raw,echo=0,link=$line/xbee pty,raw,echo=0,link=$line/radio &
socat_pid=$!
trap 'kill $socat_pid $radio_pid 2>/dev/null' EXIT
while [ ! -e $line/radio ]; do sleep 0.1; done
dotnet stubs/XBeeDevice/bin/Debug/net10.0/XBeeDevice.dll $line/radio 0013A200:40A1B2C3:3300 0013A200:40A1B2C4:2900 &
radio_pid=$!
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll "$@"

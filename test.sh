#!/usr/bin/env bash
# Builds IRCil .Net and its tests, starts ngircd (ngircd.conf, on 127.0.0.1 and the port
# IRCIL_TEST_PORT) and Xvfb, runs the tests, and stops what it started.
set -eu
cd "$(dirname "$0")"
export IRCIL_TEST_PORT=${IRCIL_TEST_PORT:-6668}
dotnet build tests/IRCil.Tests -v q -nologo
work=$(mktemp -d)
sed "s/^\([[:space:]]*Ports = \).*/\1$IRCIL_TEST_PORT/" ngircd.conf > "$work/ngircd.conf"
ngircd -n -f "$work/ngircd.conf" > "$work/ngircd.log" 2>&1 &
ngircd_pid=$!
trap 'kill $ngircd_pid 2>/dev/null; rm -rf "$work"' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$IRCIL_TEST_PORT) 2>/dev/null && break; sleep 0.1; done
(echo > /dev/tcp/127.0.0.1/$IRCIL_TEST_PORT) 2>/dev/null || { cat "$work/ngircd.log"; exit 1; }
runner=$(find "$HOME/.nuget/packages/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net472*' | head -n 1)
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/IRCil.Tests/bin/Debug/net48/IRCil.Tests.dll -noappdomain "$@"

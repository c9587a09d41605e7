#!/usr/bin/env bash
# Starts IRCil .Net on the current display: builds it, starts the local ngircd on
# 127.0.0.1:6667 (ngircd.conf) when nothing listens there, then runs the program with Mono.
set -eu
cd "$(dirname "$0")"
dotnet build src -v q -nologo
if ! (echo > /dev/tcp/127.0.0.1/6667) 2>/dev/null; then
	ngircd -f "$PWD/ngircd.conf"
	for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/6667) 2>/dev/null && break; sleep 0.1; done
fi
exec mono src/bin/Debug/net48/IRCil.exe

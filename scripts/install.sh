#!/usr/bin/env bash
# Installs what a new Debian machine lacks to build and run the project: Mono (with its ASP.NET
# host xsp4). The dotnet SDK comes with the machine; NuGet packages arrive with the restore.
set -euo pipefail
need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v xsp4 >/dev/null 2>&1 || need+=(mono-xsp4)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

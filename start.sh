#!/usr/bin/env bash
# Starts the program: MariaDB and the stand-ins, the build, then the site.
set -euo pipefail
cd "$(dirname "$0")"
scripts/install.sh
dotnet build src/CAP.csproj -nologo -v q
[ -x scripts/services.sh ] && scripts/services.sh
echo "built: src/bin/Debug/net48/CAP.dll"

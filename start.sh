#!/usr/bin/env bash
# Starts the program: installs what is missing, builds, starts MariaDB (db/ loaded), the SQL Server,
# SMS gateway and SMTP stand-ins, then serves the site on http://127.0.0.1:8080/ until stopped.
set -euo pipefail
cd "$(dirname "$0")"
scripts/install.sh
dotnet build src/CAP.csproj -nologo -v q
scripts/services.sh
scripts/outside.sh
exec scripts/site.sh

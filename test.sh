#!/usr/bin/env bash
# Builds everything and runs every test on a new machine: installs what is missing, starts MariaDB,
# the stand-ins and the site, loads db/, then `dotnet test`. Extra arguments go to dotnet test
# (for example: ./test.sh --filter BranchTests).
set -euo pipefail
cd "$(dirname "$0")"
scripts/install.sh
dotnet build tests/CAP.Tests -nologo -v q
scripts/services.sh
scripts/outside.sh
scripts/site.sh --background
dotnet test tests/CAP.Tests --no-build -nologo "$@"

#!/usr/bin/env bash
# Builds everything and runs every test on a new machine: installs what is missing, starts MariaDB
# and the stand-ins, loads db/, then `dotnet test`. Extra arguments go to dotnet test
# (for example: ./test.sh --filter BranchTests).
set -euo pipefail
cd "$(dirname "$0")"
scripts/install.sh
dotnet build tests/CAP.Tests -nologo -v q
[ -x scripts/services.sh ] && scripts/services.sh
dotnet test tests/CAP.Tests --no-build -nologo "$@"

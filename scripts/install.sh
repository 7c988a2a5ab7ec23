#!/usr/bin/env bash
# Installs what a new Debian machine lacks to build and run the project: Mono (with its ASP.NET
# FastCGI host, served by nginx). The dotnet SDK comes with the machine; NuGet packages arrive with the restore.
set -euo pipefail
need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null 2>&1 || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null 2>&1 || need+=(nginx)
command -v curl >/dev/null 2>&1 || need+=(curl)
command -v openssl >/dev/null 2>&1 || need+=(openssl)
command -v ss >/dev/null 2>&1 || need+=(iproute2)
command -v cert-sync >/dev/null 2>&1 || need+=(ca-certificates-mono)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

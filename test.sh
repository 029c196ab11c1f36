#!/usr/bin/env bash
# Installs what is missing, starts MariaDB and Redis on 127.0.0.1, creates the databases, builds and tests.
set -euo pipefail
cd "$(dirname "$0")"
bash db/services.sh
dotnet test tests/Tests.csproj

#!/usr/bin/env bash
# Starts MariaDB and Redis, builds the library into example/bin and serves the example on
# 127.0.0.1:8080: nginx in front of fastcgi-mono-server4 (Debian's xsp4 does not start under Mono 6.8).
set -euo pipefail
cd "$(dirname "$0")/.."
WITH_WEB=1 bash db/services.sh
dotnet build src/Program.csproj -o example/bin
dotnet build stubs/MySql.Data.EntityFramework/MySql.Data.EntityFramework.csproj -o example/bin
cd example
nginx -p "$PWD/" -c nginx.conf
exec fastcgi-mono-server4 /applications=/:"$PWD" /socket=tcp:127.0.0.1:9000

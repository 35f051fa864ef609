#!/usr/bin/env bash
# Starts the service with its stand-ins: SQL Server (SQLite file data/max.db) and S3 (data/s3).
set -euo pipefail
cd "$(dirname "$0")"
SQL_PORT=${SQL_PORT:-14330}
S3_PORT=${S3_PORT:-9000}
dotnet build src/ralsaRa.csproj -nologo -v q
python3 stubs/sqlserver/tdsserver.py --port "$SQL_PORT" --db data/max.db &
python3 stubs/s3/s3server.py --port "$S3_PORT" --dir data/s3 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
sleep 1
SqlServer="127.0.0.1,$SQL_PORT" AWS_ENDPOINT_URL_S3="http://127.0.0.1:$S3_PORT" mono src/bin/Debug/net48/ralsaRa.exe

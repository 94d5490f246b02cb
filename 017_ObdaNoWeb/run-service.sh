#!/usr/bin/env bash
# Starts the server eWeb in Service mode on loopback: brings up MariaDB (scripts/db.sh starts it if needed, loads the
# schema into an empty database and exports ConnectionStrings__Default), then runs the program.
# PORT (default 5080) and DB_NAME (default obdano) may be set; further arguments go to the program.
set -euo pipefail
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
PORT=${PORT:-5080}
source "$ROOT/scripts/db.sh"
cd "$ROOT"
exec dotnet run --project 017_ObdaNoWeb/src/eWeb.csproj -- Service --urls "http://127.0.0.1:$PORT" "$@"

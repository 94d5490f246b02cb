#!/usr/bin/env bash
# Starts the server eWeb in Service mode on loopback: brings up MariaDB (scripts/db.sh starts it if needed, loads the
# schema into an empty database and exports ConnectionStrings__Default), then runs the program.
# PORT (default 5080) and DB_NAME (default obdano) may be set; further arguments go to the program.
# Development by default: from a build output (not a publish folder) only then are the Blazor pages' static assets
# (_framework/blazor.web.js, _content/Masa.Blazor/*, css/*) served; the API and /ServerHub work in either.
set -euo pipefail
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
PORT=${PORT:-5080}
export ASPNETCORE_ENVIRONMENT=${ASPNETCORE_ENVIRONMENT:-Development}
source "$ROOT/scripts/db.sh"
cd "$ROOT"
exec dotnet run --project ObdaNo.Web/src/eWeb.csproj -- Service --urls "http://127.0.0.1:$PORT" "$@"

#!/usr/bin/env bash
# Brings up MariaDB for the server and the tests: installs it if missing, creates a data folder with
# lower_case_table_names=1 (the code mixes `RoomType` and `roomtype`), listens on 127.0.0.1:$DB_PORT,
# creates the utf8mb4 database and loads the schema into it when it is empty.
# Prints the connection string; `source scripts/db.sh` also exports ConnectionStrings__Default.
set -euo pipefail
DB_PORT=${DB_PORT:-3366}
DB_NAME=${DB_NAME:-obdano}
DB_DIR=${DB_DIR:-/tmp/obdano-mariadb}
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
SCHEMA="$ROOT/ObdaNo.Infrastructure.SqlSugar/Sql/schema.sql"

if ! command -v mariadbd >/dev/null && ! command -v mysqld >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mariadb-client >/dev/null
fi
SOCK="$DB_DIR/mysqld.sock"
# --no-defaults: a MYSQL_HOME/my.cnf meant for the backup tools ([client] host=127.0.0.1) would send root over TCP.
cli() { mariadb --no-defaults --protocol=socket -S "$SOCK" -uroot "$@"; }

if ! cli -e "select 1" >/dev/null 2>&1; then
  mkdir -p "$DB_DIR"
  cat > "$DB_DIR/my.cnf" <<CNF
[mysqld]
datadir=$DB_DIR/data
socket=$SOCK
port=$DB_PORT
bind-address=127.0.0.1
lower_case_table_names=1
character-set-server=utf8mb4
collation-server=utf8mb4_general_ci
log-error=$DB_DIR/error.log
pid-file=$DB_DIR/mysqld.pid
CNF
  if [ ! -d "$DB_DIR/data/mysql" ]; then
    mariadb-install-db --defaults-file="$DB_DIR/my.cnf" --user=root --auth-root-authentication-method=socket >/dev/null
  fi
  (mariadbd --defaults-file="$DB_DIR/my.cnf" --user=root >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do cli -e "select 1" >/dev/null 2>&1 && break; sleep 1; done
fi

cli -e "CREATE DATABASE IF NOT EXISTS \`$DB_NAME\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'obdano'@'127.0.0.1' IDENTIFIED BY 'obdano';
CREATE USER IF NOT EXISTS 'obdano'@'localhost' IDENTIFIED BY 'obdano';
GRANT ALL PRIVILEGES ON *.* TO 'obdano'@'127.0.0.1' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO 'obdano'@'localhost' WITH GRANT OPTION;"
if [ -f "$SCHEMA" ] && [ "$(cli -N -e "select count(*) from information_schema.tables where table_schema='$DB_NAME'")" = "0" ]; then
  cli "$DB_NAME" < "$SCHEMA"
fi
# Database, user and password stand 2nd to 4th: the backup code reads them by position.
export ConnectionStrings__Default="Server=127.0.0.1;Database=$DB_NAME;Uid=obdano;Pwd=obdano;Port=$DB_PORT;AllowUserVariables=true;"
echo "$ConnectionStrings__Default"

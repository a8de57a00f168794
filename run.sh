#!/usr/bin/env bash
# Back end: ./run.sh test  - database, then the test suite
#           ./run.sh start - database, build, fastcgi-mono-server4 behind nginx on 127.0.0.1:8080
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/.run
SOCK=$RUN/mysqld.sock
mkdir -p "$RUN"

need() {
  local missing=() p
  for p in "$@"; do dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p"); done
  if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
  fi
}

sql() { mysql --socket="$SOCK" -uroot "$@"; }

# MariaDB on 127.0.0.1:3306 with its own data directory; $1 is the database to make,
# $2 "fresh" drops it first, otherwise the schema is loaded only into a new database.
database() {
  if ! mysqladmin --socket="$SOCK" -uroot ping >/dev/null 2>&1; then
    if [ ! -d "$RUN/mysql/mysql" ]; then
      mariadb-install-db --user=root --datadir="$RUN/mysql" --auth-root-authentication-method=normal >/dev/null
    fi
    mysqld --user=root --datadir="$RUN/mysql" --socket="$SOCK" --pid-file="$RUN/mysqld.pid" \
      --bind-address=127.0.0.1 --port=3306 --lower-case-table-names=1 --skip-log-bin \
      >"$RUN/mysqld.log" 2>&1 &
    for _ in $(seq 60); do mysqladmin --socket="$SOCK" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
  fi
  [ "${2:-}" = fresh ] && sql -e "DROP DATABASE IF EXISTS $1"
  if [ -z "$(sql -N -e "SHOW DATABASES LIKE '$1'")" ]; then
    sql -e "CREATE DATABASE $1 CHARACTER SET utf8mb4"
    sql "$1" < src/App_Data/schema.sql
  fi
  sql -e "CREATE USER IF NOT EXISTS 'pelnolio'@'%' IDENTIFIED BY 'pelnolio';
          CREATE USER IF NOT EXISTS 'pelnolio'@'localhost' IDENTIFIED BY 'pelnolio';
          GRANT ALL ON $1.* TO 'pelnolio'@'%'; GRANT ALL ON $1.* TO 'pelnolio'@'localhost';"
}

case "${1:-}" in
  test)
    need mono-complete mariadb-server
    database pelnolio_test fresh
    dotnet test tests/Backend.Tests
    ;;
  start)
    need mono-complete mariadb-server mono-fastcgi-server4 nginx-light
    database pelnolio
    dotnet build src/pelnoLio.csproj
    fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &
    trap 'kill $! 2>/dev/null' EXIT
    mkdir -p "$RUN/nginx"
    echo "Back end on http://127.0.0.1:8080 (Ctrl-C stops it)"
    nginx -p "$RUN/nginx/" -c "$ROOT/nginx.conf" -g 'daemon off;'
    ;;
  *)
    echo "usage: $0 test|start" >&2
    exit 2
    ;;
esac

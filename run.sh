#!/usr/bin/env bash
# Sets up this machine for LMSWcfServices: installs Mono, Redis and MariaDB where they are
# missing, starts Redis and MariaDB on 127.0.0.1 unless they already answer there, and loads the
# schema. Then "test" builds and runs the tests, and "start" builds and starts the service.
# Ports and the database login are read from src/App.config.
set -euo pipefail
cd "$(dirname "$0")"

config=src/App.config
redis_port=$(grep -o 'key="ElvanexResultRedisServer" value="[^"]*' "$config" | sed 's/.*://')
connection=$(grep -o 'connectionString="[^"]*' "$config" | sed 's/^connectionString="//')
part() { tr ';' '\n' <<<"$connection" | sed -n "s/^$1=//p"; }
db_port=$(part Port)
db_user=$(part 'User ID')
db_password=$(part Password)
data=${LMS_DATA_DIR:-/tmp/lmswcfservices-mariadb}
socket=$data/mariadb.sock

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v redis-server >/dev/null || missing+=(redis-server)
command -v mariadbd >/dev/null || missing+=(mariadb-server)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

if ! redis-cli -h 127.0.0.1 -p "$redis_port" ping >/dev/null 2>&1; then
    redis-server --bind 127.0.0.1 --port "$redis_port" --save '' --appendonly no --daemonize yes
fi

if ! mariadb-admin --protocol=tcp -h 127.0.0.1 -P "$db_port" ping >/dev/null 2>&1; then
    [ -d "$data/mysql" ] || mariadb-install-db --user=root --datadir="$data" >/dev/null
    mariadbd --user=root --datadir="$data" --port="$db_port" --bind-address=127.0.0.1 \
        --socket="$socket" >"$data.log" 2>&1 &
    for _ in $(seq 60); do
        mariadb-admin --protocol=tcp -h 127.0.0.1 -P "$db_port" ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb --socket="$socket" -u root <src/DataRespository/Elvanex.sql
mariadb --socket="$socket" -u root <<SQL
CREATE USER IF NOT EXISTS '$db_user'@'localhost' IDENTIFIED BY '$db_password';
CREATE USER IF NOT EXISTS '$db_user'@'127.0.0.1' IDENTIFIED BY '$db_password';
GRANT ALL ON Elvanex.* TO '$db_user'@'localhost';
GRANT ALL ON Elvanex.* TO '$db_user'@'127.0.0.1';
SQL

case "${1:-}" in
    test)
        dotnet test tests/LMSWcfServices.Tests ;;
    start)
        dotnet build src -c Release
        exec mono src/bin/Release/net48/LMSWcfServices.exe ;;
    *)
        echo "usage: $0 test|start" >&2
        exit 2 ;;
esac

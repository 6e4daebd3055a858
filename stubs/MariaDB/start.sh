#!/usr/bin/env bash
# Stand-in for GarvoLin's SQL Server: starts MariaDB (from Debian's mariadb-server) on
# 127.0.0.1:3307 with its data under .mariadb/ at the repository's root (not a system service),
# creates the database "garvolin" and its user, and loads garvolin.sql, then each area's file
# (NN_*.sql, in their order) and dados.sql. Running it again reuses the running server and loads
# the files again.
set -euo pipefail
aqui=$(cd "$(dirname "$0")" && pwd)
raiz=$(cd "$aqui/../.." && pwd)
dir=${GARVOLIN_DB_DIR:-$raiz/.mariadb}
porta=${GARVOLIN_DB_PORT:-3307}
sock="$dir/mariadb.sock"
cliente=(mariadb --no-defaults --protocol=socket --socket="$sock" -uroot)

mkdir -p "$dir"
if ! mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1; then
    if [ ! -d "$dir/data/mysql" ]; then
        mariadb-install-db --no-defaults --datadir="$dir/data" --user="$(id -un)" \
            --auth-root-authentication-method=socket >"$dir/install.log" 2>&1
    fi
    mariadbd --no-defaults --datadir="$dir/data" --socket="$sock" --pid-file="$dir/mariadb.pid" \
        --bind-address=127.0.0.1 --port="$porta" --user="$(id -un)" --skip-log-bin \
        >"$dir/mariadb.log" 2>&1 &
    servidor=$!
    for _ in $(seq 60); do
        mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1 && break
        kill -0 "$servidor" 2>/dev/null || { tail -3 "$dir/mariadb.log" >&2; exit 1; }
        sleep 1
    done
fi

"${cliente[@]}" <<'SQL'
CREATE DATABASE IF NOT EXISTS garvolin CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'garvolin'@'127.0.0.1' IDENTIFIED BY 'garvolin';
GRANT ALL ON garvolin.* TO 'garvolin'@'127.0.0.1';
GRANT SELECT ON mysql.proc TO 'garvolin'@'127.0.0.1';
SQL
for arquivo in "$aqui/garvolin.sql" "$aqui"/[0-9][0-9]_*.sql "$aqui/dados.sql"; do
    [ -e "$arquivo" ] && "${cliente[@]}" garvolin <"$arquivo"
done
echo "MariaDB: 127.0.0.1:$porta, database garvolin"

#!/usr/bin/env bash
# Starts the database side, where not already running; safe to run again (./test.sh and ./start.sh
# call it, as root):
#   1. MariaDB (Debian mariadb-server, installed when missing) with its own data folder .run/mariadb,
#      lower_case_table_names=1, socket .run/mariadb.sock and TCP 127.0.0.1:3306 (CAP_MARIADB_PORT);
#   2. the databases ecapdb and master, the logins capuser/cap@123 and sa/secret (the given library
#      backup code connects as sa);
#   3. db/schema.sql, db/procedures/*.sql and db/seed.sql into ecapdb, db/master.sql into master
#      (with the mysql client, so files may use DELIMITER; they are written to be loaded again);
#   4. the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:1433 (CAP_TDS_PORT), log .run/tds.log.
#      It is rebuilt every time and restarted when its build changed.
set -euo pipefail
cd "$(dirname "$0")/.."
top=$PWD
run=$top/.run
mkdir -p "$run"
sock=$run/mariadb.sock
dbport=${CAP_MARIADB_PORT:-3306}
tdsport=${CAP_TDS_PORT:-1433}
PATH=$PATH:/usr/sbin:/sbin

# --- 1. MariaDB -------------------------------------------------------------------------------
if ! command -v mariadbd >/dev/null 2>&1 || ! command -v mysql >/dev/null 2>&1; then
    # another apt run (a machine's first-boot install) may hold the lock: wait for it
    apt-get -o DPkg::Lock::Timeout=900 update -qq
    DEBIAN_FRONTEND=noninteractive apt-get -o DPkg::Lock::Timeout=900 install -y -qq mariadb-server >/dev/null
fi

sql() { mysql --socket="$sock" -uroot "$@"; }

if ! mysqladmin --socket="$sock" -uroot ping >/dev/null 2>&1; then
    if [ ! -d "$run/mariadb/mysql" ]; then
        rm -rf "$run/mariadb"
        mariadb-install-db --no-defaults --user=root --datadir="$run/mariadb" \
            --auth-root-authentication-method=socket > "$run/mariadb-install.log" 2>&1
    fi
    setsid nohup mariadbd --no-defaults --user=root --datadir="$run/mariadb" --socket="$sock" \
        --pid-file="$run/mariadb.pid" --log-error="$run/mariadb.err" \
        --port="$dbport" --bind-address=127.0.0.1 --lower-case-table-names=1 \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
        --max-connections=500 --log-bin-trust-function-creators=1 > /dev/null 2>&1 < /dev/null &
    for _ in $(seq 60); do
        mysqladmin --socket="$sock" -uroot ping >/dev/null 2>&1 && break
        sleep 0.5
    done
    mysqladmin --socket="$sock" -uroot ping >/dev/null 2>&1 || { echo "MariaDB did not start; see $run/mariadb.err" >&2; exit 1; }
fi

# --- 2. databases and logins ------------------------------------------------------------------
# (MariaDB's anonymous accounts would shadow user@'%' logins from localhost)
sql -N -e "SELECT CONCAT('DROP USER \`\`@\`', Host, '\`;') FROM mysql.user WHERE User = ''" | sql
sql <<'SQL'
CREATE DATABASE IF NOT EXISTS ecapdb CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE DATABASE IF NOT EXISTS master CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'capuser'@'localhost' IDENTIFIED BY 'cap@123';
CREATE USER IF NOT EXISTS 'capuser'@'%' IDENTIFIED BY 'cap@123';
ALTER USER 'capuser'@'localhost' IDENTIFIED BY 'cap@123';
ALTER USER 'capuser'@'%' IDENTIFIED BY 'cap@123';
GRANT ALL PRIVILEGES ON ecapdb.* TO 'capuser'@'localhost';
GRANT ALL PRIVILEGES ON ecapdb.* TO 'capuser'@'%';
GRANT ALL PRIVILEGES ON master.* TO 'capuser'@'localhost';
GRANT ALL PRIVILEGES ON master.* TO 'capuser'@'%';
CREATE USER IF NOT EXISTS 'sa'@'localhost' IDENTIFIED BY 'secret';
CREATE USER IF NOT EXISTS 'sa'@'%' IDENTIFIED BY 'secret';
ALTER USER 'sa'@'localhost' IDENTIFIED BY 'secret';
ALTER USER 'sa'@'%' IDENTIFIED BY 'secret';
GRANT ALL PRIVILEGES ON *.* TO 'sa'@'localhost' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO 'sa'@'%' WITH GRANT OPTION;
FLUSH PRIVILEGES;
SQL

# --- 3. load db/ ------------------------------------------------------------------------------
load() {   # database file
    if ! sql --default-character-set=utf8mb4 "$1" < "$2"; then
        echo "loading $2 into $1 failed" >&2
        exit 1
    fi
}
[ -f db/schema.sql ] && load ecapdb db/schema.sql
for f in db/procedures/*.sql; do
    [ -f "$f" ] && load ecapdb "$f"
done
[ -f db/seed.sql ] && load ecapdb db/seed.sql
[ -f db/master.sql ] && load master db/master.sql

# --- 4. the SQL Server stand-in ---------------------------------------------------------------
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q > "$run/tds-build.log" 2>&1 \
    || { cat "$run/tds-build.log" >&2; exit 1; }
dll=$top/stubs/SqlServer/bin/Release/net10.0/CapSqlServerStub.dll
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$tdsport") 2>/dev/null; }
if listening && [ -f "$run/tds.pid" ] && [ "$dll" -nt "$run/tds.pid" ]; then
    kill "$(cat "$run/tds.pid")" 2>/dev/null || true    # our own stand-in, built again since
    for _ in $(seq 20); do listening || break; sleep 0.25; done
fi
if ! listening; then
    CAP_MARIADB_SOCKET=$sock CAP_TDS_PORT=$tdsport setsid nohup dotnet "$dll" >> "$run/tds.log" 2>&1 < /dev/null &
    echo $! > "$run/tds.pid"
    for _ in $(seq 60); do listening && break; sleep 0.5; done
    listening || { echo "the SQL Server stand-in did not start; see $run/tds.log" >&2; exit 1; }
fi
echo "MariaDB: $sock (127.0.0.1:$dbport); SQL Server stand-in: 127.0.0.1:$tdsport"

#!/usr/bin/env bash
# Starts Debian's PostgreSQL (installing it if missing), creates the game's role and database and
# loads the schema. Safe to run again.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
sudo=""; [ "$(id -u)" = 0 ] || sudo="sudo"

if ! command -v pg_lsclusters >/dev/null; then
  $sudo env DEBIAN_FRONTEND=noninteractive apt-get update -qq
  $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
if [ -z "$(pg_lsclusters -h)" ]; then
  $sudo pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -1)" main >/dev/null
fi
read -r version cluster port status _ datadir _ < <(pg_lsclusters -h | head -1)
if [ "$status" != online ]; then
  # The cluster is down, so a socket lock naming its data directory was left by a server that is
  # gone (say, a machine restored from a snapshot); its process id may now belong to another
  # program, and the server would refuse to start over it.
  lock="/var/run/postgresql/.s.PGSQL.$port.lock"
  [ "$(sed -n 2p "$lock" 2>/dev/null)" = "$datadir" ] && $sudo rm -f "$lock"
  $sudo pg_ctlcluster "$version" "$cluster" start
fi

as_postgres() { $sudo runuser -u postgres -- "$@"; }
as_postgres psql -qtAc "SELECT 1 FROM pg_roles WHERE rolname = 'game'" | grep -q 1 \
  || as_postgres psql -qc "CREATE ROLE game LOGIN PASSWORD 'game'"
as_postgres psql -qtAc "SELECT 1 FROM pg_database WHERE datname = 'zombiegame'" | grep -q 1 \
  || as_postgres createdb -O game zombiegame
PGOPTIONS="-c client_min_messages=warning" PGPASSWORD=game psql -h localhost -U game -d zombiegame -q -v ON_ERROR_STOP=1 -f "$root/src/CalviVex/Models/schema.sql"
echo "PostgreSQL ready: database zombiegame on localhost"

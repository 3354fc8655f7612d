#!/usr/bin/env bash
# Stand-in for the program's database server: starts this machine's PostgreSQL (installing
# Debian's postgresql where it is missing), with a login role for the current user and a database
# datascripter, reached through the local socket. Running it again does no harm.
set -e
if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update && apt-get install -y postgresql
fi
# A socket lock left by a server that no longer answers (say, from an image) would stop the start.
pg_isready -q || rm -f /var/run/postgresql/.s.PGSQL.*
service postgresql start
user=$(id -un)
# exists CATALOG COLUMN VALUE: whether the catalog has a row whose column holds the value.
exists() { su postgres -c "psql -tA -v value='$3'" <<< "SELECT 1 FROM $1 WHERE $2 = :'value'" | grep -q 1; }
exists pg_roles rolname "$user" || su postgres -c "createuser --superuser $user"
exists pg_database datname datascripter || su postgres -c "createdb --owner $user datascripter"

#!/usr/bin/env bash
# Readies this machine for EETCli and its tests: Mono, PostgreSQL with a new database `eet` made
# from src/Database/schema.sql, and the test certificate in the current user's Mono store.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! command -v certmgr >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
sql() { su postgres -c "psql -qtAX -v ON_ERROR_STOP=1 $*"; }
[ "$(sql "-c \"SELECT 1 FROM pg_roles WHERE rolname = 'eet'\"")" = 1 ] || sql "-c \"CREATE ROLE eet LOGIN PASSWORD 'eet'\""
sql "-c 'DROP DATABASE IF EXISTS eet'"
sql "-c 'CREATE DATABASE eet OWNER eet'"
PGPASSWORD=eet psql -qX -v ON_ERROR_STOP=1 -h localhost -U eet -d eet -f src/Database/schema.sql

# A test CA named like the tax authority's playground CA, issuing the taxpayer's certificate.
if ! certmgr -list -c My | grep "EET CA 1 Playground" >/dev/null; then
    dir=$(mktemp -d)
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=EET CA 1 Playground" -keyout "$dir/ca.key" -out "$dir/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=CZ00000019" -keyout "$dir/cz.key" -out "$dir/cz.csr" 2>/dev/null
    openssl x509 -req -days 3650 -in "$dir/cz.csr" -CA "$dir/ca.crt" -CAkey "$dir/ca.key" -CAcreateserial -out "$dir/cz.crt" 2>/dev/null
    openssl pkcs12 -export -in "$dir/cz.crt" -inkey "$dir/cz.key" -passout pass:eet \
        -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out "$dir/cz.p12"
    certmgr -add -c -p eet My "$dir/cz.p12" >/dev/null
    rm -rf "$dir"
fi

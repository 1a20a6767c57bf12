#!/usr/bin/env bash
# Builds, sets up and serves the site with the stand-ins of stubs/.
#   ./run.sh start   build, make the keys, start PostgreSQL, the switch stand-in, fastcgi-mono-server4 and nginx
#   ./run.sh test    start, run the tests against the started site, stop
#   ./run.sh stop    stop what start started (PostgreSQL stays up)
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD SITE=$PWD/src RUN=$PWD/.run
PORT=${PORT:-8080} FCGI_PORT=${FCGI_PORT:-9000} SWITCH_PORT=8091
DB=reqresp DB_USER=reqresp DB_PASSWORD=${DB_PASSWORD:-reqresp-local}
export MONO_IOMAP=all

stop() {
  [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
  for name in fastcgi switch; do
    [ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
    rm -f "$RUN/$name.pid"
  done
}

keys() {
  mkdir -p "$SITE/Keys"; cd "$SITE/Keys"
  for party in bank switch; do
    [ -f $party.pfx ] && continue
    openssl req -x509 -newkey rsa:2048 -nodes -keyout $party.key -out $party.pem -days 3650 -subj "/CN=$party" 2>/dev/null
    openssl x509 -in $party.pem -outform der -out $party.cer
    openssl pkcs12 -export -inkey $party.key -in $party.pem -out $party.pfx -passout pass: \
      -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1  # the ciphers Mono reads
  done
  cd "$ROOT"
}

database() {
  [ -n "$(pg_lsclusters -h)" ] || pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -n 1)" main
  cluster=$(pg_lsclusters -h | head -n 1 | awk '{print $1, $2}')
  pg_ctlcluster $cluster start 2>/dev/null || true
  until pg_isready -q -h 127.0.0.1; do sleep 1; done
  psql_admin() { su postgres -c "psql -qtA -v ON_ERROR_STOP=1 $*"; }
  [ -n "$(psql_admin "-c \"SELECT 1 FROM pg_roles WHERE rolname = '$DB_USER'\"")" ] ||
    psql_admin "-c \"CREATE ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'\""
  [ -n "$(psql_admin "-c \"SELECT 1 FROM pg_database WHERE datname = '$DB'\"")" ] ||
    psql_admin "-c \"CREATE DATABASE $DB OWNER $DB_USER\""
  PGPASSWORD=$DB_PASSWORD PGOPTIONS=--client-min-messages=warning psql -q -h 127.0.0.1 -U $DB_USER -d $DB -v ON_ERROR_STOP=1 -f stubs/db.sql
  # The connection file that CommonDBConnection decrypts with its key and password (stubs/CryptoXML).
  mkdir -p "$SITE/Connection"
  printf '<Connection><Row><Server>127.0.0.1:5432/%s</Server><UserId>%s</UserId><Password>%s</Password></Row></Connection>' \
    $DB $DB_USER "$DB_PASSWORD" |
    openssl enc -aes-256-cbc -out "$SITE/Connection/EncryptedConnection.enc" \
      -K "$(printf %s CRYPTO_KEY_PLACEHOLDER | sha256sum | cut -c1-64)" \
      -iv "$(printf %s CRYPTO_PASSWORD_PLACEHOLDER | md5sum | cut -c1-32)"
}

start() {
  stop
  mkdir -p "$RUN"
  dotnet build src -nologo -v q
  dotnet build stubs/Switch -nologo -v q
  keys
  database
  (cd stubs/Switch && exec mono bin/Debug/net48/Switch.exe $SWITCH_PORT "$SITE/Keys/bank.cer" "$SITE/Keys/switch.pfx" vehicles.txt \
    > "$RUN/switch.log" 2>&1) &
  echo $! > "$RUN/switch.pid"
  # The site's folders in Web.config are taken from this working folder.
  (cd "$SITE" && exec fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1) &
  echo $! > "$RUN/fastcgi.pid"
  sed -e "s|@RUN@|$RUN|g" -e "s|@SITE@|$SITE|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" nginx.conf > "$RUN/nginx.conf"
  nginx -c "$RUN/nginx.conf"
  until curl -s -o /dev/null "http://127.0.0.1:$SWITCH_PORT/"; do sleep 1; done
  until curl -sf -m 120 -o /dev/null "http://127.0.0.1:$PORT/"; do sleep 1; done
  echo "Serving http://127.0.0.1:$PORT/"
}

case "${1:-start}" in
  start) start ;;
  stop) stop ;;
  test)
    start
    trap stop EXIT
    SITE_URL="http://127.0.0.1:$PORT/" dotnet test tests -nologo
    ;;
  *) echo "usage: $0 start|test|stop" >&2; exit 2 ;;
esac

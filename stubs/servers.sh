#!/usr/bin/env bash
# Starts and stops the stand-in servers, on 127.0.0.1 only:
#   Cosmos DB    @vercel/cosmosdb-server, HTTPS with its own certificate (default port 8081, data in memory)
#   blob storage azurite (blob service), path-style, well-known dev account (default port 10000)
#   gateway      stubs/Server, the stand-in for the app's REST gateway (default port 5080)
# A taken port moves up to the next free one. Needs `npm ci --prefix stubs` first.
#
#   stubs/servers.sh start <datadir>   start all three, wait until each answers, write the state file
#   stubs/servers.sh stop              stop the ones the state file names
#   stubs/servers.sh env               print the state file
#   stubs/servers.sh test              install, start, run the test suite against them, stop (the README's test command)
# State file (KEY=value lines, sourceable): $MELVENEX_SERVERS_STATE, default ${TMPDIR:-/tmp}/melvenex-servers.env
set -euo pipefail
STUBS="$(cd "$(dirname "$0")" && pwd)"
STATE="${MELVENEX_SERVERS_STATE:-${TMPDIR:-/tmp}/melvenex-servers.env}"
HOST=127.0.0.1

taken() { (exec 3<>"/dev/tcp/$HOST/$1") 2>/dev/null; }
free_port() { local p=$1; while taken "$p"; do p=$((p + 1)); done; echo "$p"; }

# wait_for NAME PID URL: until URL gives any HTTP answer (60 s at most).
wait_for() {
  local i
  for i in $(seq 1 120); do
    if ! kill -0 "$2" 2>/dev/null; then echo "$1 exited; see its log" >&2; return 1; fi
    [ "$(curl -sk -o /dev/null -w '%{http_code}' "$3" || true)" != 000 ] && return 0
    sleep 0.5
  done
  echo "$1 did not answer at $3" >&2; return 1
}

stop() {
  [ -f "$STATE" ] || { echo "no state file $STATE: nothing to stop"; return 0; }
  local name pid i
  for name in GATEWAY_PID AZURITE_PID COSMOS_PID; do
    pid="$(sed -n "s/^$name=//p" "$STATE")"
    [ -n "$pid" ] && kill -0 "$pid" 2>/dev/null || continue
    kill "$pid" 2>/dev/null || true
    for i in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    kill -9 "$pid" 2>/dev/null || true
  done
  rm -f "$STATE"
  echo "stand-in servers stopped"
}

start() {
  local data="${1:?usage: servers.sh start <datadir>}"
  if [ -f "$STATE" ]; then
    local pid
    for pid in $(sed -n 's/^[A-Z]*_PID=//p' "$STATE"); do
      kill -0 "$pid" 2>/dev/null && { echo "already started ($STATE); run stop first" >&2; return 1; }
    done
    rm -f "$STATE"
  fi
  [ -d "$STUBS/node_modules/azurite" ] || { echo "run: npm ci --prefix stubs" >&2; return 1; }
  mkdir -p "$data/logs" "$data/azurite" "$data/gateway"
  data="$(cd "$data" && pwd)"

  dotnet build "$STUBS/Server/Server.csproj" -c Release --nologo -v q -o "$data/gateway-bin" >"$data/logs/gateway-build.log" 2>&1 \
    || { cat "$data/logs/gateway-build.log" >&2; return 1; }

  local cport bport gport
  cport="$(free_port "${MELVENEX_COSMOS_PORT:-8081}")"
  node "$STUBS/cosmos-server.js" "$cport" \
    >"$data/logs/cosmos.log" 2>&1 &
  local cpid=$!
  bport="$(free_port "${MELVENEX_BLOB_PORT:-10000}")"
  [ "$bport" = "$cport" ] && bport="$(free_port $((cport + 1)))"
  node "$STUBS/node_modules/azurite/dist/src/blob/main.js" --blobHost "$HOST" --blobPort "$bport" \
    --location "$data/azurite" --loose --skipApiVersionCheck --disableTelemetry --silent \
    >"$data/logs/azurite.log" 2>&1 &
  local bpid=$!
  cat >"$STATE" <<EOF
DATA_DIR=$data
COSMOS_PID=$cpid
AZURITE_PID=$bpid
EOF
  wait_for cosmosdb-server "$cpid" "https://$HOST:$cport/" || { stop; return 1; }
  wait_for azurite "$bpid" "http://$HOST:$bport/devstoreaccount1?comp=list" || { stop; return 1; }

  gport="$(free_port "${MELVENEX_GATEWAY_PORT:-5080}")"
  dotnet "$data/gateway-bin/MelveNex.StandIn.Server.dll" --port "$gport" --data "$data/gateway" \
    --blob "http://$HOST:$bport/devstoreaccount1" >"$data/logs/gateway.log" 2>&1 &
  local gpid=$!
  echo "GATEWAY_PID=$gpid" >>"$STATE"
  wait_for gateway "$gpid" "http://$HOST:$gport/" || { stop; return 1; }

  cat >>"$STATE" <<EOF
GATEWAY_URL=http://$HOST:$gport/
GEOMODEL_COMPUTE_URL=http://$HOST:$gport/gempy/compute
UNITY_SERVICES_URL=http://$HOST:$gport/unity-services/
MULTIPLAY_URL=http://$HOST:$gport/multiplay/
COSMOS_ENDPOINT=https://$HOST:$cport/
COSMOS_KEY=C2y6yDjf5/R+ob0N8A7Cgv30VRDJIWEHLM+4QDU5DE2nQ9nDuVTqobD4b8mGGyPMbIZnqyMsEcaGQy67XIw/Jw==
BLOB_ENDPOINT=http://$HOST:$bport/devstoreaccount1
BLOB_ACCOUNT=devstoreaccount1
BLOB_KEY=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==
EOF
  cp "$STATE" "$data/servers.env"
  echo "stand-in servers started (state in $STATE):"
  grep -E '_(URL|ENDPOINT)=' "$STATE"
}

run_tests() {
  [ -d "$STUBS/node_modules" ] || npm ci --prefix "$STUBS" --no-audit --no-fund --loglevel=error
  STATE="$(mktemp -d)/servers.env"
  export MELVENEX_SERVERS_STATE="$STATE"
  trap stop EXIT
  start "$(dirname "$STATE")/data"
  local tests="$STUBS/../tests/MelveNex.Tests/MelveNex.Tests.csproj" area failed=0
  dotnet build "$tests"
  # One process per area: the program keeps its state in statics, so each area starts it afresh.
  for area in Core UI Start Client Modules Collaboration XR UIJobs API DeepLinks SettingsJobs Controls Views Scene Platforms SpacesJobs SyncJobs ContentJobs SpacesJobsStart SceneUberTests AccountJobs2 QuitJob; do
    dotnet test "$tests" --no-build --filter "FullyQualifiedName~MelveNex.Tests.$area." --blame-hang-timeout 5m || failed=1
  done
  return $failed
}

case "${1:-}" in
  start) start "${2:-}" ;;
  test) run_tests ;;
  stop) stop ;;
  env) cat "$STATE" ;;
  *) echo "usage: $0 start <datadir> | stop | env | test" >&2; exit 2 ;;
esac

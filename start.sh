#!/usr/bin/env bash
# Builds if needed, creates the database if missing, and serves Esnek/web on 127.0.0.1:${PORT:-8080}.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
WEB=$ROOT/Esnek/web
PORT=${PORT:-8080}
FCGI_PORT=$((PORT + 1000))
RUN=$ROOT/.run/$PORT
export MONO_IOMAP=all

if [ ! -f "$WEB/bin/Esnek.dll" ] || [ -n "$(find . -name '*.cs' -not -path '*/obj/*' -not -path './tests/*' -newer "$WEB/bin/Esnek.dll" -print -quit)" ]; then
  dotnet build Esnek.sln -nodeReuse:false -p:UseSharedCompilation=false
  touch "$WEB/bin/Esnek.dll"
fi
if [ ! -f "$WEB/App_Data/Esnek.db" ]; then
  cat "$WEB/App_Data/schema.sql" "$WEB/App_Data/seed.sql" | sqlite3 "$WEB/App_Data/Esnek.db"
fi

mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
  access_log $RUN/access.log;
  client_body_temp_path $RUN/client_body;
  proxy_temp_path $RUN/proxy;
  fastcgi_temp_path $RUN/fastcgi;
  uwsgi_temp_path $RUN/uwsgi;
  scgi_temp_path $RUN/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $WEB;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT &
FCGI=$!
nginx -p "$RUN" -c "$RUN/nginx.conf" &
NGINX=$!
trap 'kill $NGINX $FCGI 2>/dev/null; wait' EXIT
trap 'exit 0' TERM INT
echo "Esnek on http://127.0.0.1:$PORT/"
wait -n

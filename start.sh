#!/bin/sh
# Builds if needed and serves the InputAndCalendar site (and the tests' pages under /tests) on http://127.0.0.1:8087/
set -e
cd "$(dirname "$0")"
PATH="$PATH:/usr/sbin"
[ -f 003_InputAndCalendar/bin/InputAndCalendar.dll ] || dotnet build 003_InputAndCalendar/InputAndCalendar.csproj
mkdir -p .run/tmp
apps="/:$PWD/003_InputAndCalendar"
[ -d tests/site/bin ] && apps="$apps,/tests:$PWD/tests/site"
nohup fastcgi-mono-server4 --applications="$apps" --socket=tcp:127.0.0.1:9087 > .run/fastcgi.log 2>&1 &
echo $! > .run/fastcgi.pid
nginx -p "$PWD/.run/" -c "$PWD/nginx.conf"
echo "serving http://127.0.0.1:8087/Default.aspx"

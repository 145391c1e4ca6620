#!/bin/sh
# Stops what start.sh started.
cd "$(dirname "$0")"
PATH="$PATH:/usr/sbin"
[ -f .run/nginx.pid ] && nginx -p "$PWD/.run/" -c "$PWD/nginx.conf" -s stop
[ -f .run/fastcgi.pid ] && kill "$(cat .run/fastcgi.pid)" && rm .run/fastcgi.pid
exit 0

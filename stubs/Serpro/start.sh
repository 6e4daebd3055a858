#!/usr/bin/env bash
# Starts the HTTP stand-in of the folder it is called from, in the background: stubs/Serpro/start.sh
# runs serpro.py on 127.0.0.1:8780 (or SERPRO_PORTA), stubs/SendGrid/start.sh (a link to this file)
# runs sendgrid.py on 127.0.0.1:8781 (or SENDGRID_PORTA). Its log goes to .serpro/ or .sendgrid/
# at the repository's root (the SendGrid outbox is .sendgrid/outbox/). Running it again reuses the
# server that answers on that port. Prints the pid of a server it started on stdout (nothing when
# it reuses one), so that tests/run.sh can stop it; the address goes to stderr.
set -euo pipefail
aqui=$(cd "$(dirname "$0")" && pwd)
nome=$(basename "$aqui")
py=${nome,,}
dir=$(cd "$aqui/../.." && pwd)/.$py
if [ "$py" = serpro ]; then porta=${SERPRO_PORTA:-8780}; else porta=${SENDGRID_PORTA:-8781}; fi
responde() { (exec 3<>"/dev/tcp/127.0.0.1/$porta") 2>/dev/null; }
if ! responde; then
    mkdir -p "$dir"
    python3 "$aqui/$py.py" "$porta" >"$dir/$py.log" 2>&1 &
    servidor=$!
    until responde; do
        kill -0 "$servidor" 2>/dev/null || { tail -3 "$dir/$py.log" >&2; exit 1; }
        sleep 0.1
    done
    echo "$servidor"
fi
echo "$nome: http://127.0.0.1:$porta/" >&2

#!/usr/bin/env bash
# Starts the Serpro stand-in (serpro.py) in the background on 127.0.0.1:8780 (or SERPRO_PORTA),
# its log in .serpro/ at the repository's root. Running it again reuses the server that answers
# on that port. Prints the pid of a server it started on stdout (nothing when it reuses one), so
# that tests/run.sh can stop it; the address goes to stderr.
set -euo pipefail
aqui=$(cd "$(dirname "$0")" && pwd)
dir=$(cd "$aqui/../.." && pwd)/.serpro
porta=${SERPRO_PORTA:-8780}
responde() { (exec 3<>"/dev/tcp/127.0.0.1/$porta") 2>/dev/null; }
if ! responde; then
    mkdir -p "$dir"
    python3 "$aqui/serpro.py" "$porta" >"$dir/serpro.log" 2>&1 &
    servidor=$!
    until responde; do
        kill -0 "$servidor" 2>/dev/null || { tail -3 "$dir/serpro.log" >&2; exit 1; }
        sleep 0.1
    done
    echo "$servidor"
fi
echo "Serpro: http://127.0.0.1:$porta/" >&2

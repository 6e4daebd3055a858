#!/usr/bin/env bash
# Builds everything, starts the database stand-in and the HTTP stand-ins (Serpro, SendGrid) and
# runs the tests under Xvfb and Mono; stops the HTTP stand-ins it started.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build GarvoLin.slnx -nologo -v quiet -clp:ErrorsOnly
bash stubs/MariaDB/start.sh
http="$(bash stubs/Serpro/start.sh) $(bash stubs/SendGrid/start.sh)"
trap 'kill $http 2>/dev/null' EXIT
pacotes=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$pacotes/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
resultado=$(mktemp)
# The forms need an X display: a private Xvfb on the first free display number.
n=99
while [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
Xvfb ":$n" -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb $http 2>/dev/null' EXIT
for _ in $(seq 50); do [ -S "/tmp/.X11-unix/X$n" ] && break; sleep 0.2; done
status=0
DISPLAY=":$n" mono "$runner" tests/GarvoLin.Tests/bin/Debug/net48/GarvoLin.Tests.dll -noshadow -xml "$resultado" || status=$?
python3 - "$resultado" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors'))} failed, {a.get('skipped')} skipped")
PY
exit $status

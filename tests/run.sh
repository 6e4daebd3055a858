#!/usr/bin/env bash
# Builds everything, starts the database stand-in and runs the tests under Xvfb and Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build GarvoLin.slnx -nologo -v quiet -clp:ErrorsOnly
bash stubs/MariaDB/start.sh
pacotes=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$pacotes/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
resultado=$(mktemp)
status=0
xvfb-run -a mono "$runner" tests/GarvoLin.Tests/bin/Debug/net48/GarvoLin.Tests.dll -noshadow -xml "$resultado" || status=$?
python3 - "$resultado" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors'))} failed, {a.get('skipped')} skipped")
PY
exit $status

#!/bin/bash
# Builds everything, then runs all tests under Mono with xunit's console runner.
# As root the tests run as uid 1000 (as root the library skips every HKCU write); HOME (HKCU),
# MONO_REGISTRY_PATH (HKLM) and the stand-ins' root (RALLATO_STUB_ROOT) are fresh folders.
# Last line: "N passed, N failed"; exits non-zero when a test fails.
set -e
cd "$(dirname "$0")/.."
dotnet build Rallato.sln -c Release -nologo -v q -clp:ErrorsOnly
RUNNER=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48
WORK=$(mktemp -d)
trap 'kill $XVFB 2>/dev/null || true; rm -rf "$WORK"' EXIT
mkdir -p "$WORK"/{home,registry,root,cwd}
cp -r tests/Rallato.Tests/bin/Release/net48 "$WORK/bin"
cp "$RUNNER"/* "$WORK/bin/"
chmod -R a+rwX "$WORK"

if [ -z "$DISPLAY" ]; then
    for n in $(seq 90 120); do [ -e /tmp/.X11-unix/X$n ] || break; done
    Xvfb :$n -nolisten tcp >/dev/null 2>&1 & XVFB=$!
    export DISPLAY=:$n
    sleep 1
fi
RUN=(env HOME="$WORK/home" MONO_REGISTRY_PATH="$WORK/registry" RALLATO_STUB_ROOT="$WORK/root" MONO_IOMAP=all DISPLAY="$DISPLAY")
[ "$(id -u)" = 0 ] && RUN=(setpriv --reuid=1000 --regid=1000 --clear-groups "${RUN[@]}")
set +e
(cd "$WORK/cwd" && "${RUN[@]}" mono "$WORK/bin/xunit.console.exe" "$WORK/bin/Rallato.Tests.dll" -noshadow -parallel none -xml "$WORK/results.xml" "$@")
CODE=$?
set -e
python3 - "$WORK/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().findall("assembly")
except Exception:
    a = []
print("%d passed, %d failed" % (sum(int(x.get("passed", 0)) for x in a), sum(int(x.get("failed", 0)) + int(x.get("errors", 0)) for x in a)))
PY
exit $CODE

#!/bin/bash
# Builds and starts CalneVik under Mono (under Xvfb when there is no display), answering WMI from
# WMI_REPOSITORY (default: the sample repository). Pass /min to start it minimized.
set -e
cd "$(dirname "$0")/.."
dotnet build CalneVik/CalneVik.csproj -c Release -nologo -v q -clp:ErrorsOnly >/dev/null
export WMI_REPOSITORY=${WMI_REPOSITORY:-$(pwd)/stubs/Wmi/sample-repository.txt} MONO_IOMAP=all
RUN=(mono CalneVik/bin/Release/net48/CalneVik.exe "$@")
if [ -z "$DISPLAY" ]; then RUN=(xvfb-run -a "${RUN[@]}"); fi
exec "${RUN[@]}"

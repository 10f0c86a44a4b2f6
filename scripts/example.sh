#!/bin/bash
# Builds and runs the library example; the native stand-ins keep their files in a fresh folder.
set -e
cd "$(dirname "$0")/.."
dotnet build examples/Example/Example.csproj -c Release -nologo -v q -clp:ErrorsOnly >/dev/null
export RALLATO_STUB_ROOT=${RALLATO_STUB_ROOT:-$(mktemp -d)} MONO_IOMAP=all
mono examples/Example/bin/Release/net48/Example.exe

#!/bin/bash
# Installs what the build, the tests and the programs need on a new Debian machine (run as root).
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-runtime mono-devel libmono-system-windows-forms4.0-cil \
  libmono-system-servicemodel4.0a-cil libgdiplus xvfb xauth gcc util-linux >/dev/null

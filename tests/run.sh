#!/usr/bin/env bash
# Runs the built tests under Mono and Xvfb (the code builds paths with '\': MONO_IOMAP=all maps them).
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
exec xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/bin/Release/net48/DrawTools.Tests.dll -noshadow "$@"

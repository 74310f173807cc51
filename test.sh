#!/usr/bin/env bash
# Builds every project and runs all tests under Mono (inside Xvfb, for the tests that create forms).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build BeyondMedia.slnx -nologo -v q -clp:ErrorsOnly
runner=$(find "$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: //')xunit.runner.console/2.9.3" -path '*net48*' -name xunit.console.exe | head -1)
home=$(mktemp -d)		# HOME of the tests (the Firefly tests write the per-user Firefly folder there) and their Mono registry
trap 'rm -rf "$home"' EXIT
# the file types Windows' registry gives the media searches and the wizard (stubs/WindowsFileTypes), as the README has a user add them
cp -rn stubs/WindowsFileTypes/. "$home/registry"
# no X input method: Mono filters every X event through it, and with the Firefly tests' own UI thread beside the test
# thread that filter crashed the runner (SIGSEGV in XFilterEvent); nothing here types through an input method
HOME="$home" MONO_REGISTRY_PATH="$home/registry" MONO_WINFORMS_XIM_STYLE=disabled xvfb-run -a mono "$runner" bin/tests/BeyondMedia.Tests.dll -noshadow "$@"

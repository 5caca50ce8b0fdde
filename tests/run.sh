#!/usr/bin/env bash
# Builds the solution, then runs the tests inside a private network namespace: the camera search
# broadcasts on every non-loopback interface, so nothing may leave the machine. Needs root and Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build PDCViewer.sln
unshare -n -m bash -euo pipefail -c '
  # without its own sysfs, Mono reads the host interfaces and the search sends nothing
  mount -t sysfs sysfs /sys
  ip link set lo up
  ip link add veth0 type veth peer name veth1
  ip addr add 10.200.0.1/24 dev veth0
  ip addr add 10.200.0.2/24 dev veth1
  ip link set veth0 up
  ip link set veth1 up
  dotnet test tests/PDCViewer.Tests/PDCViewer.Tests.csproj --no-build "$@"
' bash "$@"

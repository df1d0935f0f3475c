#!/usr/bin/env bash
# Builds, starts the DataServer and MMS Web stand-ins, then the service under mono-service in the
# foreground. Arguments: the hub ids that MMS Web answers as assigned to a machine.
# Stop: kill $(cat /tmp/SQPulseBroker.lock)   (SIGTERM runs OnStop; the stand-ins end with it)
set -e
cd "$(dirname "$0")"
dotnet build SQPulseBroker.sln -nologo -v q -clp:ErrorsOnly
mono stubs/DataServer/bin/Debug/net48/DataServer.exe &
mono stubs/MMSWeb/bin/Debug/net48/MMSWeb.exe "$@" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
sleep 2
rm -f /tmp/SQPulseBroker.lock
cd SQPulseBrokerHostService/bin/Debug/net48
mono-service --no-daemon -l:/tmp/SQPulseBroker.lock SQPulseBrokerHostService.exe

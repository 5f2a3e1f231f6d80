#!/bin/sh
# Stand-in for cmd.exe running cmdInstall.bat where there is no Windows: registration has no
# counterpart here, so it only starts the service under mono-service, as `net start` would.
cd "$(dirname "$0")" && exec mono-service -l:InfluxDB.lock -d:. InfluxDB.exe

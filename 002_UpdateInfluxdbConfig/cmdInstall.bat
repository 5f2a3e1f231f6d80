@echo off
cd /d "%~dp0"
InfluxDB.exe -install
net start InfluxDB

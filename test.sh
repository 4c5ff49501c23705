#!/bin/bash
# Construit la solution, démarre les deux applications web avec ./serve-web.sh et lance tous les tests
set -e
cd "$(dirname "$0")"
dotnet build OpenXmlBetter.slnx
./serve-web.sh 007_OpenXmlWebBetter 8007 &
./serve-web.sh 006_OpenXmlBetterWebTest 8006 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
for url in http://127.0.0.1:8007/service/openxmlbutter.asmx http://127.0.0.1:8006/service/WebService1.asmx; do
    for i in $(seq 60); do curl -sf -o /dev/null "$url" && break; sleep 1; done
done
dotnet test tests --no-build

#!/usr/bin/env bash
# Starts the site (start.sh), then runs the tests that drive it over HTTP.
set -euo pipefail
cd "$(dirname "$0")"
./start.sh
dotnet test tests/PFAjaxRequest.Tests

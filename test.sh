#!/usr/bin/env bash
# Starts MariaDB with the HealthCare schema (installing it when absent), then builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
db/setup.sh
dotnet test All.slnx

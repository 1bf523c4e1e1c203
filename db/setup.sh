#!/usr/bin/env bash
# Installs MariaDB when it is absent, starts it, and creates the HealthCare database and its user
# from db/HealthCare.sql and the ExpandHelper stand-in's DDL. Running it again keeps the rows.
set -euo pipefail
cd "$(dirname "$0")/.."
sudo=""
[ "$(id -u)" = 0 ] || sudo=sudo

if ! command -v mariadbd >/dev/null; then
  $sudo apt-get update -q
  DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q mariadb-server
fi
if ! $sudo mariadb-admin ping --silent >/dev/null 2>&1; then
  $sudo service mariadb start
fi

$sudo mariadb < db/HealthCare.sql
$sudo mariadb < stubs/ExpandHelper.sql
$sudo mariadb -e "CREATE USER IF NOT EXISTS 'healthcare'@'localhost' IDENTIFIED BY 'healthcare';
  GRANT ALL ON HealthCare.* TO 'healthcare'@'localhost';"

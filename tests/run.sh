#!/usr/bin/env bash
# The suite's test command: starts what the tests need (MariaDB on loopback), builds and runs every test under
# Xvfb. Run as root on a machine with mono-devel, xvfb, libgdiplus and mariadb-server (.ci/run installs them).
set -euo pipefail
cd "$(dirname "$0")/.."
# MariaDB: loopback only; lower_case_table_names=1 for the detection database's mixed-case table names
# (LPREntry / lprentry); an administrator account (lpradmin) with which the data server
# (DataServerClass.DatabaseAdministratorUsername, DataServer.exe --dbadmin) creates its database, the
# application user rentetra and the default users (admin, lprserver).
printf '[mysqld]\nlower_case_table_names = 1\nbind-address = 127.0.0.1\n' > /etc/mysql/mariadb.conf.d/99-lpr.cnf
if ! mariadb -N -e "SELECT @@lower_case_table_names" 2>/dev/null | grep -qx 1; then
  service mariadb stop >/dev/null 2>&1 || true
  service mariadb start >/dev/null
fi
mariadb -e "CREATE USER IF NOT EXISTS 'lpradmin'@'localhost' IDENTIFIED BY 'lpradmin_password';
  GRANT ALL PRIVILEGES ON *.* TO 'lpradmin'@'localhost' WITH GRANT OPTION;
  CREATE USER IF NOT EXISTS 'lpradmin'@'127.0.0.1' IDENTIFIED BY 'lpradmin_password';
  GRANT ALL PRIVILEGES ON *.* TO 'lpradmin'@'127.0.0.1' WITH GRANT OPTION; FLUSH PRIVILEGES;"
export MONO_IOMAP=all
dotnet build LPRSuite.sln
xvfb-run -a dotnet test LPRSuite.sln --no-build

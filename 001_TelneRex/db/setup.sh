#!/usr/bin/env bash
# Installs MariaDB when it is missing, starts it, creates the app's database and user, and loads
# schema.sql. Running it again is harmless. DBName, DBID and DBPassword default as Common_Datas does.
set -e
here=$(cd "$(dirname "$0")" && pwd)
DBName=${DBName:-telnerex}
DBID=${DBID:-telnerex}
DBPassword=${DBPassword:-telnerex}

if ! command -v mariadbd >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  service mariadb start >/dev/null 2>&1 || (mariadbd-safe --user=mysql >/dev/null 2>&1 &)
  for i in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi

mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`$DBName\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS '$DBID'@'localhost' IDENTIFIED BY '$DBPassword';
CREATE USER IF NOT EXISTS '$DBID'@'127.0.0.1' IDENTIFIED BY '$DBPassword';
CREATE USER IF NOT EXISTS '$DBID'@'::1' IDENTIFIED BY '$DBPassword';
GRANT ALL ON \`$DBName\`.* TO '$DBID'@'localhost', '$DBID'@'127.0.0.1', '$DBID'@'::1';
SQL
mariadb --default-character-set=utf8mb4 "$DBName" < "$here/schema.sql"
echo "MariaDB is up with database $DBName for user $DBID."

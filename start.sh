#!/usr/bin/env bash
# Starts MariaDB, creates the database that src/Web.config names, builds and deploys the page, starts Apache.
set -e
cd "$(dirname "$0")"
web=/var/www/pos
setting() { grep -oP "connectionString=\"[^\"]*\b$1=\K[^;\"]*" src/Web.config; }
db=$(setting Database) user=$(setting Uid) pass=$(setting Pwd)
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS \`$db\`; CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$pass'; GRANT ALL ON \`$db\`.* TO '$user'@'localhost';"
mariadb "$db" < src/schema.sql
dotnet build src -nologo -v q
rm -rf "$web" && mkdir -p "$web" && cp -r src/bin src/MinimumStockDataXML.aspx src/Web.config "$web"
apache2 -d "$PWD" -f apache.conf -k stop >/dev/null 2>&1 && sleep 2 || true
apache2 -d "$PWD" -f apache.conf -k start
echo "http://localhost:8080/MinimumStockDataXML.aspx?action=load&inv=1&langId=1&staffId=1"

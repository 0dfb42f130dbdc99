#!/usr/bin/env bash
# Stand-in for the firm's SQL Server: makes a firm on this machine (PLAN.md "A firm on this machine").
#   setup-firm.sh NAME CODE PORT [SERVERPATH]
# (Re)creates the PostgreSQL database Alrodor<CODE> from schema/*.sql in file-name order (then the rowversion
# triggers), writes the Mono registry company key HKLM\Software\Alrodor\Alrodor\<NAME> (default value "0", code,
# Name, ServerPath) and <SERVERPATH>/Alrodor.ini ([Alrodor] Server=127.0.0.1,<PORT>).
# SERVERPATH defaults to /var/tmp/alrodor/<NAME>. PostgreSQL is reached as psql reaches it (PGHOST, PGUSER, ...;
# by default the Unix socket as the current user, who must be a PostgreSQL superuser).
set -euo pipefail
if [ $# -lt 3 ]; then echo "usage: $0 NAME CODE PORT [SERVERPATH]" >&2; exit 2; fi
name=$1 code=$2 port=$3 path=${4:-/var/tmp/alrodor/$1}
here=$(cd "$(dirname "$0")" && pwd)
db="Alrodor$code"
psql=(psql -X -q -v ON_ERROR_STOP=1)
export PGOPTIONS="-c client_min_messages=warning"

dropdb --if-exists --force "$db"
createdb "$db"
for f in "$here"/schema/*.sql; do "${psql[@]}" -d "$db" -f "$f"; done
"${psql[@]}" -d "$db" -c "SELECT tsql_create_rowversion_triggers()" >/dev/null

FIRM_NAME=$name FIRM_CODE=$code FIRM_PATH=$path csharp -e '
var env = (System.Func<string, string>)System.Environment.GetEnvironmentVariable;
var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Alrodor\Alrodor\" + env("FIRM_NAME"));
key.SetValue("", "0");
key.SetValue("code", env("FIRM_CODE"));
key.SetValue("Name", env("FIRM_NAME"));
key.SetValue("ServerPath", env("FIRM_PATH"));
key.Close();'

mkdir -p "$path"
printf '[Alrodor]\r\nServer=127.0.0.1,%s\r\n' "$port" > "$path/Alrodor.ini"
echo "firm $name: database $db, registry key HKLM\\Software\\Alrodor\\Alrodor\\$name, $path/Alrodor.ini"

#!/usr/bin/env bash
# Starts the SQL Server stand-in (not SQL Server): a local PostgreSQL holding the sample databases
# of sample.sql, and the TDS listener of Program.cs on 127.0.0.1:1433, in the background. Installs
# what is missing first (run as root). Clients of it set NTLM_USER_FILE to the ntlm_user file here,
# so that Integrated Security=SSPI can sign in through Debian's gss-ntlmssp.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
missing=""
for package in postgresql gss-ntlmssp; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
port_open 5432 || pg_ctlcluster $(pg_lsclusters -h | awk 'NR == 1 {print $1, $2}') start
if [ -z "$(runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'sw'")" ]; then
  runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 < "$here/sample.sql"
fi
if ! port_open 1433; then
  dotnet build "$here/SqlServerStandIn.csproj" -nologo -v q
  nohup dotnet "$here/bin/Debug/net10.0/SqlServerStandIn.dll" > "$here/bin/listener.log" 2>&1 &
  for i in $(seq 60); do port_open 1433 && break; sleep 1; done
fi
port_open 1433

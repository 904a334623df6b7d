#!/usr/bin/env bash
# Stand-in game server for runs here: serves stubs/ftp/, which holds the stand-in game folder,
# with Debian's pyftpdlib on 127.0.0.1 port 21, with the user and password of
# src/ConnectionsParameters.cs. It builds the stand-in game executable from stubs/Game.cs with
# Mono's mcs, and points the address that ConnectionsParameters names at this machine in /etc/hosts.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
params="$here/../src/ConnectionsParameters.cs"
param() { sed -n "s/.*string $1 = \"\([^\"]*\)\".*/\1/p" "$params"; }

mcs -out:"$here/ftp/$(param gameName)/$(param executableName).exe" "$here/Game.cs"
grep -q " $(param ftpServer)\$" /etc/hosts || echo "127.0.0.1 $(param ftpServer)" >> /etc/hosts
exec /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -u "$(param ftpUser)" -P "$(param ftpPass)" -d "$here/ftp"

#!/bin/sh
# Stands in for nssm, the Windows service manager (a host program this machine lacks), copied by
# eWeb.csproj into the output as Resources/nssm.exe. No Windows services are installed here, so
# "status <name>" answers as nssm does for a service that does not exist: nothing on standard
# output, the error on standard error (UTF-16LE, as NssmHelper reads it), exit code 3. Every other
# verb fails with a message saying no Windows service manager is present.
err() { printf '%s\r\n' "$@" | iconv -f UTF-8 -t UTF-16LE >&2; }
case "$1" in
  status) err "Can't open service!" "OpenService(): the service $2 does not exist as an installed service."; exit 3 ;;
  *) err "nssm $1: no Windows service manager on this host; Windows services can't be managed here."; exit 1 ;;
esac

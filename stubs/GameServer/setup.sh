#!/bin/sh
# Set-up for the stand-in for the game's server (stubs/GameServer): maps the names the client connects
# to onto this machine and makes the machine trust the stand-in's certificate (cert.pem).
# Runs as root; running it again changes nothing.
set -e
dir=$(cd "$(dirname "$0")" && pwd)
line='127.0.0.1 chat.example chat.cardgame.example'
grep -qxF "$line" /etc/hosts || echo "$line" >> /etc/hosts
crt=/usr/local/share/ca-certificates/gameserver-chat.example.crt
if ! cmp -s "$dir/cert.pem" "$crt"; then
  mkdir -p "$(dirname "$crt")"
  cp "$dir/cert.pem" "$crt"
  update-ca-certificates >/dev/null
fi

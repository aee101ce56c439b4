#!/bin/bash
# Starts the stand-in server in the background and the player in the foreground; the player reads
# typed lines from standard input (see README). PLAYER_DATA and PLAYER_DEVICE_ID pick the player.
set -e
cd "$(dirname "$0")/.."
bash stubs/GameServer/setup.sh
dotnet build -v q -nologo stubs/GameServer/GameServer.csproj >&2
dotnet build -v q -nologo player/Player.csproj >&2
if ! (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null; then
	dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll < /dev/null > /tmp/gameserver.log 2>&1 &
	SERVER=$!
	trap 'kill $SERVER' EXIT
	sleep 1
fi
dotnet player/bin/Debug/net10.0/Player.dll

#!/usr/bin/env bash
# Starts Dorrevex on the PSM runtime stand-in, as the device would: builds the game, links
# /Application to its package content (the build output) and /Documents to a writable folder
# kept between runs, and runs EntryClass.Main with working directory /.
# PSM_INPUT (input script), PSM_TRACE and PSM_LANGUAGE pass through.
# Usage: PSM_INPUT=script.txt [PSM_TRACE=1] [PSM_LANGUAGE=ja-JP] bash stubs/start.sh
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/PSM_Dorrevex/PSM_Dorrevex.csproj" -c Release -v q -nologo -clp:ErrorsOnly >&2
out="$root/PSM_Dorrevex/bin/Release/net10.0"
mkdir -p "$root/Documents"
for d in /Application /Documents; do [ -L $d ] || rmdir $d 2>/dev/null || true; done
ln -sfnT "$out" /Application
ln -sfnT "$root/Documents" /Documents
[ -n "$PSM_INPUT" ] && export PSM_INPUT=$(realpath "$PSM_INPUT")
cd /
exec dotnet "$out/PSM_Dorrevex.dll"

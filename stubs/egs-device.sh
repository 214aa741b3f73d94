#!/bin/bash
# Stand-in for the EGS unit on a serial port. Usage: stubs/egs-device.sh egs1|egs2 COMMAND...
# Builds stubs/EgsDevice (an EGS1 or EGS2 unit on standard input and output), puts it behind a pseudo-terminal
# with socat, and runs COMMAND in a private mount namespace where that pty is bind-mounted over /dev/ttyS0 (the
# machine's own console, which is never opened), with stubs/ptyioctl.c preloaded. Exits with COMMAND's status.
set -eu
model=$1
shift
stubs=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT

gcc -shared -fPIC -o "$work/ptyioctl.so" "$stubs/ptyioctl.c" -ldl
dotnet build "$stubs/EgsDevice/EgsDevice.csproj" -nologo -v q -o "$work/device" > "$work/build.log" || { cat "$work/build.log"; exit 1; }

socat PTY,link="$work/pty",raw,echo=0 EXEC:"mono $work/device/EgsDevice.exe $model" &
socat_pid=$!
for i in $(seq 100); do [ -e "$work/pty" ] && break; sleep 0.1; done
# Mantém o pty aberto durante toda a execução, para que um Desconectar não encerre o socat.
exec 3<> "$work/pty"

set +e
EGS_DEVICE=$model LD_PRELOAD="$work/ptyioctl.so" unshare -m sh -c 'mount --bind "$0" /dev/ttyS0 && exec "$@"' "$work/pty" "$@"
status=$?
exec 3<&-
kill $socat_pid 2> /dev/null
wait $socat_pid 2> /dev/null
exit $status

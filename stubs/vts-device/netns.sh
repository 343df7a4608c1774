#!/bin/bash
# Starts (or stops) the stand-in VTS device (stubs/vts-device) as its own test host: a network
# namespace "vtsdev" joined to this machine by a veth pair, this side 10.77.1.1, the device 10.77.1.2.
# Its ports (UDP 2002/2362, TCP 22 and 7001..) then don't collide with this machine's own.
#   stubs/vts-device/netns.sh start   build, start, wait until it is ready; the log is $VTS_DEVICE_LOG;
#                                     PuTTY's plink (lib\plink.exe) is told to accept its fixed host key
#   stubs/vts-device/netns.sh stop    stop it and remove the namespace
# Needs root, iproute2 and openssl.
set -euo pipefail
cd "$(dirname "$0")"

NS=vtsdev
HOST_IP=10.77.1.1
DEVICE_IP=${VTS_DEVICE_IP:-10.77.1.2}
LOG=${VTS_DEVICE_LOG:-/tmp/vts-device.log}
PIDFILE=/tmp/vts-device.pid

stop() {
	if [ -f "$PIDFILE" ]; then
		kill "$(cat "$PIDFILE")" 2>/dev/null || true
		rm -f "$PIDFILE"
	fi
	ip link del vtsdev-h 2>/dev/null || true
	ip netns del "$NS" 2>/dev/null || true
}

# The line PuTTY keeps in ~/.putty/sshhostkeys for the stand-in's fixed key (hostkey.pem, nistp256).
accept_hostkey() {
	local xy x y
	xy=$(openssl ec -in hostkey.pem -pubout -outform DER 2>/dev/null | tail -c 64 | od -An -v -tx1 | tr -d ' \n')
	x=$(echo "${xy:0:64}" | sed 's/^0*//')
	y=$(echo "${xy:64:64}" | sed 's/^0*//')
	mkdir -p ~/.putty
	touch ~/.putty/sshhostkeys
	sed -i "/^ecdsa-sha2-nistp256@22:$DEVICE_IP /d" ~/.putty/sshhostkeys
	echo "ecdsa-sha2-nistp256@22:$DEVICE_IP nistp256,0x$x,0x$y" >>~/.putty/sshhostkeys
}

start() {
	stop
	dotnet build -nologo -v q -o bin/netns VtsDevice.csproj >/dev/null
	ip netns add "$NS"
	ip link add vtsdev-h type veth peer name vtsdev-d
	ip link set vtsdev-d netns "$NS"
	ip addr add "$HOST_IP/24" dev vtsdev-h
	ip link set vtsdev-h up
	ip -n "$NS" addr add "$DEVICE_IP/24" dev vtsdev-d
	ip -n "$NS" link set vtsdev-d up
	ip -n "$NS" link set lo up
	ip netns exec "$NS" dotnet bin/netns/vts-device.dll --ip "$DEVICE_IP" "$@" >"$LOG" 2>&1 </dev/null &
	echo $! >"$PIDFILE"
	accept_hostkey
	for i in $(seq 1 100); do
		grep -q "ready:" "$LOG" && { cat "$LOG"; return 0; }
		kill -0 "$(cat "$PIDFILE")" 2>/dev/null || break
		sleep 0.2
	done
	cat "$LOG"
	echo "vts-device did not start" >&2
	return 1
}

case "${1:-}" in
	start) shift; start "$@" ;;
	stop) stop ;;
	*) echo "usage: $0 start [device options] | stop" >&2; exit 2 ;;
esac

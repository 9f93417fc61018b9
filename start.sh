#!/bin/bash
# Starts V6Setup with the given arguments (none: the install dialog) against the stand-ins on
# 127.0.0.1: the update web server on port 48080 (stubs/httpdocs) and the V6 server on 48090.
# Both are stopped when the program ends.
set -e
cd "$(dirname "$0")"
. stubs/env.sh
python3 -m http.server --bind 127.0.0.1 48080 --directory stubs/httpdocs >/dev/null 2>&1 &
web=$!
mono stubs/V6Server/bin/Debug/net48/V6Server.exe 48090 stubs/V6Server/V6Server.settings &
server=$!
trap "kill $web $server" EXIT
# UpdateServer in V6.config points the program at the local web server; Windows always has a
# desktop folder for the shortcut.
python3 - <<'PY'
import os, xml.etree.ElementTree as ET
folder = os.path.join(os.environ.get("XDG_CONFIG_HOME") or os.path.expanduser("~/.config"), "V6-Update")
os.makedirs(folder, exist_ok=True)
name = os.path.join(folder, "V6.config")
tree = ET.parse(name) if os.path.exists(name) else ET.ElementTree(ET.fromstring("<configuration><appSettings/></configuration>"))
settings = tree.getroot().find("appSettings")
add = next((a for a in settings.findall("add") if a.get("key") == "UpdateServer"), None)
if add is None:
    add = ET.SubElement(settings, "add", key="UpdateServer")
add.set("value", "http://127.0.0.1:48080/")
tree.write(name, encoding="utf-8", xml_declaration=True)
PY
mkdir -p "${XDG_DESKTOP_DIR:-$HOME/Desktop}"
sleep 1
mono src/bin/Debug/net48/V6Setup.exe "$@"

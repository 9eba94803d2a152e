#!/bin/sh
# Starts Sumo after setting, as an installer would, the two registry values it reads at start (Mono keeps the registry
# under ~/.mono/registry): HKCU\SOFTWARE\Zenlania\Sumo16\PATHS value INST = the program's folder, and
# HKCU\SOFTWARE\Zenlania\Sumo16\Core value buildPath = 002_Sumo/Build. Runs Sumo.exe under Mono, under xvfb-run when
# there is no display. Its arguments go to Sumo.exe. SUMO_BIN names another program folder.
set -e
here=$(cd "$(dirname "$0")" && pwd)
bin=${SUMO_BIN:-$here/002_Sumo/bin/Debug/net48}

# setreg <key below Sumo16> <value name> <text>: keeps the key's other values
setreg() {
	dir=$HOME/.mono/registry/CurrentUser/software/zenlania/sumo16/$1
	mkdir -p "$dir"
	# no file yet, or Mono's "<values/>" for a key without values
	grep -qs '</values>' "$dir/values.xml" || printf '<values>\n</values>\n' > "$dir/values.xml"
	text=$(printf '%s' "$3" | sed -e 's/&/\&amp;/g' -e 's/</\&lt;/g' -e 's/>/\&gt;/g')
	awk -v name="$2" -v text="$text" '
		$0 == "<value name=\"" name "\"" { skip = 1; next }
		skip { if (index($0, "</value>")) skip = 0; next }
		$0 == "</values>" { print "<value name=\"" name "\""; print "type=\"string\">" text "</value>" }
		{ print }' "$dir/values.xml" > "$dir/values.xml.new"
	mv "$dir/values.xml.new" "$dir/values.xml"
}

setreg paths INST "$bin"
setreg core buildPath "$here/002_Sumo/Build"

export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then
	exec mono "$bin/Sumo.exe" "$@"
fi
exec xvfb-run -a mono "$bin/Sumo.exe" "$@"

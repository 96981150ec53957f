#!/bin/sh
# Starts Debian's uhub (a real ADC hub, not a stand-in) on 127.0.0.1 for running and testing the
# QUARATRO client. It writes its configuration and user database into DIR: the registered user
# "bob" (password "secret") and the operator "boss" (password "bosspass").
#   stubs/uhub/start.sh DIR PORT [SETTING=VALUE ...]
# Each SETTING=VALUE is added to uhub's configuration, e.g. max_users=1 redirect_addr=HOST:PORT
# (the hub is full past one user and sends the others there) or limit_min_share=1. uhub runs
# in the foreground; stop it by its process id.
set -e
dir=$(realpath "$1"); port=$2; shift 2
mkdir -p "$dir"
rm -f "$dir/users.db"
uhub-passwd "$dir/users.db" create >/dev/null
uhub-passwd "$dir/users.db" add bob secret user >/dev/null
uhub-passwd "$dir/users.db" add boss bosspass op >/dev/null
: > "$dir/acl.conf"
module=$(dpkg -L uhub | grep 'mod_auth_sqlite.so$')
echo "plugin $module \"file=$dir/users.db\"" > "$dir/plugins.conf"
cat > "$dir/uhub.conf" <<CONF
server_bind_addr=127.0.0.1
server_port=$port
hub_name=uhub test
hub_description=Local ADC test hub
obsolete_clients=1
file_acl=$dir/acl.conf
file_plugins=$dir/plugins.conf
CONF
for setting in "$@"; do echo "$setting" >> "$dir/uhub.conf"; done
exec uhub -c "$dir/uhub.conf" -l "$dir/uhub.log"

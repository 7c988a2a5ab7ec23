#!/usr/bin/env bash
# Serves site/ on 127.0.0.1:8080 with Mono's ASP.NET host. Debian's xsp4 4.2 does not start under
# Mono 6.8 (it needs Mono.Security TLS types that Mono 6.8 removed), so the site runs in
# fastcgi-mono-server4 (the same Mono.WebServer host, FastCGI side) behind nginx.
# The built assembly goes into site/bin first. With --background it returns once the site answers;
# logs in .run/.
set -euo pipefail
cd "$(dirname "$0")/.."
top=$PWD
mkdir -p site/bin .run
# The folders that the code copies uploaded files into, beside the ajax entry that runs it
(cd site/ajax && mkdir -p tempphotos Assignments responses workshopsih workshops conferencesih resourcevisits leaveattachments RPCertificats staffscannedfiles)
cp src/bin/Debug/net48/*.dll site/bin/
export MONO_IOMAP=all
pkill -f "fastcgi-mono-server4.exe /applications=/:$top/site " 2>/dev/null || true
[ -f .run/nginx.pid ] && kill "$(cat .run/nginx.pid)" 2>/dev/null || true
sleep 1
cat > .run/nginx.conf <<CONF
daemon on;
pid $top/.run/nginx.pid;
error_log $top/.run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $top/.run/nginx-access.log;
    client_body_temp_path $top/.run;
    fastcgi_temp_path $top/.run;
    server {
        listen 127.0.0.1:8080;
        root $top/site;
        location / {
            fastcgi_pass 127.0.0.1:9001;
            include /etc/nginx/fastcgi_params;
            # the host with its port, which the report heads' picture links are built from
            fastcgi_param HTTP_HOST \$http_host;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 300;
        }
    }
}
CONF
nohup fastcgi-mono-server4 /applications=/:"$top/site" /socket=tcp:127.0.0.1:9001 > .run/fastcgi.log 2>&1 &
nginx -c "$top/.run/nginx.conf"
for _ in $(seq 60); do
    if curl -s -o /dev/null -f http://127.0.0.1:8080/images/imgna.gif; then
        echo "site: http://127.0.0.1:8080/"
        [ "${1:-}" = "--background" ] && exit 0
        exec tail -f .run/fastcgi.log
    fi
    sleep 1
done
echo "the site did not answer; see .run/fastcgi.log and .run/nginx-error.log" >&2
exit 1

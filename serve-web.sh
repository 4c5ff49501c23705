#!/bin/bash
# Démarre une application web ASP.NET sous Mono : fastcgi-mono-server4 derrière nginx, sur 127.0.0.1:PORT
# usage : ./serve-web.sh DOSSIER_APPLICATION PORT   (le socket FastCGI écoute sur PORT + 10000)
set -e
app=$(cd "$1" && pwd)
port=$2
run=$(mktemp -d)
cat > "$run/nginx.conf" <<EOF
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    server {
        listen 127.0.0.1:$port;
        root $app;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$((port + 10000));
        }
    }
}
EOF
cd "$app"
fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:$((port + 10000)) &
nginx -c "$run/nginx.conf" -g 'daemon off;' &
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
wait

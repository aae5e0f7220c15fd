#!/usr/bin/env bash
# Stand-in for the CRM, licence and update servers (Program.cs): "setup" points their names at this
# machine and makes and trusts the certificate, once; "start" builds and runs it in the background;
# "stop" stops it.
set -u
cd "$(dirname "$0")"
line="127.0.0.1 demo.bitrix24.ru demo.amocrm.ru license.vendor.example updates.example"

case "${1:-}" in
setup)
    grep -qxF "$line" /etc/hosts || echo "$line" >>/etc/hosts || exit 1
    if [ ! -f .cert/standin.pfx ]; then
        mkdir -p .cert
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=demo.bitrix24.ru" \
            -addext "subjectAltName=DNS:demo.bitrix24.ru,DNS:demo.amocrm.ru,DNS:license.vendor.example,DNS:updates.example" \
            -addext "basicConstraints=critical,CA:TRUE" -addext "extendedKeyUsage=serverAuth" \
            -keyout .cert/standin.key -out .cert/standin.crt 2>/dev/null || exit 1
        openssl pkcs12 -export -in .cert/standin.crt -inkey .cert/standin.key -out .cert/standin.pfx \
            -passout pass:standin || exit 1
    fi
    # Mono's store keeps one certificate per subject: an older one made for the same names would
    # stay in place of this one.
    rm -f "$HOME/.config/.mono/new-certs/Trust/$(openssl x509 -noout -subject_hash -in .cert/standin.crt).0"
    cert-sync --user .cert/standin.crt >/dev/null || exit 1
    ;;
start)
    [ -f .cert/standin.pfx ] || { echo "standin.sh: run setup first" >&2; exit 1; }
    bash standin.sh stop
    DOTNET_NOLOGO=1 dotnet build -c Release -nologo -v q >.standin.build.log 2>&1 || { cat .standin.build.log >&2; exit 1; }
    nohup dotnet bin/Release/net10.0/CrmStandIn.dll --contentRoot "$PWD" >.standin.log 2>&1 &
    echo $! >.standin.pid
    for _ in $(seq 100); do
        curl -sf --cacert .cert/standin.crt -o /dev/null https://updates.example/version.xml && exit 0
        kill -0 "$(cat .standin.pid)" 2>/dev/null || break
        sleep 0.2
    done
    cat .standin.log >&2
    bash standin.sh stop
    exit 1
    ;;
stop)
    [ -f .standin.pid ] || exit 0
    pid=$(cat .standin.pid)
    kill "$pid" 2>/dev/null
    for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    rm -f .standin.pid
    ;;
*)
    echo "usage: standin.sh setup|start|stop" >&2
    exit 2
    ;;
esac

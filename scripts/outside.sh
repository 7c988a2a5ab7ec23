#!/usr/bin/env bash
# Starts the stand-ins for the outside services, where not already running: the SMS HTTPS gateway
# (stubs/SmsGateway, 127.0.0.1:8025, messages in .run/sms-gateway.log) and the SMTP server
# (stubs/Smtp, 127.0.0.1:587 with STARTTLS, log-in office@college.in / mail@123, mails in
# .run/mail/). The certificate both use is made here once and added to Mono's trusted certificates.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p .run
if [ ! -f .run/smtp.crt ]; then
    # a subject of its own each time: Mono finds a certificate's issuer by name among all it trusts
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost/O=CAP SMTP stand-in $(date +%s%N)" \
        -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout .run/smtp.key -out .run/smtp.crt 2>/dev/null
    cert-sync --quiet .run/smtp.crt
fi
if ! ss -ltn | grep -q '127.0.0.1:8025 '; then
    nohup python3 stubs/SmsGateway/sms_gateway.py 8025 .run/smtp.crt .run/smtp.key .run/sms-gateway.log > .run/sms-gateway.out 2>&1 &
fi
if ! ss -ltn | grep -q '127.0.0.1:587 '; then
    nohup python3 stubs/Smtp/smtp_server.py 587 .run/smtp.crt .run/smtp.key .run/mail office@college.in mail@123 > .run/smtp.out 2>&1 &
fi
for _ in $(seq 20); do
    ss -ltn | grep -q '127.0.0.1:8025 ' && ss -ltn | grep -q '127.0.0.1:587 ' && exit 0
    sleep 0.5
done
echo "the SMS gateway or SMTP stand-in did not start; see .run/" >&2
exit 1

#!/usr/bin/env python3
"""Stand-in for the HTTPS SMS gateway that SMSProcess calls (none can be reached from here).

GET /<any path>?<user>=..&<password>=..&<mobile>=..&<message>=..  "sends" one message: it is kept,
one line a message, in the log file, the balance falls by one, and the answer names the number.
GET /balance answers the credits left. The parameter names are the ones the site's SMS settings
(tblsmslogindetails) give; pass them if they differ from the defaults.
Usage: sms_gateway.py PORT CERTFILE KEYFILE LOGFILE [CREDITS] [MOBILE_PARAM] [MESSAGE_PARAM]
"""
import ssl
import sys
import threading
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

port, cert, key, log_path = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
credits = int(sys.argv[5]) if len(sys.argv) > 5 else 1000
mobile_param = sys.argv[6] if len(sys.argv) > 6 else 'mobile'
message_param = sys.argv[7] if len(sys.argv) > 7 else 'message'
lock = threading.Lock()


class Gateway(BaseHTTPRequestHandler):
    def do_GET(self):
        global credits
        url = urlparse(self.path)
        query = parse_qs(url.query)
        if url.path.rstrip('/').endswith('balance'):
            answer = str(credits)
        else:
            mobile = query.get(mobile_param, [''])[0]
            message = query.get(message_param, [''])[0]
            with lock:
                if not mobile.strip():
                    answer = 'Error: no mobile number'
                elif credits <= 0:
                    answer = 'Error: no credits left'
                else:
                    credits -= 1
                    with open(log_path, 'a', encoding='utf-8') as log:
                        log.write('%s\t%s\t%s\n' % (datetime.now().isoformat(timespec='seconds'), mobile, message.replace('\n', ' ')))
                    answer = 'Message sent to %s' % mobile
        body = answer.encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


server = ThreadingHTTPServer(('127.0.0.1', port), Gateway)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()

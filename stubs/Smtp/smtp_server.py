#!/usr/bin/env python3
"""Stand-in for the college's SMTP server (none can be reached from here), for SMSProcess.SendMail.

Listens on 127.0.0.1 (port 587, as the code uses), offers STARTTLS with the given certificate and
AUTH LOGIN/PLAIN, accepting only the user and password it is started with (535 for others), and keeps each message it receives as a file
<n>.eml in the mail folder, with its envelope sender and recipients in the first lines.
Usage: smtp_server.py PORT CERTFILE KEYFILE MAILDIR USER PASSWORD
"""
import base64
import os
import socketserver
import ssl
import sys
import threading

port, cert, key, maildir, user, password = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4], sys.argv[5], sys.argv[6]
os.makedirs(maildir, exist_ok=True)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
# Mono's SmtpClient asks for TLS 1.0 (SslProtocols.Default), which OpenSSL 3 refuses unless allowed.
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers('DEFAULT:@SECLEVEL=0')
counter = threading.Lock()


class Session(socketserver.StreamRequestHandler):
    def reply(self, line):
        self.wfile.write((line + '\r\n').encode())
        self.wfile.flush()

    def read(self):
        line = self.rfile.readline()
        if not line:
            raise ConnectionError
        return line.decode('utf-8', 'replace').rstrip('\r\n')

    def decode(self, text):
        try:
            return base64.b64decode(text).decode('utf-8', 'replace')
        except ValueError:
            return None

    def authenticate(self, line):
        words = line.split()
        if len(words) > 1 and words[1].upper() == 'LOGIN':
            self.reply('334 VXNlcm5hbWU6')
            given = self.decode(self.read())
            self.reply('334 UGFzc3dvcmQ6')
            return (given, self.decode(self.read()))
        if len(words) > 1 and words[1].upper() == 'PLAIN':
            if len(words) == 2:
                self.reply('334 ')
                words.append(self.read())
            parts = (self.decode(words[2]) or '').split('\0')
            return tuple(parts[1:]) if len(parts) == 3 else None
        return None

    def handle(self):
        tls, authed, sender, recipients = False, False, None, []
        self.reply('220 127.0.0.1 ESMTP stand-in')
        try:
            while True:
                line = self.read()
                verb = line[:4].upper()
                if verb in ('EHLO', 'HELO'):
                    self.reply('250-127.0.0.1')
                    self.reply('250 AUTH LOGIN PLAIN' if tls else '250 STARTTLS')
                elif line.upper() == 'STARTTLS':
                    self.reply('220 Ready to start TLS')
                    self.request = context.wrap_socket(self.request, server_side=True)
                    self.rfile = self.request.makefile('rb')
                    self.wfile = self.request.makefile('wb')
                    tls = True
                elif verb == 'AUTH':
                    if not tls:
                        self.reply('530 Must issue a STARTTLS command first')
                    elif self.authenticate(line) == (user, password):
                        authed = True
                        self.reply('235 Authentication successful')
                    else:
                        self.reply('535 5.7.8 Authentication credentials invalid')
                elif verb == 'MAIL' and not authed:
                    self.reply('530 5.7.0 Authentication required')
                elif verb == 'MAIL':
                    sender, recipients = line.split(':', 1)[1].strip(), []
                    self.reply('250 OK')
                elif verb == 'RCPT':
                    recipients.append(line.split(':', 1)[1].strip())
                    self.reply('250 OK')
                elif verb == 'DATA':
                    if not recipients:
                        self.reply('554 No valid recipients')
                        continue
                    self.reply('354 End data with <CR><LF>.<CR><LF>')
                    body = []
                    while True:
                        data = self.read()
                        if data == '.':
                            break
                        body.append(data[1:] if data.startswith('..') else data)
                    with counter:
                        name = os.path.join(maildir, '%d.eml' % (len(os.listdir(maildir)) + 1))
                        with open(name, 'w', encoding='utf-8') as mail:
                            mail.write('X-Envelope-From: %s\nX-Envelope-To: %s\n' % (sender, ', '.join(recipients)))
                            mail.write('\n'.join(body) + '\n')
                    self.reply('250 OK: queued as ' + os.path.basename(name))
                elif verb == 'QUIT':
                    self.reply('221 Bye')
                    return
                elif verb in ('RSET', 'NOOP'):
                    sender, recipients = (None, []) if verb == 'RSET' else (sender, recipients)
                    self.reply('250 OK')
                else:
                    self.reply('502 Command not implemented')
        except (ConnectionError, ssl.SSLError, OSError):
            pass


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


Server(('127.0.0.1', port), Session).serve_forever()

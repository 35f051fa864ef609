"""Amazon S3 stand-in: path-style /bucket/key PUT, GET, HEAD and DELETE, objects kept on disk.

Stands in for Amazon S3, which cannot be had on these machines. The project's unchanged AmazonS3Client reaches it
with AWS_ENDPOINT_URL_S3=http://127.0.0.1:PORT. Uploads in aws-chunked encoding are decoded; a missing key answers
404 NoSuchKey as S3 does. The SDK's presigned links are https://: the same port also speaks TLS, with a throw-away
certificate made by openssl at start. Python 3 standard library only (plus the openssl command for the certificate).

Usage: python3 stubs/s3/s3server.py --port 9000 --dir data/s3
"""
import argparse
import email.utils
import hashlib
import http.server
import os
import socket
import ssl
import subprocess
import urllib.parse


def decode_aws_chunked(body):
    out, pos = b'', 0
    while pos < len(body):
        eol = body.index(b'\r\n', pos)
        size = int(body[pos:eol].split(b';')[0], 16)
        if size == 0:
            break
        out += body[eol + 2:eol + 2 + size]
        pos = eol + 2 + size + 2
    return out


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    root = '.'

    def log_message(self, *args):
        pass

    def path_of(self):
        parts = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path).lstrip('/').split('/', 1)
        bucket, key = parts[0], parts[1] if len(parts) > 1 else ''
        full = os.path.normpath(os.path.join(self.root, bucket, key))
        if not full.startswith(os.path.normpath(self.root) + os.sep) or not key:
            return bucket, key, None
        return bucket, key, full

    def reply(self, code, body=b'', headers=None, send_body=True):
        self.send_response(code)
        for k, v in (headers or {}).items():
            self.send_header(k, v)
        self.send_header('Content-Length', str(len(body)))
        self.send_header('x-amz-request-id', 'STANDIN')
        self.end_headers()
        if send_body and body:
            self.wfile.write(body)

    def error(self, code, name, message, key, send_body=True):
        xml = (f'<?xml version="1.0" encoding="UTF-8"?><Error><Code>{name}</Code><Message>{message}</Message>'
               f'<Key>{key}</Key><RequestId>STANDIN</RequestId></Error>').encode()
        self.reply(code, xml, {'Content-Type': 'application/xml'}, send_body)

    def do_PUT(self):
        bucket, key, full = self.path_of()
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        if 'aws-chunked' in (self.headers.get('Content-Encoding') or '') or \
                (self.headers.get('x-amz-content-sha256') or '').startswith('STREAMING-'):
            body = decode_aws_chunked(body)
        if full is None:
            return self.reply(200)
        os.makedirs(os.path.dirname(full), exist_ok=True)
        with open(full, 'wb') as f:
            f.write(body)
        self.reply(200, headers={'ETag': '"%s"' % hashlib.md5(body).hexdigest()})

    def do_GET(self, send_body=True):
        bucket, key, full = self.path_of()
        if full is None or not os.path.isfile(full):
            return self.error(404, 'NoSuchKey', 'The specified key does not exist.', key, send_body)
        with open(full, 'rb') as f:
            body = f.read()
        self.reply(200, body, {'Content-Type': 'application/octet-stream',
                               'ETag': '"%s"' % hashlib.md5(body).hexdigest(),
                               'Last-Modified': email.utils.formatdate(os.path.getmtime(full), usegmt=True)}, send_body)

    def do_HEAD(self):
        self.do_GET(send_body=False)

    def do_DELETE(self):
        bucket, key, full = self.path_of()
        if full is not None and os.path.isfile(full):
            os.remove(full)
        self.reply(204)


class Server(http.server.ThreadingHTTPServer):
    daemon_threads = True
    tls = None

    def get_request(self):
        sock, addr = self.socket.accept()
        sock.settimeout(10)
        try:
            first = sock.recv(1, socket.MSG_PEEK)
        except OSError:
            first = b''
        sock.settimeout(None)
        if first == b'\x16' and self.tls is not None:
            sock = self.tls.wrap_socket(sock, server_side=True)
        return sock, addr


def main():
    ap = argparse.ArgumentParser(description='Amazon S3 stand-in')
    ap.add_argument('--port', type=int, default=9000)
    ap.add_argument('--dir', required=True)
    a = ap.parse_args()
    Handler.root = os.path.abspath(a.dir)
    os.makedirs(Handler.root, exist_ok=True)
    server = Server(('127.0.0.1', a.port), Handler)
    cert, keyfile = os.path.join(Handler.root, '.standin.crt'), os.path.join(Handler.root, '.standin.key')
    if not os.path.exists(cert):
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '30', '-subj',
                        '/CN=127.0.0.1', '-keyout', keyfile, '-out', cert], check=True, capture_output=True)
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.tls.load_cert_chain(cert, keyfile)
    print(f'S3 stand-in listening on 127.0.0.1:{a.port} (http and https), objects under {Handler.root}', flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()

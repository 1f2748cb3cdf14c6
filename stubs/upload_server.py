"""Stand-in for the maker's server that receives license.bin.

Usage: python3 stubs/upload_server.py PORT FOLDER
Listens on 127.0.0.1:PORT, stores each POST body as a new file in FOLDER and answers 200.
"""
import os
import sys
import tempfile
from http.server import BaseHTTPRequestHandler, HTTPServer


class UploadHandler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        handle, _ = tempfile.mkstemp(prefix='upload-', suffix='.bin', dir=self.server.folder)
        with os.fdopen(handle, 'wb') as upload:
            upload.write(body)
        self.send_response(200)
        self.send_header('Content-Length', '0')
        self.end_headers()


def main():
    port, folder = int(sys.argv[1]), sys.argv[2]
    os.makedirs(folder, exist_ok=True)
    server = HTTPServer(('127.0.0.1', port), UploadHandler)
    server.folder = folder
    server.serve_forever()


if __name__ == '__main__':
    main()

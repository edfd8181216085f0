#!/usr/bin/python3
"""Stand-in for the LORDEREL licence and update server (not the real service).

Every licence request GET /license/<serial number> is refused with 403.
GET /update/<file> serves the files of the update folder given on the command line
(version.txt, setup.exe); without a folder, or for a missing file, the answer is 404.

    /usr/bin/python3 stubs/lorderel_server.py [PORT [UPDATE_FOLDER]]
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

UPDATE_FOLDER = sys.argv[2] if len(sys.argv) > 2 else None


class LorderelHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path.startswith("/license/"):
            self.send_error(403, "Licence refused")
            return
        name = os.path.basename(self.path[len("/update/"):]) if self.path.startswith("/update/") else ""
        path = os.path.join(UPDATE_FOLDER, name) if UPDATE_FOLDER and name else None
        if not path or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as served:
            body = served.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    HTTPServer(("127.0.0.1", port), LorderelHandler).serve_forever()

#!/usr/bin/python3
"""Stand-in for the ELDA FTPS server of the Austrian social insurance (not the real service).

Explicit FTPS (AUTH TLS, PROT P, passive mode) on 127.0.0.1 with a self-signed certificate for
localhost, kept in CERT_FILE and CERT_FILE.key (made when missing; trust it with
`cert-sync --user CERT_FILE`) or, without CERT_FILE, made anew at start and trusted by no one.
One account: the ELDA serial number as user name and the SHA-512 hex of the password as
password, as the program sends it. After each upload the stand-in writes a
Meldebestaetigung mb_<protocol number>.txt (Windows-1252) and elda.ret, the list of up to
200 answer files (mb_* and HR*) waiting in the home folder. An answer file is removed once
it has been downloaded.

    /usr/bin/python3 stubs/elda_server.py PORT HOME SERIAL_NUMBER PASSWORD [CERT_FILE]
"""
import hashlib
import itertools
import os
import sys
import tempfile
import time

from OpenSSL import crypto
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer

ANSWER_PREFIXES = ("mb_", "HR")
MAX_RET_LINES = 200
protocol_numbers = itertools.count(int(time.time()))


def make_certificate(path=None):
    """Certificate file (its key beside it in PATH.key), made when missing."""
    if path and os.path.exists(path):
        return path
    key = crypto.PKey()
    key.generate_key(crypto.TYPE_RSA, 2048)
    cert = crypto.X509()
    cert.set_version(2)
    cert.get_subject().CN = "localhost"
    cert.get_subject().O = "ELDA stand-in %d" % time.time_ns()  # one subject a certificate, for the trust store
    cert.add_extensions([crypto.X509Extension(b"subjectAltName", False, b"DNS:localhost")])
    cert.set_serial_number(1)
    cert.gmtime_adj_notBefore(0)
    cert.gmtime_adj_notAfter(365 * 24 * 3600)
    cert.set_issuer(cert.get_subject())
    cert.set_pubkey(key)
    cert.sign(key, "sha256")
    path = path or tempfile.mkstemp(suffix=".pem")[1]
    with open(path + ".key", "wb") as pem:
        pem.write(crypto.dump_privatekey(crypto.FILETYPE_PEM, key))
    with open(path, "wb") as pem:
        pem.write(crypto.dump_certificate(crypto.FILETYPE_PEM, cert))
    return path


def field(lines, name):
    """Value of the uploaded file's line "name: value", "-" where it has none."""
    for line in lines:
        if line.strip().startswith(name + ":"):
            return line.split(":")[-1].strip() or "-"
    return "-"


def is_answer_file(name):
    return name.startswith(ANSWER_PREFIXES)


class EldaHandler(TLS_FTPHandler):
    tls_control_required = True
    tls_data_required = True

    def on_file_received(self, file):
        home = os.path.dirname(file)
        name = os.path.basename(file)
        with open(file, encoding="cp1252", errors="replace") as uploaded:
            lines = uploaded.read().splitlines()
        number = next(protocol_numbers)
        with open(os.path.join(home, "mb_%d.txt" % number), "w", encoding="cp1252", newline="\r\n") as mb:
            mb.write("Meldebestätigung (ELDA-Stand-in)\n")
            mb.write("Protokoll-Nr.: %d\n" % number)
            mb.write("Datei: %s\n" % name)
            mb.write("Größe: %d Bytes\n" % os.path.getsize(file))
            mb.write("Empfangen: %s\n" % time.strftime("%d.%m.%Y %H:%M:%S"))
            mb.write("Versicherungsträger: %s\n" % field(lines, "Versicherungsträger"))
            mb.write("Abrechnungszeitraum: %s\n" % field(lines, "Abrechnungszeitraum"))
        answers = sorted(f for f in os.listdir(home) if is_answer_file(f))[:MAX_RET_LINES]
        with open(os.path.join(home, "elda.ret"), "w", newline="\r\n") as ret:
            ret.writelines(f + "\n" for f in answers)

    def on_file_sent(self, file):
        if is_answer_file(os.path.basename(file)):
            os.remove(file)


def main():
    port, home, serial_number, password = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
    cert_file = sys.argv[5] if len(sys.argv) > 5 else None
    os.makedirs(home, exist_ok=True)
    authorizer = DummyAuthorizer()
    authorizer.add_user(serial_number, hashlib.sha512(password.encode("utf-8")).hexdigest(), home, perm="elradfmw")
    EldaHandler.authorizer = authorizer
    EldaHandler.certfile = make_certificate(cert_file)
    EldaHandler.keyfile = EldaHandler.certfile + ".key"
    server = FTPServer(("127.0.0.1", port), EldaHandler)
    server.serve_forever()


if __name__ == "__main__":
    main()

"""Stand-in license server for LStatus2024 (stubs/rms_legw.c is the library that reads it).

Listens on 127.0.0.1 port 5093 and, on each connection, sends the lines of the license store
file named on the command line, read afresh each time, then closes.
Usage: python3 stubs/lserv.py stubs/licenses.txt
"""
import socketserver
import sys


class StoreHandler(socketserver.BaseRequestHandler):
    def handle(self):
        with open(sys.argv[1], "rb") as store:
            self.request.sendall(store.read())


socketserver.TCPServer.allow_reuse_address = True
with socketserver.TCPServer(("127.0.0.1", 5093), StoreHandler) as server:
    server.serve_forever()

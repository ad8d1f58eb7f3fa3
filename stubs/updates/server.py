#!/usr/bin/env python3
"""Stand-in for the maker's update and error-report server (updates.example).

Usage: server.py <newest version> [port]   (port 8080 when left out)
The programs keep their URLs and reach this server as an HTTP proxy:
    http_proxy=http://127.0.0.1:8080 mono mFastRen.exe
It answers the paths the programs ask for:
    /mfastren/update.txt                    the newest version
    /programupdate.php?prefix=<program>     the newest version
    /update/<program>/<version>.update      an update packet, for the newest version only
    /senderrorreport.php?prefix=<program>   (POST) prints the posted fields
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

NEWEST = sys.argv[1] if len(sys.argv) > 1 else "1.0.0"
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 8080


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query)
        if url.path == "/mfastren/update.txt" or url.path == "/programupdate.php" and "prefix" in query:
            self.answer(200, NEWEST + "\r\n")
        elif url.path.startswith("/update/") and url.path.endswith("/" + NEWEST + ".update"):
            self.answer(200, "update packet " + url.path.split("/")[2] + " " + NEWEST + "\n")
        else:
            self.answer(404, "not found\n")

    def do_POST(self):
        url = urlsplit(self.path)
        length = int(self.headers.get("Content-Length") or 0)
        fields = parse_qs(self.rfile.read(length).decode("utf-8"))
        if url.path != "/senderrorreport.php":
            self.answer(404, "not found\n")
            return
        print("error report from " + ",".join(parse_qs(url.query).get("prefix", ["?"])), flush=True)
        for name, values in fields.items():
            print("  " + name + ": " + values[0], flush=True)
        self.answer(200, "Error report received.\n")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()

#!/usr/bin/env python3
"""Stand-in for the pattern-recognition server that PatRecApi (Experience/PatRec) talks to.

Serves GET /api/info, GET /api/ctrylng (optional "usecase" header) and POST /api/recognition
(multipart form, the PNG in part "searchimage") on 127.0.0.1, answering from a JSON data file
(patrec-data.json beside this file by default). An uploaded image is recognised when its bytes
equal one of the data file's image files. Failures are answered, as the client reads them, with
status 200 and a body {"statusCode": "...", "error": "..."}.

    python3 patrec_server.py [--port N] [--data FILE]

Port 0 (the default) takes a free port; the first line printed is "listening on <base URL>".
"""
import argparse
import email.parser
import email.policy
import json
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PNG_SIGNATURE = b"\x89PNG\r\n\x1a\n"


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, value):
        body = json.dumps(value).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def fail(self, code, message):
        self.answer(200, {"statusCode": str(code), "error": message})

    def do_GET(self):
        data = self.server.data
        if self.path == "/api/info":
            self.answer(200, data["info"])
        elif self.path == "/api/ctrylng":
            usecase = self.headers.get("usecase")
            entries = [e for e in data["countriesLanguages"] if usecase is None or usecase in e.get("usecases", [])]
            self.answer(200, entries)
        else:
            self.answer(404, {"statusCode": "404", "error": "not found"})

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path != "/api/recognition":
            self.answer(404, {"statusCode": "404", "error": "not found"})
            return
        head = ("Content-Type: %s\r\n\r\n" % self.headers.get("Content-Type", "")).encode("latin-1")
        form = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(head + body)
        if not form.is_multipart():
            self.fail(400, "multipart form expected")
            return
        image = None
        for part in form.iter_parts():
            if part.get_param("name", header="content-disposition") == "searchimage":
                image = part.get_payload(decode=True)
        if image is None:
            self.fail(400, "searchimage missing")
        elif not image.startswith(PNG_SIGNATURE):
            self.fail(415, "searchimage is not a PNG image")
        else:
            results = []
            for entry in self.server.data["images"]:
                if self.server.images[entry["file"]] == image:
                    results.extend(entry["results"])
            self.answer(200, {"results": results})

    def log_message(self, format, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "patrec-data.json"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    with open(args.data, encoding="utf-8") as f:
        server.data = json.load(f)
    folder = os.path.dirname(os.path.abspath(args.data))
    server.images = {}
    for entry in server.data["images"]:
        with open(os.path.join(folder, entry["file"]), "rb") as f:
            server.images[entry["file"]] = f.read()
    print("listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()

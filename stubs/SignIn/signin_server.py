#!/usr/bin/env python3
# Stand-in for the sign-in service the app reaches at ProjectSettings.ServiceLocation.
# Usage: signin_server.py [--port N] [--users FILE]   (listens on 127.0.0.1; port 0 picks a free
# one, printed as "listening on <port>")
# POST /auth/login  body {"username","password","deviceId"} -> 200 token | 401
# POST /auth/renew  header "Authorization: Bearer <token>"   -> 200 new token | 401
# A token is "header.payload.signature" (base64url), the payload the app reads as TokenPayload:
# id, customerId, deviceId, userId, firstName, lastName, userRights {isRoot, identities
# {customers, experiences: [{id, role {name, rights}}]}}; signed with HMAC-SHA256 by a key made
# at start, so only this run's tokens renew.
# Users file, one user a line: <user> <password> [root] [customer:<id>:<right>,<right>...]
# [experience:<id>:<right>,...]; '#' starts a comment.
import base64, hashlib, hmac, json, os, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

KEY = os.urandom(32)


def b64(data):
    return base64.urlsafe_b64encode(data).rstrip(b"=").decode()


def read_users(path):
    users = {}
    with open(path) as f:
        for number, line in enumerate(f, 1):
            fields = line.split("#")[0].split()
            if len(fields) < 2:
                continue
            rights = {"isRoot": False, "identities": {"customers": [], "experiences": []}}
            for field in fields[2:]:
                if field == "root":
                    rights["isRoot"] = True
                    continue
                kind, ident, names = field.split(":")
                role = {"name": kind, "rights": names.split(",")}
                rights["identities"][kind + "s"].append({"id": int(ident), "role": role})
            customers = rights["identities"]["customers"]
            users[fields[0]] = {"password": fields[1], "id": number, "rights": rights,
                                "customerId": customers[0]["id"] if customers else 0}
    return users


def make_token(name, user, device_id):
    payload = {"id": user["id"], "customerId": user["customerId"], "deviceId": device_id,
               "userId": name, "firstName": name, "lastName": "", "userRights": user["rights"],
               "iat": int(time.time()), "jti": b64(os.urandom(6))}
    head = b64(json.dumps({"alg": "HS256", "typ": "JWT"}).encode()) + "." + b64(json.dumps(payload).encode())
    return head + "." + b64(hmac.new(KEY, head.encode(), hashlib.sha256).digest())


def read_token(token):
    parts = token.split(".")
    if len(parts) != 3:
        return None
    head = parts[0] + "." + parts[1]
    if not hmac.compare_digest(parts[2], b64(hmac.new(KEY, head.encode(), hashlib.sha256).digest())):
        return None
    return json.loads(base64.urlsafe_b64decode(parts[1] + "=" * (-len(parts[1]) % 4)))


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.path == "/auth/login":
            try:
                credentials = json.loads(body or b"{}")
            except ValueError:
                return self.answer(400, "bad request")
            user = USERS.get(credentials.get("username"))
            if user is None or user["password"] != credentials.get("password"):
                return self.answer(401, "invalid user or password")
            return self.answer(200, make_token(credentials["username"], user, credentials.get("deviceId", "")))
        if self.path == "/auth/renew":
            auth = self.headers.get("Authorization", "")
            payload = read_token(auth[7:]) if auth.startswith("Bearer ") else None
            user = USERS.get(payload["userId"]) if payload else None
            if user is None:
                return self.answer(401, "invalid token")
            return self.answer(200, make_token(payload["userId"], user, payload["deviceId"]))
        self.answer(404, "not found")

    def answer(self, code, text):
        data = text.encode()
        self.send_response(code)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        sys.stderr.write("signin: " + fmt % args + "\n")


if __name__ == "__main__":
    args = sys.argv[1:]
    port = int(args[args.index("--port") + 1]) if "--port" in args else 3000
    users = args[args.index("--users") + 1] if "--users" in args else os.path.join(os.path.dirname(os.path.abspath(__file__)), "users.txt")
    USERS = read_users(users)
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("listening on %d" % server.server_address[1], flush=True)
    server.serve_forever()

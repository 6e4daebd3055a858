#!/usr/bin/env python3
# Stand-in for SendGrid's mail API (v3), for this machine only: POST /v3/mail/send with an API
# key as "Authorization: Bearer ..." (401 without one) and a well-formed message (personalizations
# with recipients, a sender, a subject and content) is accepted with 202 and written, as JSON, to
# the outbox folder (.sendgrid/outbox/ at the repository's root, or SENDGRID_OUTBOX); a malformed
# message is refused with 400 and SendGrid's error shape. Nothing is sent anywhere. Standard
# library only.
# Usage: python3 sendgrid.py [PORT]  (127.0.0.1, port 8781 by default: the one of the setting SendGridHost)
import json, os, sys, time, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

raiz = os.path.dirname(os.path.dirname(os.path.dirname(os.path.abspath(__file__))))
saida = os.environ.get("SENDGRID_OUTBOX") or os.path.join(raiz, ".sendgrid", "outbox")


def erro(msg):
    """The first fault of a message, or None when it is well formed."""
    pers = msg.get("personalizations")
    if not isinstance(pers, list) or not pers:
        return "personalizations", "The personalizations field is required and must have at least one personalization."
    for p in pers:
        if not p.get("to") or not all("@" in (d.get("email") or "") for d in p["to"]):
            return "personalizations.to", "The to array is required for all personalization objects, and must have at least one email object with a valid email address."
        if not (p.get("subject") or msg.get("subject")):
            return "subject", "The subject is required. You can get around this requirement if you use a template with a subject defined or if every personalization has a subject defined."
    if "@" not in ((msg.get("from") or {}).get("email") or ""):
        return "from.email", "The from object must be provided for every email send. It is an object that requires an email parameter."
    if not msg.get("template_id") and not any(c.get("value") for c in msg.get("content") or []):
        return "content", "Unless a valid template_id is provided, the content parameter is required."
    return None


class SendGrid(BaseHTTPRequestHandler):
    def responder(self, status, corpo=None, cabecalhos=()):
        texto = json.dumps(corpo).encode("utf-8") if corpo is not None else b""
        self.send_response(status)
        for nome, valor in cabecalhos:
            self.send_header(nome, valor)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(texto)))
        self.end_headers()
        self.wfile.write(texto)

    def do_POST(self):
        corpo = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.path.split("?")[0] != "/v3/mail/send":
            return self.responder(404, {"errors": [{"message": "Not found", "field": None, "help": None}]})
        chave = self.headers.get("Authorization", "")
        if not chave.startswith("Bearer ") or not chave[7:].strip():
            return self.responder(401, {"errors": [{"message": "The provided authorization grant is invalid, expired, or revoked", "field": None, "help": None}]})
        try:
            msg = json.loads(corpo)
            falha = erro(msg) if isinstance(msg, dict) else ("", "Bad Request")
        except ValueError:
            falha = ("", "Bad Request")
        if falha:
            return self.responder(400, {"errors": [{"message": falha[1], "field": falha[0], "help": None}]})
        os.makedirs(saida, exist_ok=True)
        id_msg = uuid.uuid4().hex
        with open(os.path.join(saida, time.strftime("%Y%m%d-%H%M%S-") + id_msg + ".json"), "w", encoding="utf-8") as f:
            json.dump(msg, f, ensure_ascii=False, indent=2)
        self.responder(202, cabecalhos=[("X-Message-Id", id_msg)])


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8781), SendGrid).serve_forever()

#!/usr/bin/env python3
# Stand-in for Serpro's CNPJ API (its gateway, as ConsultaSerpro calls it), for this machine only:
# POST /token?grant_type=client_credentials with the consumer key and secret of dados.json as
# Basic auth gives a bearer token (401 for another pair); GET /consulta-cnpj-df/v2/basica/{ni}
# with a token it gave answers that company from dados.json (404 for an unknown ni, 401 for an
# unknown token). Tokens live while it runs. Standard library only.
# Usage: python3 serpro.py [PORT]  (127.0.0.1, port 8780 by default: the one of the setting SerproUrl)
import base64, json, os, secrets, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "dados.json"), encoding="utf-8") as f:
    dados = json.load(f)
basic = "Basic " + base64.b64encode(f"{dados['consumerKey']}:{dados['consumerSecret']}".encode("latin-1")).decode()
tokens = set()
CONSULTA = "/consulta-cnpj-df/v2/basica/"


class Serpro(BaseHTTPRequestHandler):
    def responder(self, status, corpo):
        texto = json.dumps(corpo, ensure_ascii=False).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(texto)))
        self.end_headers()
        self.wfile.write(texto)

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length") or 0))
        caminho, _, consulta = self.path.partition("?")
        if caminho != "/token":
            return self.responder(404, {"mensagem": "Recurso não encontrado."})
        if "grant_type=client_credentials" not in consulta:
            return self.responder(400, {"error": "unsupported_grant_type"})
        if self.headers.get("Authorization") != basic:
            return self.responder(401, {"error": "invalid_client"})
        token = secrets.token_hex(16)
        tokens.add(token)
        self.responder(200, {"access_token": token, "scope": "am_application_scope default",
                             "token_type": "Bearer", "expires_in": 3600})

    def do_GET(self):
        if not self.path.startswith(CONSULTA):
            return self.responder(404, {"mensagem": "Recurso não encontrado."})
        autorizacao = self.headers.get("Authorization", "")
        if not autorizacao.startswith("Bearer ") or autorizacao[7:] not in tokens:
            return self.responder(401, {"mensagem": "Token inválido."})
        empresa = dados["empresas"].get(self.path[len(CONSULTA):])
        if empresa is None:
            return self.responder(404, {"mensagem": "CNPJ não encontrado."})
        self.responder(200, empresa)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8780), Serpro).serve_forever()

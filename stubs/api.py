"""Stand-in for the shop's ordering API (which can't be had here): answers
POST /Api/api/printserver/{GetConfiguracao, VerificaConexao, AdquireProximaImpressao, MarcaImpresso}
in JSON, to a JSON or a form-encoded body, as FactoryAPI sends them.

    python3 stubs/api.py PORT [DATA.json]

DATA.json (default: api.json beside this file) holds the shops (Nome, Token, IdEmpresa,
xmlConfiguracao) and the print queue (IdImpressao, Nome, IdPrintServer, Texto, Impresso); a job
marked printed is saved back to it.
"""
import json
import os
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl

PREFIXO = "/Api/api/printserver/"
arquivo = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "api.json")
trava = threading.Lock()


def ler():
    with open(arquivo, encoding="utf-8") as f:
        return json.load(f)


def inteiro(valor):
    try:
        return int(valor)
    except (TypeError, ValueError):
        return 0


def atender(metodo, envio):
    """Returns (status, reason phrase or None, reply object)."""
    dados = ler()
    loja = next((e for e in dados["Empresas"] if e["Token"] == envio.get("Token")), None)
    if loja is None:
        return 407, None, {}
    if metodo == "GetConfiguracao":
        if inteiro(envio.get("IdEmpresa")) != loja["IdEmpresa"]:
            envio["Retorno"] = {"Sucesso": False, "Mensagem": "Empresa %s nao encontrada" % envio.get("IdEmpresa")}
        else:
            envio["xmlConfiguracao"] = loja["xmlConfiguracao"]
            envio["Retorno"] = {"Sucesso": True, "Mensagem": ""}
        return 200, None, envio
    if metodo == "VerificaConexao":
        envio["Nome"] = "TesteConexao" if envio.get("Nome") == loja["Nome"] else ""
        return 200, None, envio
    if metodo == "AdquireProximaImpressao":
        pendentes = [i for i in dados["Impressoes"] if not i.get("Impresso") and i["Nome"] == envio.get("Nome") == loja["Nome"]
                     and i["IdPrintServer"] == inteiro(envio.get("IdPrintServer"))]
        if not pendentes:
            envio["Nome"] = ""
            return 200, None, envio
        return 200, None, min(pendentes, key=lambda i: i["IdImpressao"])
    if metodo == "MarcaImpresso":
        id_impressao = inteiro(envio.get("IdImpressao"))
        impressao = next((i for i in dados["Impressoes"] if i["IdImpressao"] == id_impressao and i["Nome"] == loja["Nome"]), None)
        if impressao is None or impressao.get("Impresso"):
            return 500, "Impressao %d inexistente ou ja impressa" % id_impressao, {}
        impressao["Impresso"] = True
        with open(arquivo + ".novo", "w", encoding="utf-8") as f:
            json.dump(dados, f, ensure_ascii=False, indent=2)
        os.replace(arquivo + ".novo", arquivo)
        return 200, None, impressao
    return 404, None, {}


class Servidor(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            corpo = b""
            while True:
                tamanho = int(self.rfile.readline().split(b";")[0], 16)
                corpo += self.rfile.read(tamanho + 2)[:tamanho]
                if tamanho == 0:
                    break
        else:
            corpo = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        corpo = corpo.decode("utf-8-sig")
        if "form-urlencoded" in (self.headers.get("Content-Type") or ""):
            envio = dict(parse_qsl(corpo, keep_blank_values=True))
        else:
            envio = json.loads(corpo or "{}")
        metodo = self.path[len(PREFIXO):] if self.path.startswith(PREFIXO) else ""
        with trava:
            status, motivo, resposta = atender(metodo, envio)
        saida = json.dumps(resposta, ensure_ascii=False).encode("utf-8")
        self.send_response(status, motivo)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(saida)))
        self.end_headers()
        self.wfile.write(saida)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Servidor).serve_forever()

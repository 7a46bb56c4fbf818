"""Stand-in for the shop's SQL Server (which can't be had here): a small TDS server on 127.0.0.1
that System.Data.SqlClient under Mono reaches with Banco.SQLServer's connection string
(MultipleActiveResultSets=True, no encryption).

    python3 stubs/tds.py PORT

The Initial Catalog picks the database: each connection builds an sqlite3 database in memory
from the script <catalog>.sql beside this file, and every SQL batch or sp_executesql call is
handed to it; its rows go back with NULL as NULL. An unknown catalog is refused with a login
error. After the login everything runs in MARS (SMP) frames, one session per open reader.
"""
import os
import socketserver
import sqlite3
import struct
import sys

PASTA = os.path.dirname(os.path.abspath(__file__))
COLACAO = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
SYN, ACK, FIN, DATA = 1, 2, 4, 8


def ucs2(s):
    return s.encode("utf-16-le")


def b_varchar(s):
    return bytes([len(s)]) + ucs2(s)


def token(tipo, corpo):
    return bytes([tipo]) + struct.pack("<H", len(corpo)) + corpo


def done(status=0, linhas=0, comando=0):
    return b"\xfd" + struct.pack("<HHQ", status, comando, linhas)


def erro(numero, mensagem, classe=16):
    return token(0xAA, struct.pack("<iBBH", numero, 1, classe, len(mensagem)) + ucs2(mensagem)
                 + b_varchar("tds.py") + b_varchar("") + struct.pack("<i", 1))


# PRELOGIN reply: VERSION, then ENCRYPTION 2 (not supported), so that no TLS is started.
PRELOGIN = struct.pack(">BHHBHHB", 0, 11, 6, 1, 17, 1, 0xFF) + bytes([11, 0, 0, 0, 0, 0, 2])
# LOGINACK with TDS 7.4, the collation (ENVCHANGE 7), which parameterised commands need, and DONE.
LOGINACK = (token(0xAD, b"\x01" + bytes([0x74, 0, 0, 4]) + b_varchar("tds.py") + bytes([11, 0, 0, 0]))
            + token(0xE3, b"\x07\x05" + COLACAO + b"\x00") + done())


def pacotes(dados, tamanho=4096):
    """A reply message cut into TDS packets, the last one marked end of message."""
    partes = [dados[i:i + tamanho - 8] for i in range(0, len(dados), tamanho - 8)]
    return [struct.pack(">BBHHBB", 4, int(i == len(partes) - 1), len(p) + 8, 0, i + 1, 0) + p
            for i, p in enumerate(partes)]


def ler_rpc(dados):
    """sp_executesql: (statement, {name: value}) from the RPC's parameters."""
    p = struct.unpack_from("<I", dados)[0]
    tamanho_nome = struct.unpack_from("<H", dados, p)[0]
    p += 2 + (2 if tamanho_nome == 0xFFFF else 2 * tamanho_nome) + 2
    valores = []
    while p < len(dados):
        nome = dados[p + 1:p + 1 + 2 * dados[p]].decode("utf-16-le")
        p += 1 + 2 * dados[p] + 1
        tipo = dados[p]
        if tipo == 0x26:
            tamanho = dados[p + 2]
            valor = int.from_bytes(dados[p + 3:p + 3 + tamanho], "little", signed=True) if tamanho else None
            p += 3 + tamanho
        elif tipo == 0xE7:
            p += 8
            tamanho = struct.unpack_from("<H", dados, p)[0]
            valor = None if tamanho == 0xFFFF else dados[p + 2:p + 2 + tamanho].decode("utf-16-le")
            p += 2 + (0 if tamanho == 0xFFFF else tamanho)
        else:
            raise ValueError("Tipo de parametro 0x%02x nao suportado" % tipo)
        valores.append((nome, valor))
    return valores[0][1], {nome.lstrip("@"): valor for nome, valor in valores[2:]}


def resultado(cursor):
    """COLMETADATA, ROWs and DONE: integers as INTN 8, other numbers as FLTN 8, the rest NVARCHAR."""
    linhas = cursor.fetchall()
    tipos = []
    for i in range(len(cursor.description)):
        valores = [linha[i] for linha in linhas if linha[i] is not None]
        tipos.append(int if valores and all(type(v) is int for v in valores) else
                     float if valores and all(type(v) in (int, float) for v in valores) else str)
    corpo = b"\x81" + struct.pack("<H", len(tipos))
    for coluna, tipo in zip(cursor.description, tipos):
        info = {int: b"\x26\x08", float: b"\x6d\x08", str: b"\xe7\x40\x1f" + COLACAO}[tipo]
        corpo += struct.pack("<IH", 0, 1) + info + b_varchar(coluna[0])
    for linha in linhas:
        corpo += b"\xd1"
        for valor, tipo in zip(linha, tipos):
            if valor is None:
                corpo += b"\xff\xff" if tipo is str else b"\x00"
            elif tipo is str:
                corpo += struct.pack("<H", len(ucs2(str(valor)))) + ucs2(str(valor))
            else:
                corpo += b"\x08" + struct.pack("<q" if tipo is int else "<d", valor)
    return corpo + done(0x10, len(linhas), 0xC1)


class Conexao(socketserver.BaseRequestHandler):
    def ler(self, n):
        dados = b""
        while len(dados) < n:
            parte = self.request.recv(n - len(dados))
            if not parte:
                raise EOFError
            dados += parte
        return dados

    def mensagem(self):
        """One TDS message straight off the socket, as PRELOGIN and LOGIN7 come."""
        dados = b""
        while True:
            tipo, status, tamanho = struct.unpack(">BBH4x", self.ler(8))
            dados += self.ler(tamanho - 8)
            if status & 1:
                return dados

    def quadro(self, sessao, flags, estado, carga=b""):
        """An SMP frame; its window lets the client send four more frames on that session."""
        if flags == DATA:
            estado[1] += 1
        self.request.sendall(struct.pack("<BBHIII", 0x53, flags, sessao, 16 + len(carga), estado[1], estado[0] + 4) + carga)

    def handle(self):
        try:
            self.mensagem()
            self.request.sendall(pacotes(PRELOGIN)[0])
            login = self.mensagem()
            inicio, tamanho = struct.unpack_from("<HH", login, 68)
            catalogo = login[inicio:inicio + 2 * tamanho].decode("utf-16-le")
            script = os.path.join(PASTA, os.path.basename(catalogo) + ".sql")
            if not os.path.isfile(script):
                recusa = (erro(4060, 'Cannot open database "%s" requested by the login. The login failed.' % catalogo, 11)
                          + erro(18456, "Login failed.", 14) + done(2))
                self.request.sendall(b"".join(pacotes(recusa)))
                return
            banco = sqlite3.connect(":memory:")
            with open(script, encoding="utf-8") as arquivo:
                banco.executescript(arquivo.read())
            self.request.sendall(b"".join(pacotes(LOGINACK)))
            sessoes = {}
            while True:
                _, flags, sessao, tamanho, sequencia, _ = struct.unpack("<BBHIII", self.ler(16))
                carga = self.ler(tamanho - 16)
                # Per session: last sequence number received, last sent, the request so far.
                estado = sessoes.setdefault(sessao, [0, 0, b""])
                if flags == FIN:
                    del sessoes[sessao]
                if flags != DATA:
                    continue
                estado[0], estado[2] = sequencia, estado[2] + carga[8:]
                if not carga[1] & 1:
                    self.quadro(sessao, ACK, estado)
                    continue
                for pacote in pacotes(self.executar(banco, carga[0], estado[2])):
                    self.quadro(sessao, DATA, estado, pacote)
                estado[2] = b""
        except (EOFError, ConnectionError):
            pass

    def executar(self, banco, tipo, dados):
        try:
            if tipo == 1:
                sql, parametros = dados[struct.unpack_from("<I", dados)[0]:].decode("utf-16-le"), {}
            elif tipo == 3:
                sql, parametros = ler_rpc(dados)
            else:
                raise ValueError("Pacote TDS do tipo %d nao suportado" % tipo)
            return resultado(banco.execute(sql, parametros))
        except (sqlite3.Error, ValueError) as falha:
            return erro(50000, str(falha)) + done(2)


if __name__ == "__main__":
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Conexao).serve_forever()

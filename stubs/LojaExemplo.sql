-- Database of the catalog LojaExemplo, for stubs/tds.py (sqlite3): the tables and columns that
-- Banco.SQLServer reads, with a few rows.
CREATE TABLE tbEmpresa (IdEmpresa INTEGER PRIMARY KEY, Nome TEXT);
INSERT INTO tbEmpresa VALUES (1, 'Matriz Antiga'), (2, 'Pizzaria Exemplo');

CREATE TABLE pdFormaPagamento (IdFormaPagamento INTEGER PRIMARY KEY, Descricao TEXT);
INSERT INTO pdFormaPagamento VALUES (1, 'Dinheiro'), (2, 'Cartão de crédito');

CREATE TABLE pdCartao (IdCartao INTEGER PRIMARY KEY, Bandeira TEXT);
INSERT INTO pdCartao VALUES (1, 'Visa'), (2, 'Mastercard');

CREATE TABLE pdPedido (IdPedido INTEGER PRIMARY KEY, ValorEntrega REAL, ValorProdutos REAL, ValorTotal REAL,
    NomeContato TEXT, Logradouro TEXT, Bairro TEXT, Numero TEXT, TelefoneContato TEXT,
    FlagRetiradaBalcao INTEGER, IdFormaPagamento INTEGER, IdCartao INTEGER, TrocoPara REAL);
INSERT INTO pdPedido VALUES
    (10, 5.00, 32.50, 37.50, 'Maria Souza', 'Rua das Flores', 'Centro', '120', '(11) 5555-0101', 0, 2, 2, 50.00),
    (11, NULL, 12.00, 12.00, 'João Lima', NULL, NULL, NULL, '(11) 5555-0202', 1, NULL, NULL, NULL);

CREATE TABLE pdPedidoItem (IdPedidoItem INTEGER PRIMARY KEY, IdPedido INTEGER, Descricao TEXT,
    ValorUnitario REAL, Quantidade INTEGER, ValorTotal REAL);
INSERT INTO pdPedidoItem VALUES
    (1, 10, 'Pizza média calabresa', 26.50, 1, 26.50),
    (2, 10, 'Refrigerante lata', 3.00, 2, 6.00),
    (3, 11, 'Suco de laranja', 6.00, 2, 12.00);

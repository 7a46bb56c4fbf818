/*
 * Checks SQLServer's six queries against a TDS protocol stub loaded with the LojaExemplo catalog,
 * reached through EnderecoBanco and CodEmpresa in the settings. The stub is a separate python3
 * process on a free port. The test kills it itself before the card-0 case, and the finally block
 * kills it if the test stopped earlier.
 */
using PrintServer.Banco;
using PrintServer.Suporte;
using System.Linq;
using Xunit;

namespace PrintServer.Tests
{
    public class TesteBanco
    {
        /// <summary>
        /// The six queries in a row on one connection, against the TDS stand-in and the catalog
        /// stubs/LojaExemplo.sql.
        /// </summary>
        [Fact]
        public void AsSeisConsultasNumaConexao()
        {
            int porta = Apoio.PortaLivre();
            var processo = Apoio.IniciaStub("tds.py", porta);
            try
            {
                // EnderecoBanco gives the Data Source as host,port and CodEmpresa picks the
                // catalog.
                Apoio.Prepara(new Params { EnderecoAPI = "http://127.0.0.1:1", CodEmpresa = "LojaExemplo", EnderecoBanco = "127.0.0.1," + porta });
                SQLServer banco = new SQLServer();

                Empresa empresa = banco.ConsultaEmpresa(1);
                // Looking up empresa 1 returns IdEmpresa 2, so the argument is not the id that
                // comes back.
                Assert.Equal(2, empresa.IdEmpresa);
                Assert.Equal("Pizzaria Exemplo", empresa.Nome);

                pdPedidoOld pedido = banco.ConsultaPedido(10);
                Assert.Equal(new decimal?[] { 5m, 32.5m, 37.5m, 50m }, new[] { pedido.ValorEntrega, pedido.ValorProdutos, pedido.ValorTotal, pedido.TrocoPara });
                Assert.Equal("Maria Souza|Rua das Flores|Centro|120|(11) 5555-0101", string.Join("|", pedido.NomeContato, pedido.Logradouro, pedido.Bairro, pedido.Numero, pedido.TelefoneContato));
                Assert.False(pedido.FlagRetiradaBalcao);
                pdPedidoOld semCartao = banco.ConsultaPedido(11);
                // For order 11 the ids read 0 and the money values read 0, not null, unlike the
                // missing order 99, whose total is null.
                Assert.Equal(new int?[] { 0, 0 }, new[] { semCartao.IdFormaPagamento, semCartao.IdCartao });
                // A pickup order with no delivery value.
                Assert.Equal(new decimal?[] { 0m, 0m }, new[] { semCartao.ValorEntrega, semCartao.TrocoPara });
                Assert.True(semCartao.FlagRetiradaBalcao);

                var itens = banco.ConsultaPedidoItem(10);
                Assert.Equal(new[] { "Pizza média calabresa", "Refrigerante lata" }, itens.Select(i => i.Descricao));
                // Quantidade is an int? that widens to decimal?, so each item's three values
                // flatten into one sequence: 26.5 x 1 = 26.5 and 3 x 2 = 6.
                Assert.Equal(new decimal?[] { 26.5m, 1, 26.5m, 3m, 2, 6m }, itens.SelectMany(i => new[] { i.ValorUnitario, i.Quantidade, i.ValorTotal }));

                Assert.Equal("Cartão de crédito", banco.ConsultaFormaPagamento(pedido.IdFormaPagamento.Value));
                Assert.Equal("Mastercard", banco.ConsultaCartao(pedido.IdCartao.Value));
                Assert.Equal("Pizzaria Exemplo", banco.ConsultaPedidoItens(10).Nome);

                // A missing order still returns an object with null fields, a missing item list is
                // empty, and a missing payment form is an empty string.
                Assert.Null(banco.ConsultaPedido(99).ValorTotal);
                Assert.Empty(banco.ConsultaPedidoItem(99));
                Assert.Equal("", banco.ConsultaFormaPagamento(99));
                // Card 0 is answered without a query: the stand-in is gone by then.
                processo.Kill();
                processo.WaitForExit();
                Assert.Equal("", banco.ConsultaCartao(0));
            }
            finally
            {
                if (!processo.HasExited)
                    processo.Kill();
            }
        }
    }
}

/*
 * Reads company, order, order-item, payment-method and card rows from SQL Server into plain
 * objects. Constructing SQLServer opens a single connection, and every query method runs on it, so
 * the constructor must succeed before any query can be made. The order's IdFormaPagamento and
 * IdCartao, as ConsultaPedido fills them, are the keys that ConsultaFormaPagamento and
 * ConsultaCartao take, with 0 standing in for a NULL column. Missing rows give default objects,
 * empty lists or empty strings rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApi.Entities.PedFacil;

namespace PrintServer.Banco
{
    /// <summary>
    /// Holds one tbEmpresa row; the readers in this file set only IdEmpresa and Nome, and every
    /// other property stays null.
    /// </summary>
    public class Empresa
    {
        public int IdEmpresa { get; set; }
        public string Nome { get; set; }
        public int? IdGrupoPreco { get; set; }
        public short? TipoMargemLucro { get; set; }
        public int? IdEmpresaEstoque { get; set; }
        public int? IdEmpresaFinanceiro { get; set; }
        public string CNPJ { get; set; }
        public decimal? TaxaEntrega { get; set; }
        public int? KmMaximoEntrega { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int? IdMunicipio { get; set; }
        public string Path { get; set; }
        public string Telefone1 { get; set; }
        public string Telefone2 { get; set; }

        public string Email { get; set; }

        public string Instagram { get; set; }

        public string Facebook { get; set; }

        public string Logradouro { get; set; }

        public string Municipio { get; set; }

        public string UF { get; set; }

        public string Referencia { get; set; }

        public string Bairro { get; set; }

        public bool? AprovacaoDireta { get; set; }

        public string EmailAviso { get; set; }

        public string InstagramAccessToken { get; set; }

        public string InstagramClientId { get; set; }

        public decimal? TaxaIF { get; set; }

        public decimal? Mensalidade { get; set; }

        public bool? EntregaAgendada { get; set; }

        public bool? ExibeEndereco { get; set; }

        public bool? FlagExibeImagemPedido { get; set; }

        public int? IdTipoEntrega { get; set; }

        public string FrasePedido { get; set; }

        public string EmailPedido { get; set; }

        public string EmailEntrega { get; set; }

        public string EmailCancelamento { get; set; }

        public string EmailAprovacao { get; set; }
        public decimal? DescontoMaximo { get; set; }

        public int? QuantImpressaoEntrega { get; set; }
        public int? QuantImpressaoRetirada { get; set; }
        public int? EsperaEntrega { get; set; }
        public int? EsperaBalcao { get; set; }
        public bool? FlagTaxaFixa { get; set; }
        public decimal? TaxaMinima { get; set; }
        public string MensagemPagamento { get; set; }
        public string MensagemDivulgacao { get; set; }
        public decimal? MinimoPedido { get; set; }

        public bool? UtilizarBee { get; set; }
        public bool? VinculadoBee { get; set; }
        public decimal? DescontoGeral { get; set; }
        public decimal? MinimoFreteGratis { get; set; }
    }

    /// <summary>
    /// Holds one pdPedido row; ConsultaPedido fills only a subset of these properties, and the rest
    /// keep their defaults (null, or DateTime.MinValue for the two non-nullable dates).
    /// </summary>
    public class pdPedidoOld
    {
        public int IdPedido { get; set; }
        public int IdUsuario { get; set; }
        public int? IdEmpresa { get; set; }
        public DateTime DataCriacao { get; set; }
        public DateTime DataMovimento { get; set; }
        public DateTime? DataSaidaEntrega { get; set; }
        public string EnderecoEntrega { get; set; }
        public decimal? ValorProdutos { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal? ValorAdicional { get; set; }
        public decimal? ValorTotal { get; set; }
        public bool? FlagRetiradaBalcao { get; set; }
        public int? IdFormaPagamento { get; set; }
        public int? IdCartao { get; set; }
        public string NumeroCartao { get; set; }
        public string NomeTitular { get; set; }
        public int? MesValidade { get; set; }
        public int? AnoValidade { get; set; }
        public string CodigoSeguranca { get; set; }
        public string EmailContato { get; set; }
        public string NomeContato { get; set; }
        public string CpfTitular { get; set; }
        public string CpfNota { get; set; }
        public string TelefoneContato { get; set; }
        public decimal? Distancia { get; set; }
        public string Bairro { get; set; }
        public int? IdMunicipio { get; set; }
        public string Municipio { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Uf { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Logradouro { get; set; }
        public decimal? TrocoPara { get; set; }
        public int? Status { get; set; }
        public int? Impresso { get; set; }
    }

    public class SQLServer
    {
        /// <summary>
        /// The constructor opens this connection and every query method shares it; no method in
        /// this class closes it.
        /// </summary>
        public SqlConnection sqlConn;
        public SQLServer()
        {
            // The server is EnderecoBanco, or a fixed default when that parameter is null or
            // empty, and the database (Initial Catalog) is CodEmpresa. MultipleActiveResultSets
            // lets readers from several commands stay open on this one connection at the same
            // time.
            String strConn = "Data Source=" + (String.IsNullOrEmpty(PrintServer.Suporte.Parametros.parametros.EnderecoBanco) ? "sqlserver.example\\SQLSERVER" : PrintServer.Suporte.Parametros.parametros.EnderecoBanco) + ";Initial Catalog=" + PrintServer.Suporte.Parametros.parametros.CodEmpresa + ";User ID=<DB_USER>;Password=<DB_PASSWORD>;MultipleActiveResultSets=True;MultipleActiveResultSets=True;";
            sqlConn = new SqlConnection(strConn);
            // Because the connection opens here, constructing the object throws a SqlException
            // when the server cannot be reached.
            sqlConn.Open();
        }
        /// <summary>
        /// Reads every tbEmpresa row into the same object, so the last row read supplies IdEmpresa
        /// and Nome. An empty table leaves 0 and null.
        /// </summary>
        public Empresa ConsultaEmpresa(int idEmpresa)
        {
            Empresa empresa = new Empresa();
            SqlCommand command = new SqlCommand("SELECT * FROM tbEmpresa", sqlConn);
            SqlDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                empresa.IdEmpresa = Convert.ToInt32(reader["IdEmpresa"]);
                empresa.Nome = Convert.ToString(reader["Nome"]);
            }
            reader.Close();

            return empresa;
        }

        /// <summary>
        /// Returns a new object even when no row matches, with all its read fields still null. If
        /// several rows came back, the last one would win.
        /// </summary>
        public pdPedidoOld ConsultaPedido(int idPedido)
        {
            SqlCommand command = new SqlCommand("SELECT * FROM pdPedido WHERE IdPedido=@IdPedido", sqlConn);
            command.Parameters.AddWithValue("@IdPedido", idPedido);
            SqlDataReader reader = command.ExecuteReader();

            pdPedidoOld pedido = new pdPedidoOld();
            while (reader.Read())
            {
                // A NULL delivery value, as a pickup order may hold, becomes 0. The other value
                // columns have no DBNull check, so a NULL there makes Convert throw
                // InvalidCastException.
                pedido.ValorEntrega = Convert.ToDecimal(reader["ValorEntrega"] == DBNull.Value ? 0 : reader["ValorEntrega"]);
                pedido.ValorProdutos = Convert.ToDecimal(reader["ValorProdutos"]);
                pedido.ValorTotal = Convert.ToDecimal(reader["ValorTotal"]);
                pedido.NomeContato = Convert.ToString(reader["NomeContato"]);
                pedido.Logradouro = Convert.ToString(reader["Logradouro"]);
                pedido.Bairro = Convert.ToString(reader["Bairro"]);
                pedido.Numero = Convert.ToString(reader["Numero"]);
                pedido.TelefoneContato = Convert.ToString(reader["TelefoneContato"]);
                // Convert.ToBoolean maps a bit column to true or false, but it throws on DBNull
                // just as the value columns do.
                pedido.FlagRetiradaBalcao = Convert.ToBoolean(reader["FlagRetiradaBalcao"]);
                // A NULL payment method becomes 0, so ConsultaFormaPagamento then searches for key
                // 0 and returns "" unless such a row exists.
                pedido.IdFormaPagamento = Convert.ToInt32(reader["IdFormaPagamento"] == DBNull.Value ? 0 : reader["IdFormaPagamento"]);
                // A NULL card becomes 0, which makes ConsultaCartao return "" without querying.
                pedido.IdCartao = Convert.ToInt32(reader["IdCartao"] == DBNull.Value ? 0 : reader["IdCartao"]);
                // A NULL change amount becomes 0, so a caller cannot tell "no change requested"
                // apart from a stored zero.
                pedido.TrocoPara = Convert.ToDecimal(reader["TrocoPara"] == DBNull.Value ? 0 : reader["TrocoPara"]);
            }
            reader.Close();
            return pedido;
        }

        /// <summary>
        /// Builds one item object per matching pdPedidoItem row, in reader order, and returns an
        /// empty list for an order with no items. ValorTotal is copied from the column rather than
        /// computed from ValorUnitario times Quantidade.
        /// </summary>
        public List<pdPedidoItemOld> ConsultaPedidoItem(int idPedido)
        {

            SqlCommand command = new SqlCommand("SELECT * FROM pdPedidoItem WHERE IdPedido=@IdPedido", sqlConn);
            command.Parameters.AddWithValue("@IdPedido", idPedido);
            SqlDataReader reader = command.ExecuteReader();

            List<pdPedidoItemOld> pedidos = new List<pdPedidoItemOld>();
            while (reader.Read())
            {
                pdPedidoItemOld pedido = new pdPedidoItemOld();
                pedido.Descricao = Convert.ToString(reader["Descricao"]);
                pedido.ValorUnitario = Convert.ToDecimal(reader["ValorUnitario"]);
                pedido.Quantidade = Convert.ToInt32(reader["Quantidade"]);
                pedido.ValorTotal = Convert.ToDecimal(reader["ValorTotal"]);

                pedidos.Add(pedido);
            }
            reader.Close();
            return pedidos;
        }

        /// <summary>
        /// Returns the Descricao of the first matching pdFormaPagamento row, or "" when there is
        /// none.
        /// </summary>
        public String ConsultaFormaPagamento(int idFormaPagamento)
        {
            SqlCommand command = new SqlCommand("SELECT * FROM pdFormaPagamento WHERE IdFormaPagamento=@IdFormaPagamento", sqlConn);
            command.Parameters.AddWithValue("@IdFormaPagamento", idFormaPagamento);
            // The using statement covers the whole while loop, so the reader is disposed on the
            // loop's exit path as well.
            using (SqlDataReader reader = command.ExecuteReader())
            while (reader.Read())
            {
                // Returning from inside the loop still closes the reader.
                return Convert.ToString(reader["Descricao"]);

            }

            // This line is reached only when the query returned no row.
            return "";
        }

        /// <summary>
        /// Returns the Bandeira of the first matching pdCartao row, or "" when there is none.
        /// </summary>
        public String ConsultaCartao(int idCartao)
        {

            // A zero id is the value ConsultaPedido stores for a NULL IdCartao, so it skips the
            // database round trip and returns "" directly.
            if (idCartao == 0)
                return "";

            SqlCommand command = new SqlCommand("SELECT * FROM pdCartao WHERE idCartao=@IdCartao", sqlConn);
            command.Parameters.AddWithValue("@IdCartao", idCartao);
            using (SqlDataReader reader = command.ExecuteReader())
            while (reader.Read())
            {
                return Convert.ToString(reader["Bandeira"]);

            }

            return "";
        }

        /// <summary>
        /// Builds its Empresa the same way ConsultaEmpresa does: from the last tbEmpresa row read,
        /// filling only IdEmpresa and Nome.
        /// </summary>
        public Empresa ConsultaPedidoItens(int idPedido)
        {
            Empresa empresa = new Empresa();
            SqlCommand command = new SqlCommand("SELECT * FROM tbEmpresa", sqlConn);
            SqlDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                empresa.IdEmpresa = Convert.ToInt32(reader["IdEmpresa"]);
                empresa.Nome = Convert.ToString(reader["Nome"]);
            }
            reader.Close();

            return empresa;
        }
    }
}

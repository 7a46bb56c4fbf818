/*
 * Holds one company's settings as a plain property bag with no behaviour of its own: identity and
 * address, contact channels, integration codes and tokens, texts for orders and e-mails, and
 * several parallel sets of delivery fee fields. Nearly every value-type property is nullable, so
 * an unset value stays null instead of becoming zero or false.
 */
using PrintServer.Suporte;
using static PrintServer.Suporte.Parametros;
using System;

namespace PrintServer.MisaLor
{
    /// <summary>
    /// Has no constructor logic or validation, and every property is a public auto-property.
    /// Callers can set any subset, and readers must handle null on every nullable member.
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
        /// <summary>
        /// TaxaEntrega, KmMaximoEntrega, TaxaMinima and FlagTaxaFixa form the first of five
        /// parallel sets. The sets numbered 2 to 5 further down repeat the same four fields, and
        /// the class itself neither orders nor relates them.
        /// </summary>
        public decimal? TaxaEntrega { get; set; }
        public int? KmMaximoEntrega { get; set; }
        /// <summary>
        /// Latitude and Longitude are strings, so any numeric use needs parsing, and the decimal
        /// separator depends on how the value was stored.
        /// </summary>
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
        public string Numero { get; set; }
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
        public string CodigoVinculoBee { get; set; }
        public decimal? DescontoGeral { get; set; }
        public decimal? MinimoFreteGratis { get; set; }
        public string Responsavel { get; set; }
        public string WhatsAviso { get; set; }
        /// <summary>
        /// TimeSpan? holds a duration such as 18:30:00, not a date, and is null when unset.
        /// HorarioInicioEntregaT2 further down has the same type and starts a second group of fee
        /// sets.
        /// </summary>
        public TimeSpan? HorarioInicioEntrega { get; set; }
        public int? DistanciaInicialBee { get; set; }
        public string PixelFacebook { get; set; }
        public string GoogleAds { get; set; }
        public decimal? DistanciaEntregaGratis { get; set; }
        public string Cep { get; set; }
        /// <summary>
        /// In sets 2 to 5, each number lines up across TaxaMinimaN, FlagTaxaFixaN, TaxaEntregaN and
        /// KmMaximoEntregaN. Changing one set means touching all four properties with the same
        /// number.
        /// </summary>
        public decimal? TaxaMinima2 { get; set; }
        public decimal? TaxaMinima3 { get; set; }
        public decimal? TaxaMinima4 { get; set; }
        public decimal? TaxaMinima5 { get; set; }
        public bool? FlagTaxaFixa2 { get; set; }
        public bool? FlagTaxaFixa3 { get; set; }
        public bool? FlagTaxaFixa4 { get; set; }
        public bool? FlagTaxaFixa5 { get; set; }
        public decimal? TaxaEntrega2 { get; set; }
        public decimal? TaxaEntrega3 { get; set; }
        public decimal? TaxaEntrega4 { get; set; }
        public decimal? TaxaEntrega5 { get; set; }
        public int? KmMaximoEntrega2 { get; set; }
        public int? KmMaximoEntrega3 { get; set; }
        public int? KmMaximoEntrega4 { get; set; }
        public int? KmMaximoEntrega5 { get; set; }
        public string TokenWhatSmart { get; set; }
        public string CodigoVinculoEE { get; set; }
        public bool? VinculadoEE { get; set; }
        public string CssPersonalizado { get; set; }
        public bool? FlagExibeEsgotado { get; set; }
        public int? IdFranqueado { get; set; }
        public int? IdVendedor { get; set; }
        public int? DDD { get; set; }
        /// <summary>
        /// DataInativo, DataImagens and DataCadastro are nullable DateTime values, and this class
        /// sets no kind or time zone on them.
        /// </summary>
        public DateTime? DataInativo { get; set; }
        public DateTime? DataImagens { get; set; }
        public string NomeFranqueado { get; set; }
        public bool? IsEmailConfirmado { get; set; }
        public bool? IsWhatsConfirmado { get; set; }
        public string FacebookDomainVerification { get; set; }
        public int? IdTipoEst { get; set; }
        public int? IdCatEst { get; set; }
        public bool? TemImgDiv { get; set; }
        public string DescBusca { get; set; }
        /// <summary>
        /// A second group of five sets, suffixed T21 to T25, with the same four fields as the first
        /// group plus its own start time. Keep both groups aligned when adding a field.
        /// </summary>
        public TimeSpan? HorarioInicioEntregaT2 { get; set; }
        public decimal? TaxaMinimaT21 { get; set; }
        public decimal? TaxaMinimaT22 { get; set; }
        public decimal? TaxaMinimaT23 { get; set; }
        public decimal? TaxaMinimaT24 { get; set; }
        public decimal? TaxaMinimaT25 { get; set; }
        public bool? FlagTaxaFixaT21 { get; set; }
        public bool? FlagTaxaFixaT22 { get; set; }
        public bool? FlagTaxaFixaT23 { get; set; }
        public bool? FlagTaxaFixaT24 { get; set; }
        public bool? FlagTaxaFixaT25 { get; set; }
        public decimal? TaxaEntregaT21 { get; set; }
        public decimal? TaxaEntregaT22 { get; set; }
        public decimal? TaxaEntregaT23 { get; set; }
        public decimal? TaxaEntregaT24 { get; set; }
        public decimal? TaxaEntregaT25 { get; set; }
        public int? KmMaximoEntregaT21 { get; set; }
        public int? KmMaximoEntregaT22 { get; set; }
        public int? KmMaximoEntregaT23 { get; set; }
        public int? KmMaximoEntregaT24 { get; set; }
        public int? KmMaximoEntregaT25 { get; set; }
        public DateTime? DataCadastro { get; set; }
        /// <summary>
        /// DS carries a whole System.Data.DataSet alongside the flat fields. The class has no code
        /// that fills or reads it, so its tables depend entirely on whoever assigns it.
        /// </summary>
        public System.Data.DataSet DS { get; set; }
    }
}

namespace PrintServer.Suporte
{
    /// <summary>
    /// Settings kept in parametrosIFPrintServer.conf as JSON; Parametros loads and saves them.
    /// </summary>
    public class Params
    {
        /// <summary>
        /// Empty when the file leaves it out, which asks for it at the start.
        /// </summary>
        public string EnderecoAPI { get; set; } = "";
        public string Token { get; set; }
        /// <summary>
        /// Catalog opened by Banco.SQLServer.
        /// </summary>
        public string CodEmpresa { get; set; }
        /// <summary>
        /// Data Source of the shop's SQL Server, such as "127.0.0.1,14330"; empty keeps the
        /// server that Banco.SQLServer names.
        /// </summary>
        public string EnderecoBanco { get; set; }
        public bool TocarSom { get; set; }
        public bool NaoImprimir { get; set; }
        public bool ImpressaoESC { get; set; }
        public int MargemEsquerda { get; set; }
        public int NumCopias { get; set; }
        public int ScaleMode { get; set; }
        public int Zoom { get; set; }
        public int Tipo { get; set; }
        public int TipoAlerta { get; set; }
        public int Colunas { get; set; }
        public int IdPrintServer { get; set; }
    }
}

/*
 * Data shapes for the configuration call: ConfiguracaoSatBO carries the shop id, name and token
 * and brings back the configuration XML, while RetornoBO reports success with a message.
 */
namespace PrintServer.MisaLor
{
    /// <summary>
    /// Request and reply of GetConfiguracao.
    /// </summary>
    public class ConfiguracaoSatBO
    {
        public int IdEmpresa { get; set; }
        public string Nome { get; set; }
        public string Token { get; set; }
        public string xmlConfiguracao { get; set; }
        public RetornoBO Retorno { get; set; }
    }

    public class RetornoBO
    {
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
    }
}

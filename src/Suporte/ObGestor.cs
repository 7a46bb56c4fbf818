using PrintServer.MisaLor;

namespace PrintServer.Suporte
{
    /// <summary>
    /// What one pass works with: its log and the API client that writes to it.
    /// </summary>
    public class ObGestor
    {
        public LogFile log;
        public FactoryAPI gerAPI;

        public void inicializar()
        {
            inicializar("");
        }

        /// <summary>
        /// The name goes into the log file's name, after Parametros.EnderecoLog.
        /// </summary>
        public void inicializar(string nome)
        {
            log = new LogFile(Parametros.EnderecoLog + nome);
            gerAPI = new FactoryAPI(log);
        }

        public void finalizar()
        {
            log.fechar();
        }
    }
}

using PrintServer.Suporte;
using System;

namespace PrintServer
{
    public static class Program
    {
        /// <summary>
        /// Connection state shared with ConfiguracaoAPI.AdquireProximaImpressao, which backs off
        /// while it is false.
        /// </summary>
        public static bool SucessoConexao = true;
        public static int TentativaFalha = 0;
        public static DateTime? TempoFalha = null;

        [STAThread]
        static void Main()
        {
            new Parametros();
            new GerenteEtapasInter(1).iniciar();
        }
    }
}

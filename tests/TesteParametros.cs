using Newtonsoft.Json;
using PrintServer.MisaLor;
using PrintServer.Suporte;
using System.IO;
using Xunit;

namespace PrintServer.Tests
{
    public class TesteParametros
    {
        [Fact]
        public void GravaOPadraoCarregaOArquivoESalva()
        {
            string pasta = Apoio.Prepara(null);
            string arquivo = Path.Combine(pasta, "parametrosIFPrintServer.conf");
            Params padrao = JsonConvert.DeserializeObject<Params>(File.ReadAllText(arquivo));
            Assert.Equal("https://www.loja.example/c/#suaempresa#", padrao.EnderecoAPI);
            Assert.True(padrao.ImpressaoESC);
            Assert.Equal(2, padrao.Zoom);

            Apoio.Prepara(new Params { EnderecoAPI = "http://127.0.0.1:1", ScaleMode = 0, MargemEsquerda = 5, Zoom = 3, Colunas = 2 });
            // With ScaleMode 0, the margin and zoom read back as 0 in memory while Colunas keeps
            // 2, yet the file on disk still holds MargemEsquerda 5.
            Assert.Equal(0, Parametros.parametros.MargemEsquerda);
            Assert.Equal(0, Parametros.parametros.Zoom);
            Assert.Equal(2, Parametros.parametros.Colunas);
            // EnderecoParam uses backslashes; swapping them for slashes makes the path usable on a
            // Unix test host.
            Assert.Contains("\"MargemEsquerda\":5", File.ReadAllText(Parametros.EnderecoParam.Replace('\\', '/')));

            Parametros.parametros.Token = "novo";
            Parametros.SalvarParametros();
            new Parametros();
            Assert.Equal("novo", Parametros.parametros.Token);
        }

        /// <summary>
        /// An empty, malformed or address-less file leaves settings with an empty address, and a
        /// print pass still runs on them.
        /// </summary>
        [Fact]
        public void ArquivoVazioMalformadoOuSemEnderecoDeixaParametrosParaOPasse()
        {
            foreach (string conteudo in new[] { "", "{\"EnderecoAPI\":", "{\"Token\":\"x\"}" })
            {
                string pasta = Apoio.Prepara(null);
                File.WriteAllText(Path.Combine(pasta, "parametrosIFPrintServer.conf"), conteudo);
                // The static is cleared first, so the load cannot keep values from the earlier
                // Prepara.
                Parametros.parametros = null;
                new Parametros();
                Assert.Equal("", Parametros.parametros.EnderecoAPI);

                ObGestor gestor = new ObGestor();
                gestor.inicializar();
                // The pass runs with an empty API address and must not throw; it logs a
                // configuration failure instead.
                new GerenteImpressao(gestor).iniciar();
                gestor.finalizar();
                Assert.Contains("FALHA getConfiguracao", Apoio.Log(pasta));
            }
        }

        [Fact]
        public void ToDoubleDaZeroParaVazioEMenosUmParaTextoComLog()
        {
            string pasta = Apoio.Prepara(new Params { EnderecoAPI = "http://127.0.0.1:1" });
            LogFile log = new LogFile(Parametros.EnderecoLog);
            // Empty or blank input gives 0 with no log line; text that does not parse gives -1 and
            // a log line naming the text.
            Assert.Equal(0, Parametros.ToDouble("", log));
            Assert.Equal(0, Parametros.ToDouble(" ", log));
            Assert.Equal(-1, Parametros.ToDouble("abc", log));
            log.fechar();
            Assert.Contains("FALHA PASSANDO VALOR PARA DOUBLE[abc]", Apoio.Log(pasta));
        }
    }
}

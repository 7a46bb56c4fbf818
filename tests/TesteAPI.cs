/*
 * Tests the API client classes against a local HTTP stub. Each test starts an ApiStub seeded with
 * its jobs, loads its settings with Apoio.Prepara, and only then builds an ObGestor, so that calls
 * write to the log that Apoio.Log reads. The tests cover reading a shop's configuration, the
 * connection check, taking and marking jobs, the failure backoff kept in Program's static
 * counters, and FactoryAPI's request helpers. Settings are changed in place through
 * Parametros.parametros between calls, so the order of steps inside each test matters.
 */
using PrintServer.MisaLor;
using PrintServer.Suporte;
using System;
using Xunit;

namespace PrintServer.Tests
{
    /// <summary>
    /// ConfiguracaoAPI and FactoryAPI against the API stand-in, with Parametros loaded and an
    /// ObGestor as a pass makes them.
    /// </summary>
    public class TesteAPI
    {
        static ObGestor Gestor()
        {
            ObGestor gestor = new ObGestor();
            gestor.inicializar();
            return gestor;
        }

        /// <summary>
        /// Gives a port that was free a moment ago, so nothing listens there and a call fails at
        /// the transport level.
        /// </summary>
        static string SemServidor()
        {
            return "http://127.0.0.1:" + Apoio.PortaLivre();
        }

        [Fact]
        public void GetConfiguracaoDaOXmlOuVazioComAMensagemEFalhaDeTransporteSobe()
        {
            using (var api = new ApiStub())
            {
                // The gestor is built after Prepara, so its log lands in the new working folder
                // that Apoio.Log(pasta) reads.
                string pasta = Apoio.Prepara(api.Parametros());
                ObGestor gestor = Gestor();
                // Shop 7 under the stub's name returns exactly the xmlConfiguracao the stub was
                // seeded with.
                Assert.Equal("<Configuracao loja=\"7\"/>", new ConfiguracaoAPI().getConfiguracao(ApiStub.IdEmpresa, api.Nome, gestor));
                // An unknown shop id gives an empty string rather than an exception, and the
                // reply's message goes to the log.
                Assert.Equal("", new ConfiguracaoAPI().getConfiguracao(99, api.Nome, gestor));
                Assert.Contains("Empresa 99 nao encontrada", Apoio.Log(pasta));

                // With the live settings pointed at a dead port, the transport failure is logged
                // as a FALHA line and then rises to the caller, unlike the not-found case above.
                Parametros.parametros.EnderecoAPI = SemServidor();
                Assert.ThrowsAny<Exception>(() => new ConfiguracaoAPI().getConfiguracao(ApiStub.IdEmpresa, api.Nome, gestor));
                Assert.Contains("FALHA getConfiguracao", Apoio.Log(pasta));
            }
        }

        [Fact]
        public void VerificaConexaoSoComLojaETokenConhecidos()
        {
            using (var api = new ApiStub())
            {
                string pasta = Apoio.Prepara(api.Parametros());
                ObGestor gestor = Gestor();
                // True only when the stub knows both the shop name and the token held in
                // Parametros.
                Assert.True(new ConfiguracaoAPI().VerificaConexao(gestor));

                // A wrong token makes the check return false, and the log then holds a FALHA
                // getConfiguracao line.
                Parametros.parametros.Token = "errado";
                Assert.False(new ConfiguracaoAPI().VerificaConexao(gestor));
                Assert.Contains("FALHA getConfiguracao", Apoio.Log(pasta));

                Parametros.parametros.Token = ApiStub.Token;
                Parametros.parametros.EnderecoAPI = SemServidor();
                // A transport failure is reported here as false, whereas getConfiguracao throws
                // it.
                Assert.False(new ConfiguracaoAPI().VerificaConexao(gestor));
            }
        }

        [Fact]
        public void AdquireAProximaEMarcaImpressoATiraDaFila()
        {
            using (var api = new ApiStub("PRIMEIRO", "SEGUNDO"))
            {
                Apoio.Prepara(api.Parametros());
                ObGestor gestor = Gestor();
                ConfiguracaoAPI configuracao = new ConfiguracaoAPI();
                // Jobs come back in id order, so the first call yields job 1.
                ImpressaoPS primeira = configuracao.AdquireProximaImpressao(gestor);
                Assert.Equal("PRIMEIRO", primeira.Texto);
                // MarcaImpresso returns the job as the API echoes it back.
                Assert.Equal(1, configuracao.MarcaImpresso(gestor, primeira).IdImpressao);

                ImpressaoPS segunda = configuracao.AdquireProximaImpressao(gestor);
                Assert.Equal(2, segunda.IdImpressao);
                configuracao.MarcaImpresso(gestor, segunda);
                // Once both jobs are marked, the queue is empty and the reply becomes null.
                Assert.Null(configuracao.AdquireProximaImpressao(gestor));

                // Marking an unknown id returns null instead of throwing.
                Assert.Null(configuracao.MarcaImpresso(gestor, new ImpressaoPS { IdImpressao = 99 }));
            }
        }

        [Fact]
        public void AdquireRecuaComCerquilhaEDepoisDeOnzeFalhasPorCincoMinutos()
        {
            using (var api = new ApiStub("NA FILA"))
            {
                Apoio.Prepara(api.Parametros(p => p.EnderecoAPI = api.Endereco + "/#loja"));
                ObGestor gestor = Gestor();
                ConfiguracaoAPI configuracao = new ConfiguracaoAPI();
                // A call would fail, and with a '#' a failure starts the backoff at once.
                Assert.Null(configuracao.AdquireProximaImpressao(gestor));
                Assert.True(Program.SucessoConexao);

                Parametros.parametros.EnderecoAPI = SemServidor();
                // The first ten failures only count: TentativaFalha climbs from 1 to 10 while
                // SucessoConexao stays true.
                for (int i = 1; i <= 10; i++)
                {
                    Assert.Null(configuracao.AdquireProximaImpressao(gestor));
                    Assert.Equal(i, Program.TentativaFalha);
                }
                Assert.True(Program.SucessoConexao);
                // The eleventh failure flips SucessoConexao to false and stamps TempoFalha, which
                // starts the five-minute pause.
                Assert.Null(configuracao.AdquireProximaImpressao(gestor));
                Assert.False(Program.SucessoConexao);
                Assert.NotNull(Program.TempoFalha);

                Parametros.parametros.EnderecoAPI = api.Endereco;
                // Back on the working address, the job is still not returned because the pause has
                // not run out.
                Assert.Null(configuracao.AdquireProximaImpressao(gestor));
                // Moving TempoFalha five minutes back ends the pause without waiting.
                Program.TempoFalha = DateTime.Now.AddMinutes(-5);
                Assert.Equal("NA FILA", configuracao.AdquireProximaImpressao(gestor).Texto);
                // A successful call resets the failure counter and clears TempoFalha.
                Assert.Equal(0, Program.TentativaFalha);
                Assert.Null(Program.TempoFalha);
            }
        }

        [Fact]
        public void ExecutaConsultaTermina407E500NaMesmaExcecaoDepoisDoLog()
        {
            using (var api = new ApiStub())
            {
                string pasta = Apoio.Prepara(api.Parametros());
                ObGestor gestor = Gestor();
                // As the test name says, the stub answers a wrong token with 407 and an unknown
                // job with 500. Both surface as the same generic exception message, and each is
                // logged once before throwing.
                Exception negado = Assert.ThrowsAny<Exception>(() => gestor.gerAPI.executaConsulta("VerificaConexao", new ImpressaoPS { Nome = api.Nome, Token = "errado" }));
                Exception erro = Assert.ThrowsAny<Exception>(() => gestor.gerAPI.executaConsulta("MarcaImpresso", new ImpressaoPS { IdImpressao = 99, Token = ApiStub.Token }));
                Assert.StartsWith("Falha na comunicação com o serviço MisaLor API", negado.Message);
                Assert.Equal(negado.Message, erro.Message);
                // Splitting on the marker and subtracting one counts its occurrences: two markers
                // give three pieces.
                Assert.Equal(2, Apoio.Log(pasta).Split(new[] { "Falha [FactoryAPI.executaConsulta]" }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void ExecutaConsulta0PostaOFormularioComTokenDuasVezes()
        {
            using (var api = new ApiStub())
            {
                Apoio.Prepara(api.Parametros());
                // The token for the raw post is set on Parametros.TokenAcessoPS directly, before
                // any call.
                Parametros.TokenAcessoPS = ApiStub.Token;
                FactoryAPI fabrica = Gestor().gerAPI;
                // Two rounds on the same FactoryAPI, adding the parameter again each time; the
                // second post must also succeed.
                for (int i = 0; i < 2; i++)
                {
                    fabrica.AddParametros("Nome", api.Nome);
                    Assert.True(fabrica.executaConsulta0("/Api/api/printserver/VerificaConexao"));
                    // getResposta gives the body of the last request as text, in the stub's JSON
                    // formatting.
                    Assert.Contains("\"Nome\": \"TesteConexao\"", fabrica.getResposta());
                }
            }
        }
    }
}

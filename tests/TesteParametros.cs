using Newtonsoft.Json;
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
            Assert.Equal(0, Parametros.parametros.MargemEsquerda);
            Assert.Equal(0, Parametros.parametros.Zoom);
            Assert.Equal(2, Parametros.parametros.Colunas);
            Assert.Contains("\"MargemEsquerda\":5", File.ReadAllText(Parametros.EnderecoParam.Replace('\\', '/')));

            Parametros.parametros.Token = "novo";
            Parametros.SalvarParametros();
            new Parametros();
            Assert.Equal("novo", Parametros.parametros.Token);
        }

        [Fact]
        public void ToDoubleDaZeroParaVazioEMenosUmParaTextoComLog()
        {
            string pasta = Apoio.Prepara(new Params { EnderecoAPI = "http://127.0.0.1:1" });
            LogFile log = new LogFile(Parametros.EnderecoLog);
            Assert.Equal(0, Parametros.ToDouble("", log));
            Assert.Equal(0, Parametros.ToDouble(" ", log));
            Assert.Equal(-1, Parametros.ToDouble("abc", log));
            log.fechar();
            Assert.Contains("FALHA PASSANDO VALOR PARA DOUBLE[abc]", Apoio.Log(pasta));
        }
    }
}

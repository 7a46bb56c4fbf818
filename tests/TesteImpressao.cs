/*
 * Drives print passes against the API stub. GerenteEtapasInter(1).AguardaTimer runs one pass that
 * takes one job, and the PDFs the print queue writes show what was printed. A second test names a
 * printer that does not exist, so the print error escapes GerenteImpressao.iniciar before
 * MarcaImpresso and the job stays in the queue.
 */
using PrintServer.MisaLor;
using PrintServer.Suporte;
using System;
using Xunit;

namespace PrintServer.Tests
{
    public class TesteImpressao
    {
        [Fact]
        public void UmaPassadaImprimeEMarcaNaoImprimirSoMarcaFilaVaziaNadaFaz()
        {
            using (var api = new ApiStub("SO MARCAR", "PEDIDO 42\n1 x Pizza   45,00"))
            {
                // With NaoImprimir set, the first pass marks job 1 without printing it.
                Apoio.Prepara(api.Parametros(p => p.NaoImprimir = true));
                string[] antes = Apoio.Pdfs();
                new GerenteEtapasInter(1).AguardaTimer();
                Assert.True(api.Impresso(1));
                Assert.False(api.Impresso(2));

                Parametros.parametros.NaoImprimir = false;
                new GerenteEtapasInter(1).AguardaTimer();
                Assert.True(api.Impresso(2));
                // A third pass on an empty queue must do nothing.
                new GerenteEtapasInter(1).AguardaTimer();

                // CUPS prints in order, so a PDF of the first job would already be there.
                Assert.Equal(new[] { "PEDIDO 42 1 x Pizza 45,00" }, Apoio.EsperaPdf(antes, "PEDIDO 42\n1 x Pizza   45,00"));
            }
        }

        [Fact]
        public void FalhaAoImprimirDeixaAImpressaoNaFila()
        {
            using (var api = new ApiStub("SEM IMPRESSORA"))
            {
                Apoio.Prepara(api.Parametros());
                Parametros.Impressora = "ImpressoraQueNaoExiste";
                ObGestor gestor = new ObGestor();
                gestor.inicializar();
                Assert.ThrowsAny<Exception>(() => new GerenteImpressao(gestor).iniciar());
                gestor.finalizar();
                Assert.False(api.Impresso(1));
            }
        }
    }
}

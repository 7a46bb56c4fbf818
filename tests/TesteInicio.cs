/*
 * Runs the built program end to end, first in an empty folder and then against the API stub. In
 * the empty folder it writes a default settings file whose address keeps a placeholder, and it
 * stays alive. Against the stub it must print each of two jobs exactly once. Each run is started
 * under setsid, so the whole process group, xvfb-run and mono included, can be killed with one
 * negative-pid kill.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace PrintServer.Tests
{
    public class TesteInicio
    {
        /// <summary>
        /// Starts PrintServer.exe as the README does (xvfb-run, MONO_IOMAP=all from the test run)
        /// in its own process group, so that the whole group can be stopped.
        /// </summary>
        static Process Inicia(string pasta)
        {
            return Process.Start(new ProcessStartInfo("setsid", "xvfb-run -a mono \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintServer.exe") + "\"") { WorkingDirectory = pasta, UseShellExecute = false });
        }

        static void Encerra(Process processo)
        {
            // The minus before the id addresses the whole process group that setsid created; the
            // parent Process is then waited for.
            Process.Start("kill", "-KILL -- -" + processo.Id).WaitForExit();
            processo.WaitForExit();
        }

        [Fact]
        public void SemParametrosGravaOPadraoEComApiImprimeCadaImpressaoUmaVez()
        {
            string pasta = Apoio.NovaPasta();
            Process programa = Inicia(pasta);
            try
            {
                Apoio.Espera(() => File.Exists(Path.Combine(pasta, "parametrosIFPrintServer.conf")), "o arquivo de parâmetros");
                Thread.Sleep(3000);
                // The warning waits for its click, and it did not fail.
                Assert.False(programa.HasExited);
                Assert.DoesNotContain("FALHOU PARAMETROS", Apoio.Log(pasta));
                Assert.Contains("#suaempresa#", File.ReadAllText(Path.Combine(pasta, "parametrosIFPrintServer.conf")));
            }
            finally
            {
                Encerra(programa);
            }

            using (var api = new ApiStub("INICIO UM\nPizza 45,00", "INICIO DOIS\nSuco 8,00"))
            {
                pasta = Apoio.Prepara(api.Parametros());
                string[] antes = Apoio.Pdfs();
                programa = Inicia(pasta);
                try
                {
                    Apoio.Espera(() => api.Impresso(1) && api.Impresso(2), "as duas impressões marcadas", 60);
                    Apoio.EsperaPdf(antes, "INICIO DOIS\nSuco 8,00");
                    // Extra wait so that a second print of either job would show up before the
                    // PDFs are counted.
                    Thread.Sleep(5000);
                }
                finally
                {
                    Encerra(programa);
                }
                var novos = Apoio.Pdfs().Except(antes).Select(Apoio.TextoPdf).OrderBy(t => t).ToList();
                // Sorted texts with exactly one PDF per job, so a job printed twice would add a
                // third entry.
                Assert.Equal(new[] { "INICIO DOIS Suco 8,00", "INICIO UM Pizza 45,00" }, novos);
            }
        }
    }
}

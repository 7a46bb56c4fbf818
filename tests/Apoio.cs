using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrintServer.Suporte;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The settings and Program's counters are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrintServer.Tests
{
    /// <summary>
    /// Working folders, the stand-ins in stubs/ and the PDFs of the CUPS-PDF queue.
    /// </summary>
    static class Apoio
    {
        public static readonly string Raiz = AcharRaiz(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string PastaPdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        static string AcharRaiz(string pasta)
        {
            return Directory.Exists(Path.Combine(pasta, "stubs")) ? pasta : AcharRaiz(Path.GetDirectoryName(pasta.TrimEnd('/')));
        }

        /// <summary>
        /// A new working folder holding these settings (none when null), loaded as the program
        /// loads them, with Program's counters as at the start.
        /// </summary>
        public static string Prepara(Params parametros)
        {
            string pasta = NovaPasta();
            Directory.SetCurrentDirectory(pasta);
            if (parametros != null)
                File.WriteAllText(Path.Combine(pasta, "parametrosIFPrintServer.conf"), JsonConvert.SerializeObject(parametros));
            Program.SucessoConexao = true;
            Program.TentativaFalha = 0;
            Program.TempoFalha = null;
            Parametros.Impressora = "";
            new Parametros();
            return pasta;
        }

        public static string NovaPasta()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PrintServerTeste_" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public static string Log(string pasta)
        {
            string log = Path.Combine(pasta, "Log");
            if (!Directory.Exists(log))
                return "";
            return string.Concat(Directory.GetFiles(log).Select(arquivo =>
            {
                using (var leitor = new StreamReader(new FileStream(arquivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return leitor.ReadToEnd();
            }));
        }

        public static int PortaLivre()
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            return porta;
        }

        /// <summary>
        /// Starts a stand-in of stubs/ and waits until it listens on the port.
        /// </summary>
        public static Process IniciaStub(string script, int porta, string argumento = "")
        {
            var processo = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Raiz, "stubs", script) + "\" " + porta + " " + argumento) { UseShellExecute = false });
            Espera(() =>
            {
                try { using (new TcpClient("127.0.0.1", porta)) return true; }
                catch (SocketException) { return false; }
            }, "o stand-in " + script);
            return processo;
        }

        public static void Espera(Func<bool> condicao, string oQue, int segundos = 30)
        {
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                Assert.True(DateTime.Now < limite, "Esperou demais por " + oQue);
                Thread.Sleep(200);
            }
        }

        public static string[] Pdfs()
        {
            return Directory.Exists(PastaPdf) ? Directory.GetFiles(PastaPdf, "*.pdf") : new string[0];
        }

        /// <summary>
        /// Text of a PDF that CUPS-PDF wrote, with runs of blanks made one; null while it is not
        /// yet readable.
        /// </summary>
        public static string TextoPdf(string arquivo)
        {
            var processo = Process.Start(new ProcessStartInfo("pdftotext", "\"" + arquivo + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string texto = processo.StandardOutput.ReadToEnd();
            processo.WaitForExit();
            return processo.ExitCode == 0 ? Normaliza(texto) : null;
        }

        public static string Normaliza(string texto)
        {
            return string.Join(" ", texto.Split(new[] { ' ', '\n', '\r', '\f', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Texts of the PDFs that are not in antes, once one holds the given text.
        /// </summary>
        public static List<string> EsperaPdf(string[] antes, string texto)
        {
            List<string> novos = null;
            Espera(() =>
            {
                novos = Pdfs().Except(antes).Select(TextoPdf).ToList();
                return novos.Contains(Normaliza(texto));
            }, "o PDF de \"" + texto + "\"", 60);
            return novos;
        }
    }

    /// <summary>
    /// The API stand-in on a free port, with one shop and its queue in a data file of its own.
    /// </summary>
    class ApiStub : IDisposable
    {
        public const string Token = "token-teste";
        public const int IdEmpresa = 7;
        public readonly string Endereco;
        public readonly string Nome;
        readonly string dados = Path.GetTempFileName();
        readonly Process processo;

        /// <summary>
        /// Jobs 1, 2, ... for print server 1, with these texts.
        /// </summary>
        public ApiStub(params string[] textos)
        {
            int porta = Apoio.PortaLivre();
            Nome = "127.0.0.1:" + porta;
            Endereco = "http://" + Nome;
            File.WriteAllText(dados, JsonConvert.SerializeObject(new
            {
                Empresas = new[] { new { Nome, Token, IdEmpresa, xmlConfiguracao = "<Configuracao loja=\"" + IdEmpresa + "\"/>" } },
                Impressoes = textos.Select((Texto, i) => new { IdImpressao = i + 1, Nome, IdPrintServer = 1, Texto, Impresso = false })
            }));
            processo = Apoio.IniciaStub("api.py", porta, "\"" + dados + "\"");
        }

        public Params Parametros(Action<Params> ajuste = null)
        {
            var parametros = new Params { EnderecoAPI = Endereco, Token = Token, IdPrintServer = 1, ScaleMode = 2 };
            ajuste?.Invoke(parametros);
            return parametros;
        }

        public bool Impresso(int idImpressao)
        {
            return JObject.Parse(File.ReadAllText(dados))["Impressoes"].Any(i => (int)i["IdImpressao"] == idImpressao && (bool)i["Impresso"]);
        }

        public void Dispose()
        {
            processo.Kill();
            processo.WaitForExit();
            File.Delete(dados);
        }
    }
}

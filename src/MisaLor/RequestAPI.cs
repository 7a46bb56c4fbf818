/*
 * Talks to a remote HTTP API for the print server. ConfiguracaoAPI builds request objects from the
 * global parametros settings and sends them through FactoryAPI, which posts them as JSON and reads
 * the JSON reply back into the same type. The cycle is VerificaConexao to test the link,
 * AdquireProximaImpressao to fetch the next pending job and MarcaImpresso to send a job back.
 * AdquireProximaImpressao shares failure state with Program through SucessoConexao, TentativaFalha
 * and TempoFalha, and pauses polling after repeated errors. FactoryAPI also has a form-encoded
 * path, executaConsulta0, whose parameters accumulate in instance fields until limpaParametros
 * clears them.
 */
using PrintServer.Suporte;
using static PrintServer.Suporte.Parametros;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PrintServer.MisaLor
{
    public class ConfiguracaoAPI
    {
        /// <summary>
        /// Set to false at the start of VerificaConexao and back to true only when that check
        /// succeeds. The polling methods read Program.SucessoConexao instead.
        /// </summary>
        bool sucessoConexao = true;

        public ConfiguracaoAPI() { }

        /// <summary>
        /// Returns the configuration XML text from the reply. When the API answers with
        /// Retorno.Sucesso false, it logs the message and returns an empty string. Exceptions are
        /// logged and rethrown, so the caller must handle them.
        /// </summary>
        public String getConfiguracao(int IdEmpresa, String nome, ObGestor gestor)
        {
            String retorno = "";

            try
            {
                ConfiguracaoSatBO envio = new ConfiguracaoSatBO();

                envio.IdEmpresa = IdEmpresa;
                envio.Nome = nome;
                envio.Token = parametros.Token;
                // The reply replaces envio, so Retorno is read from the server's object, not the
                // one built here. A null Retorno would throw and be rethrown below.
                envio = gestor.gerAPI.executaConsulta<ConfiguracaoSatBO>("GetConfiguracao", envio);

                if (envio.Retorno.Sucesso)
                {
                    retorno = envio.xmlConfiguracao;
                }
                else
                {
                    gestor.log.write(envio.Retorno.Mensagem);
                }

            }
            catch (Exception erro)
            {
                gestor.log.write("FALHA getConfiguracao", erro);
                throw erro;
            }

            return retorno;
        }

        /// <summary>
        /// Returns true only when the reply's Nome contains TesteConexao. Any other reply, a null
        /// Nome or any exception gives false, and exceptions are logged, not thrown.
        /// </summary>
        public bool VerificaConexao(ObGestor gestor)
        {
            sucessoConexao = false;

            bool retorno = false;

            try
            {
                ImpressaoPS envio = new ImpressaoPS();

                if (PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Contains("sylalor.com.br/c/"))
                {
                    envio.Nome = PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Replace("https://", "").Replace("http://", "").Replace("www.sylalor.com.br/c", "").Replace("sylalor.com.br/c", "").Replace("/", "");
                }
                else
                {

                    envio.Nome = PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Replace("https://", "").Replace("www.", "").Replace("http://", "").Replace(".com.br", "").Replace("/", "");
                }

                envio.Token = parametros.Token;
                envio.IdPrintServer = parametros.IdPrintServer;
                envio = gestor.gerAPI.executaConsulta<ImpressaoPS>("VerificaConexao", envio);

                if (envio.Nome.Contains("TesteConexao"))
                {
                    retorno = true;
                    sucessoConexao = true;
                }
            }
            catch (Exception erro)
            {
                gestor.log.write("FALHA getConfiguracao", erro);
            }

            return retorno;
        }

        /// <summary>
        /// Returns the next job, or null when polling is paused, the address contains #, the reply
        /// has no Nome, or the call fails.
        /// </summary>
        public ImpressaoPS AdquireProximaImpressao(ObGestor gestor)
        {
            try
            {
                // After a trip, polling stays off for five minutes from TempoFalha. The first call
                // after that clears the pause and the failure count.
                if (Program.TempoFalha != null)
                    if ((DateTime.Now - Program.TempoFalha.Value).TotalMinutes >= 5)
                    {
                        Program.SucessoConexao = true;
                        Program.TentativaFalha = 0;
                        Program.TempoFalha = null;
                    }

                // Returning here skips the HTTP call entirely, which is how the pause takes
                // effect.
                if ((!Program.SucessoConexao) || parametros.EnderecoAPI.Contains("#"))
                    return null;

                ImpressaoPS envio = new ImpressaoPS();

                // Uses the same Nome derivation as VerificaConexao, so both calls identify the
                // store the same way.
                if (PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Contains("sylalor.com.br/c/"))
                {
                    envio.Nome = PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Replace("https://", "").Replace("http://", "").Replace("www.sylalor.com.br/c", "").Replace("sylalor.com.br/c", "").Replace("/", "");
                }
                else
                {

                    envio.Nome = parametros.EnderecoAPI.ToLower().Replace("https://", "").Replace("www.", "").Replace("http://", "").Replace(".com.br", "").Replace("/", "");
                }

                envio.IdPrintServer = parametros.IdPrintServer;
                envio.Token = parametros.Token;
                envio.ImpressaoEsc = parametros.ImpressaoESC;
                envio = gestor.gerAPI.executaConsulta<ImpressaoPS>("AdquireProximaImpressao", envio);

                // An empty or missing Nome in the reply is how this method detects that no job is
                // pending.
                if (envio.Nome == null || envio.Nome.Length == 0)
                    return null;

                return envio;
            }
            catch (Exception erro)
            {
                // An address containing # pauses polling at once. Otherwise each failure adds one
                // to TentativaFalha, and once it has reached 10 the next failure pauses. Starting
                // from 0, failures one to ten raise it to 10 and the eleventh pauses. Successful
                // calls do not reset the count; only the five-minute expiry does.
                if(parametros.EnderecoAPI.Contains("#"))
                {
                    Program.SucessoConexao = false;
                    Program.TempoFalha = DateTime.Now;
                } else
                if(Program.TentativaFalha >= 10)
                {
                    Program.SucessoConexao = false;
                    Program.TempoFalha = DateTime.Now;
                } else
                {
                    Program.TentativaFalha += 1;
                }

                gestor.log.write("FALHA getConfiguracao", erro);
            }

            return null;
        }

        /// <summary>
        /// Sends ips back with this server's id and token and returns the reply. It returns null on
        /// an empty Nome or on any exception, which is logged.
        /// </summary>
        public ImpressaoPS MarcaImpresso(ObGestor gestor, ImpressaoPS ips)
        {
            try
            {
                ips.IdPrintServer = PrintServer.Suporte.Parametros.parametros.IdPrintServer;

                // Only the two sylalor address forms override Nome. For any other address the
                // Nome already held by ips is sent as is.
                if (PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Contains("sylalor.com.br/c/"))
                {
                    ips.Nome = PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Replace("https://", "").Replace("http://", "").Replace("www.sylalor.com.br/c", "").Replace("sylalor.com.br/c", "").Replace("/", "");
                } else if (PrintServer.Suporte.Parametros.parametros.EnderecoAPI.ToLower().Contains("sylalor.com.br/belrevia"))
                {
                    ips.Nome = "belrevia";
                }

                ips.Token = PrintServer.Suporte.Parametros.parametros.Token;
                ips = gestor.gerAPI.executaConsulta<ImpressaoPS>("MarcaImpresso", ips);

                if (ips.Nome == null || ips.Nome.Length == 0)
                    return null;

                return ips;
            }
            catch (Exception erro)
            {
                gestor.log.write("FALHA getConfiguracao", erro);
            }

            return null;
        }
    }


    public class FactoryAPI
    {
        /// <summary>
        /// outgoingQueryString and param hold the same pairs for executaConsulta0. postData is the
        /// encoded form of outgoingQueryString as of the last AddParametros.
        /// </summary>
        NameValueCollection outgoingQueryString;
        Dictionary<String, String> param;
        String postData;
        String Resposta;
        /// <summary>
        /// Set only by executaConsulta0; executaConsulta reports failure by throwing instead.
        /// </summary>
        public Boolean falhou = false;
        LogFile log;

        public FactoryAPI(LogFile log)
        {
            param = new Dictionary<string, string>();
            this.log = log;
            falhou = false;
            outgoingQueryString = HttpUtility.ParseQueryString(String.Empty);
        }

        /// <summary>
        /// Posts Envio as JSON to the server plus /Api/api/printserver/ plus metodo and returns the
        /// reply parsed as T. Every failure, including non-success status codes, is logged and
        /// replaced by one generic exception, so callers see only that message.
        /// </summary>
        public T executaConsulta<T>(String metodo, T Envio)
        {
            try
            {
                var httpClient = new HttpClient();

                String server = parametros.EnderecoAPI;

                if (parametros.EnderecoAPI.ToLower().Contains("sylalor.com.br/c/"))
                {
                    server = "https://www.sylalor.com.br/c";
                }

                var uri = server + "/Api/api/printserver/" + metodo;

                httpClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue("application/json") );

                var content = CreateHttpRequestMessage(Envio);

                // Result blocks the calling thread until the reply arrives.
                HttpResponseMessage httpResponse = httpClient.PostAsync(uri, content).Result;

                if (httpResponse.IsSuccessStatusCode)
                {
                    Envio = httpResponse.Content.ReadAsAsync<T>().Result;
                    return Envio;
                }
                else if (httpResponse.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    // After this box closes, control falls to EnsureSuccessStatusCode below, which
                    // throws, so a 407 still ends in the generic exception.
                    MessageBox.Show("Você não possui autorização para acessar o IXVINIA Web\r\nVerifique o Token de acesso e atualize nas configuraçãos do IXVINIA WEB", "Atenção - SylaLor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (httpResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    // The error body is parsed as T before throwing. A box is shown only when the
                    // reason phrase lacks Internal, and the exception is thrown either way.
                    Envio = httpResponse.Content.ReadAsAsync<T>().Result;

                    if (!httpResponse.ReasonPhrase.Contains("Internal"))
                    {
                        MessageBox.Show(httpResponse.ReasonPhrase, "Atenção - SylaLor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    throw new Exception(httpResponse.ReasonPhrase);
                }

                // Any other non-success code throws here and reaches the catch below.
                httpResponse.EnsureSuccessStatusCode(); // Throw if not a success code.
                return Envio;
            }
            catch (Exception erro)
            {
                log.write("Falha [FactoryAPI.executaConsulta]", erro);
                throw new Exception("Falha na comunicação com o serviço MisaLor API, verifique se o serviço esta ativo e se o endereço de conexão esta correto");
            }
        }

        /// <summary>
        /// Wraps data in ObjectContent so that JsonMediaTypeFormatter serializes it when the
        /// request is sent, with content type application/json.
        /// </summary>
        private HttpContent CreateHttpRequestMessage<T>(T data)
        {
            var header = new MediaTypeHeaderValue("application/json");
            var formatter = new JsonMediaTypeFormatter();
            return new ObjectContent<T>(data, formatter, header);
        }

        /// <summary>
        /// Posts the collected parameters form-encoded to EnderecoAPI plus metodo, stores the UTF-8
        /// reply in Resposta and returns true. On any exception it sets falhou, logs and returns
        /// false. The parameters are cleared afterwards either way.
        /// </summary>
        public Boolean executaConsulta0(String metodo)
        {
            falhou = false;

            Boolean retorno = false;

            try
            {

                System.Net.WebResponse Response = null;

                System.Net.HttpWebRequest fsRequest = (HttpWebRequest)System.Net.WebRequest.Create(parametros.EnderecoAPI + metodo);
                fsRequest.Method = "POST";

                // The token is appended on every call. limpaParametros clears the query string and
                // the param dictionary after the call, so the next call adds it again.
                AddParametros("Token", Parametros.TokenAcessoPS);

                // postData is the string built by the last AddParametros, here the one that added
                // Token, so it holds every pair added before this call.
                Byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                fsRequest.ContentType = "application/x-www-form-urlencoded";
                fsRequest.ContentLength = byteArray.Length;
                Stream dataStream = fsRequest.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                Response = fsRequest.GetResponse();

                MemoryStream mem = new MemoryStream();

                if (Response != null)
                {
                    Stream stream = Response.GetResponseStream();
                    int size = 1024;
                    byte[] buffer = new byte[size];
                    int buflen = 0;
                    int count = 0;
                    // size never changes, so the loop ends only when Read returns 0 or less. Each
                    // pass reads up to 1024 bytes into the start of buffer and appends them to
                    // mem.
                    while (size > 0)
                    {
                        int n = stream.Read(buffer, buflen, size);
                        if (n <= 0)
                            break;
                        count += n;
                        mem.Write(buffer, 0, n);
                    }
                    Response.Close();

                    // ms is created with a capacity of count, so GetBuffer holds just the bytes read.
                    MemoryStream ms = new MemoryStream(count);
                    ms.Write(mem.GetBuffer(), 0, count);
                    byte[] bytes = ms.GetBuffer();

                    // Resposta keeps this text until the next successful call.
                    Resposta = Encoding.UTF8.GetString(bytes);
                    retorno = true;
                }
            }
            catch (Exception erro)
            {
                falhou = true;
                log.write("FALHA [FactoryAPI.executaConsulta]: ", erro);
            }

            // Runs after the catch as well, so a failed call does not leave parameters behind for
            // the next one.
            limpaParametros();
            return retorno;
        }

        /// <summary>
        /// param.Add throws on a repeated key, while the query string accepts duplicates. Because
        /// executaConsulta0 adds Token itself, a caller adding Token first makes that call fail.
        /// </summary>
        public void AddParametros(String chave, String valor)
        {
            outgoingQueryString.Add(chave, valor);
            postData = outgoingQueryString.ToString();

            param.Add(chave, valor);
        }

        /// <summary>
        /// postData is not reset here; it is rebuilt by the next AddParametros.
        /// </summary>
        public void limpaParametros()
        {
            outgoingQueryString.Clear();
            param.Clear();
        }

        /// <summary>
        /// Returns the last successful reply from executaConsulta0. A failed call leaves the
        /// previous value in place.
        /// </summary>
        public String getResposta()
        {
            return Resposta;
        }
    }
}

using Newtonsoft.Json;
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace PrintServer.Suporte
{
    public class Parametros
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's current working directory,
        /// not necessarily the executable's folder.
        /// </summary>
        public static readonly string EnderecoParam = @".\parametrosIFPrintServer.conf";
        public static string EnderecoLog = ".\\Log\\PrintServer_";
        public static int MaxTentativasBanco = 5;

        public static string TokenAcessoPS = "";
        public static string Impressora = "";

        public static int TEMPO_PROXIMA_ETAPA = 2000;

        /// <summary>
        /// Stays null until a Parametros instance has been constructed.
        /// </summary>
        public static Params parametros = null;

        public static bool AlertaExecucao = true;

        public Parametros()
        {
            try
            {
                // A missing file means first run: defaults are built and saved at once, so the
                // next start takes the else branch and reads them back.
                if (!File.Exists(EnderecoParam))
                {
                    parametros = new Params();
                    parametros.EnderecoAPI = "https://www.loja.example/c/#suaempresa#";
                    parametros.TocarSom = true;
                    parametros.NaoImprimir = false;
                    parametros.MargemEsquerda = 0;
                    parametros.ImpressaoESC = false;
                    parametros.NumCopias = 0;
                    parametros.ScaleMode = 2;
                    parametros.Zoom = 2;
                    parametros.Tipo = 0;

                    parametros.ImpressaoESC = true;

                    parametros.TipoAlerta = 0;
                    parametros.Colunas = 1;
                    parametros.Token = null;
                    SalvarParametros();

                    MessageBox.Show("É necessário realizar a configuração do endereço da Api para habilitar o PrintServer", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    parametros = JsonConvert.DeserializeObject<Params>(File.ReadAllText(EnderecoParam));
                    if (parametros.EnderecoAPI.Length == 0)
                    {
                        MessageBox.Show("É necessário realizar a configuração do endereço da Api para habilitar o PrintServer", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // A scale mode of 0 also forces margin and zoom to 0, overriding what the file
                    // held for them; this change stays in memory, since nothing is saved here.
                    if (parametros.ScaleMode == 0)
                    {
                        parametros.MargemEsquerda = 0;
                        parametros.ScaleMode = 0;
                        parametros.Zoom = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so parametros may be only partly adjusted
                // afterwards. A file that can't be read leaves empty settings, with no API address.
                LogFile log = new LogFile(EnderecoLog);
                log.write("FALHOU PARAMETROS", ex);
                log.fechar();
                if (parametros == null)
                    parametros = new Params();
            }
        }

        public static void SalvarParametros()
        {
            string jsonString = JsonConvert.SerializeObject(parametros);
            File.WriteAllText(EnderecoParam, jsonString);
        }

        public static double ToDouble(object d, LogFile log)
        {
            try
            {
                string t = Convert.ToString(d);
                if (t == " " || t == "")
                {
                    t = "0";
                }
                return Convert.ToDouble(t);
            }
            catch (Exception ex)
            {
                log.write("FALHA PASSANDO VALOR PARA DOUBLE[" + d + "]", ex);
            }
            return -1;
        }

        /// <summary>
        /// Writes each hash byte as two lowercase hex digits, so the 16-byte MD5 digest becomes a
        /// 32-character string.
        /// </summary>
        static string GetMd5Hash(MD5 md5Hash, string input)
        {

            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Builds "Sat-" + processor ID + "-" + all logical disks' volume serials run together +
        /// "-" + a MAC address, then returns the MD5 hex digest of that text, so the token changes
        /// with any of those hardware values.
        /// </summary>
        static string GeraTokenAcessoSAT()
        {
            string uniqueId = "Sat";
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();
            string cpuInfo = String.Empty;
            string serial1 = "";
            string madCard = "";

            foreach (ManagementObject mo in moc)
            {
                // Only the first processor instance is read; the break skips any others.
                cpuInfo = mo.Properties["processorID"].Value.ToString();
                break;
            }

            uniqueId += "-" + cpuInfo;

            ManagementClass managClass = new ManagementClass("Win32_LogicalDisk");
            ManagementObjectCollection managColl = managClass.GetInstances();

            foreach (ManagementObject managObj in managColl)
            {
                // A disk without a serial adds nothing, since Convert.ToString turns null into an
                // empty string.
                serial1 += Convert.ToString(managObj["VolumeSerialNumber"]);
            }

            uniqueId += "-" + serial1;


            ManagementClass managClassMad = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection managCollMad = managClassMad.GetInstances();

            foreach (ManagementObject managObjMac in managCollMad)
            {
                // The empty-string check keeps the first IP-enabled adapter's MAC, and later
                // adapters are only disposed. With no such adapter, the last segment stays empty.
                if (madCard == String.Empty && (bool)managObjMac["IPEnabled"] == true)
                {
                    madCard = managObjMac["MacAddress"].ToString();
                }
                managObjMac.Dispose();
            }
            uniqueId += "-" + madCard;

            using (MD5 md5Hash = MD5.Create())
            {
                uniqueId = GetMd5Hash(md5Hash, uniqueId);
            }


            return uniqueId;
        }

    }


}

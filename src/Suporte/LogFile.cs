using System;
using System.IO;

namespace PrintServer.Suporte
{
    /// <summary>
    /// One log file a day: the prefix given plus the date. It is opened shared, so two LogFile
    /// objects can write to the same file at once.
    /// </summary>
    public class LogFile
    {
        StreamWriter arquivo;

        public LogFile(string endereco)
        {
            string nome = endereco + DateTime.Now.ToString("yyyyMMdd") + ".log";
            Directory.CreateDirectory(Path.GetDirectoryName(nome));
            arquivo = new StreamWriter(new FileStream(nome, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
        }

        public void write(string mensagem)
        {
            write(mensagem, null);
        }

        public void write(string mensagem, Exception ex)
        {
            // Another LogFile may have written since, so each line goes to the current end.
            arquivo.BaseStream.Seek(0, SeekOrigin.End);
            arquivo.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + mensagem + (ex == null ? "" : " " + ex));
            arquivo.Flush();
        }

        public void fechar()
        {
            arquivo.Close();
        }
    }
}

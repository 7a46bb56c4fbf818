namespace PrintServer.MisaLor
{
    /// <summary>
    /// Print job exchanged with the API. An empty Nome in a reply means there is no job.
    /// </summary>
    public class ImpressaoPS
    {
        public int IdImpressao { get; set; }
        public string Nome { get; set; }
        public string Token { get; set; }
        public int IdPrintServer { get; set; }
        public bool ImpressaoEsc { get; set; }
        public string Texto { get; set; }
    }
}

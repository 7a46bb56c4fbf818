using PrintServer.Suporte;
using static PrintServer.Suporte.Parametros;
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace PrintServer.MisaLor
{
    public class GerenteImpressao
    {
        ObGestor gestor;

        public GerenteImpressao(ObGestor gestor)
        {
            this.gestor = gestor;
        }

        /// <summary>
        /// One print pass: takes the next job from the API, prints it and marks it printed. A
        /// printing error is not caught here, so the job stays unprinted for the next pass.
        /// </summary>
        public void iniciar()
        {
            ConfiguracaoAPI api = new ConfiguracaoAPI();
            ImpressaoPS ips = api.AdquireProximaImpressao(gestor);

            if (ips == null)
                return;

            if (!parametros.NaoImprimir)
                imprimir(ips.Texto ?? "");

            api.MarcaImpresso(gestor, ips);
        }

        void imprimir(string texto)
        {
            string[] linhas = texto.Replace("\r", "").Split('\n');
            int linha = 0;

            using (PrintDocument documento = new PrintDocument())
            using (Font fonte = new Font(FontFamily.GenericMonospace, 9))
            {
                // An empty printer name keeps the default printer.
                if (Impressora.Length > 0)
                    documento.PrinterSettings.PrinterName = Impressora;
                documento.PrinterSettings.Copies = (short)Math.Max(1, parametros.NumCopias);

                documento.PrintPage += (sender, e) =>
                {
                    float altura = fonte.GetHeight(e.Graphics);
                    float y = 0;
                    while (linha < linhas.Length && y + altura <= e.PageBounds.Height)
                    {
                        e.Graphics.DrawString(linhas[linha++], fonte, Brushes.Black, parametros.MargemEsquerda, y);
                        y += altura;
                    }
                    e.HasMorePages = linha < linhas.Length;
                };
                documento.Print();
            }
        }
    }
}

/*
 * Runs the print manager over and over on a background thread, starting a new run each time the
 * last one ends, and on failure shows the error and logs it.
 */
using PrintServer.Suporte;
using System;
using System.Threading;
using System.Windows.Forms;

namespace PrintServer
{
    public class GerenteEtapasInter
    {
        int id;
        public GerenteEtapasInter(int id)
        {
            this.id = id;
        }
        public void iniciar()
        {
            // This loop never exits, and each pass runs exactly one worker thread.
            while (true)
            {
                Thread t = new Thread(() =>
                {
                    AguardaTimer();
                })
                {
                    // As a background thread, it does not keep the process alive when the
                    // application closes.
                    IsBackground = true
                };
                t.Start();

                // The worker is polled rather than joined, so the next run starts up to one
                // Parametros.TEMPO_PROXIMA_ETAPA sleep after the previous run ends.
                while (t.IsAlive)
                {
                    Thread.Sleep(Parametros.TEMPO_PROXIMA_ETAPA);
                }
            }
        }

        public void AguardaTimer()
        {
            //iniciar o gerente
            try
            {
                ObGestor gest = new ObGestor();
                gest.inicializar();
                MisaLor.GerenteImpressao GerenteImpressao = new MisaLor.GerenteImpressao(gest);
                GerenteImpressao.iniciar();
                // This call is reached only if initialization and the print run finish without
                // throwing.
                gest.finalizar();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A separate manager, initialized with "INTER", is used only to write the log. The
                // exception is swallowed here, so the outer loop starts another run.
                ObGestor gestor = new ObGestor();
                gestor.inicializar("INTER");
                gestor.log.write("FALHA GerenteEtapasInter", ex);
                gestor.finalizar();
            }
        }
    }
}

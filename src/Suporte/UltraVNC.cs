/*
 * Starts and stops the UltraVNC server in an extracted folder. Conectar runs winvnc.exe so that it
 * connects out to servidor::codigo, with elevation if RunAs is set before the call. Fechar ends
 * winvnc through the RustDesk helpers. Both return false instead of throwing, and log exceptions.
 */
using A;
using System;
using System.Diagnostics;
using System.IO;

namespace Suporte
{
    public static class UltraVNC
    {
        // Inicia o servidor com o verbo "runas" (elevação)
        public static bool RunAs;

        // Inicia o winvnc da pasta extraída com conexão reversa para o técnico (servidor::porta)
        public static bool Conectar(string pasta, string servidor, string codigo)
        {
            try
            {
                string winvnc = Path.Combine(pasta, "winvnc.exe");
                if (!File.Exists(winvnc))
                {
                    return false;
                }
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = winvnc,
                    Arguments = "-connect " + servidor + "::" + codigo + " -run",
                    WorkingDirectory = pasta,
                    UseShellExecute = true
                };
                if (RunAs)
                {
                    // If the user declines elevation, Process.Start throws and the catch returns
                    // false.
                    psi.Verb = "runas";
                }
                return Process.Start(psi) != null;
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                return false;
            }
        }

        // Encerra o servidor UltraVNC em execução; os arquivos da pasta (UltraVNC.ini) ficam
        public static bool Fechar(string pasta)
        {
            try
            {
                if (!File.Exists(Path.Combine(pasta, "winvnc.exe")))
                {
                    return false;
                }
                RustDesk.FinalizarProcesso("winvnc");
                // True only if winvnc is no longer running after the kill.
                return !RustDesk.ProcessoEstaRodando("winvnc");
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                return false;
            }
        }
    }
}

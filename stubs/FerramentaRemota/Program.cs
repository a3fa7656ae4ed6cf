// Substituto do RustDesk (servido como FenmeVik.exe) e do servidor UltraVNC (winvnc.exe) nesta
// máquina: anota como foi iniciado (argumentos e pasta de trabalho) em <nome>.log, ao lado do
// .exe, e deixa em execução, até ser morto, um processo chamado <nome>. Sob Mono um .exe
// gerenciado se chama "mono-sgen", e o processo que o pai iniciou é visto por ele com o caminho
// inteiro; por isso copia /bin/sleep para o arquivo <nome>, inicia essa cópia e termina.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace FerramentaRemota
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string exe = Assembly.GetExecutingAssembly().Location;
            string nome = Path.GetFileNameWithoutExtension(exe);
            string pasta = Path.GetDirectoryName(exe);
            File.AppendAllText(Path.Combine(pasta, nome + ".log"), "argumentos=" + string.Join(" ", args) + " pasta=" + Environment.CurrentDirectory + Environment.NewLine);

            // Um <nome> antigo pode estar em execução: apagar (unlink) é permitido, sobrescrever não
            string imagem = Path.Combine(pasta, nome);
            File.Delete(imagem);
            File.Copy("/bin/sleep", imagem);
            Process.Start(new ProcessStartInfo(imagem, "infinity") { UseShellExecute = false });
        }
    }
}

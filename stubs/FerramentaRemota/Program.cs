// Substituto do RustDesk (servido como FenmeVik.exe) e do servidor UltraVNC (winvnc.exe) nesta
// máquina: anota como foi iniciado (argumentos e pasta de trabalho) em <nome>.log, ao lado do
// .exe, e fica em execução até ser morto. Sob Mono um .exe gerenciado se chama "mono-sgen"; para
// que Process.GetProcessesByName("<nome>") o encontre, copia /bin/sleep para o arquivo <nome> e
// troca de imagem com execv (mesmo pid).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FerramentaRemota
{
    internal static class Program
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int execv(string caminho, string[] argumentos);

        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string caminho, int modo);

        private static int Main(string[] args)
        {
            string exe = Assembly.GetExecutingAssembly().Location;
            string nome = Path.GetFileNameWithoutExtension(exe);
            string pasta = Path.GetDirectoryName(exe);
            File.AppendAllText(Path.Combine(pasta, nome + ".log"), "argumentos=" + string.Join(" ", args) + " pasta=" + Environment.CurrentDirectory + Environment.NewLine);

            // Um <nome> antigo pode estar em execução: apagar (unlink) é permitido, sobrescrever não
            string imagem = Path.Combine(pasta, nome);
            File.Delete(imagem);
            File.Copy("/bin/sleep", imagem);
            chmod(imagem, Convert.ToInt32("755", 8));
            execv(imagem, new string[] { nome, "infinity", null });
            Console.Error.WriteLine("execv falhou: " + Marshal.GetLastWin32Error());
            return 1;
        }
    }
}

/*
 * Appends the details of an exception to a daily text log and tries folders in order until one
 * works. First it tries the running assembly's folder, but only if a scratch file can be created
 * and deleted there. Next it tries a "Suporte" folder under the user's application data, and last
 * the temp folder. Each step catches its own errors, so logging never throws back to the caller,
 * and if every folder fails the entry is dropped.
 */
using System;
using System.IO;
using System.Reflection;

namespace A
{
    internal class LogExcecao
    {
        public LogExcecao()
        {
        }

        public static void Registrar(Exception excecao)
        {
            string pasta = null;
            // The date stamp gives one file per calendar day, and the appending writer below adds
            // every exception of that day to it.
            string nomeArquivo = "logExceptionProg" + DateTime.Now.ToString("ddMMyyyy") + ".txt";
            string caminhoLog = null;

            try
            {
                pasta = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!string.IsNullOrEmpty(pasta) && Directory.Exists(pasta))
                {
                    caminhoLog = Path.Combine(pasta, nomeArquivo);

                    // Creating and deleting a scratch file shows the folder is writable; if either
                    // call throws, pasta is cleared and the fallback below is used.
                    using (File.Create(Path.Combine(pasta, "_write_test.tmp"))) { }
                    File.Delete(Path.Combine(pasta, "_write_test.tmp"));
                }
            }
            catch
            {
                pasta = null;
            }

            // caminhoLog also stays null when the assembly folder is empty or does not exist, so
            // that case falls back as well.
            if (string.IsNullOrEmpty(pasta) || string.IsNullOrEmpty(caminhoLog))
            {
                try
                {
                    pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Suporte");
                    if (!Directory.Exists(pasta))
                        Directory.CreateDirectory(pasta);

                    caminhoLog = Path.Combine(pasta, nomeArquivo);
                }
                catch
                {
                    try
                    {
                        pasta = Path.GetTempPath();
                        caminhoLog = Path.Combine(pasta, nomeArquivo);
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            try
            {
                // Opening with append set to true keeps earlier entries, and each entry ends with
                // the END separator so entries can be told apart.
                using (StreamWriter writer = new StreamWriter(caminhoLog, true))
                {
                    writer.WriteLine("\nErro: " + excecao.Message + "\n" + Environment.NewLine + "StackTrace: " + excecao.StackTrace + Environment.NewLine + "Data/hora: " + DateTime.Now.ToString());
                    writer.WriteLine(Environment.NewLine + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                    writer.WriteLine(Environment.NewLine + (Environment.OSVersion.VersionString + Environment.OSVersion.Platform));
                    writer.WriteLine(Environment.NewLine + "_______________________END_______________________" + Environment.NewLine);
                }
            }
            catch
            {
                // Falha ao gravar exceção, nada a fazer
            }
        }

    }
}

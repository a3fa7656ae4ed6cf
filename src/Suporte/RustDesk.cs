/*
 * Starts a program by path, and checks for or ends running processes by name. Every exception is
 * logged instead of thrown, so callers see only a bool or nothing.
 */
using A;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Suporte
{
    public static class RustDesk
    {
        /// <summary>
        /// Returns true only when the file exists and Process.Start returns a process; a missing
        /// file returns false without a log entry.
        /// </summary>
        public static bool Executar(string sArquivoRustDesk)
        {
            bool sucesso = false;

            try
            {
                if (File.Exists(sArquivoRustDesk))
                {
                    // Sets the working directory to the executable's own folder, so relative paths
                    // used by the started program resolve next to it.
                    using (Process process = Process.Start(new ProcessStartInfo
                    {
                        FileName = sArquivoRustDesk,
                        WorkingDirectory = Path.GetDirectoryName(sArquivoRustDesk)
                    }))
                    {
                        // Disposing the Process object only releases its handle; the started
                        // program keeps running.
                        sucesso = process != null;
                    }
                }
            }
            catch (Win32Exception ex)
            {
                // Erros relacionados ao processo/Win32
                LogExcecao.Registrar(ex);
                sucesso = false;
            }
            catch (FileNotFoundException ex)
            {
                LogExcecao.Registrar(ex);
                sucesso = false;
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                sucesso = false;
            }

            return sucesso;
        }

        //Verifica se existe algum processo rodando com o nome fornecido
        public static bool ProcessoEstaRodando(string nomeProcesso)
        {
            try
            {
                // nomeProcesso is matched without the .exe extension, and an empty result means no
                // such process is running.
                Process[] processos = Process.GetProcessesByName(nomeProcesso);
                return processos != null && processos.Length > 0;
            }
            catch (ArgumentException ex)
            {
                LogExcecao.Registrar(ex);
                return false;
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                return false;
            }
        }

        //Finaliza todos os processos com o nome fornecido (sem extensão .exe)
        public static void FinalizarProcesso(string nomeProcesso)
        {
            try
            {
                Process[] processos = Process.GetProcessesByName(nomeProcesso);
                if (processos == null || processos.Length == 0)
                {
                    return;
                }
                // Processes are handled one at a time, each with its own wait of up to five
                // seconds, and one that cannot be killed does not stop the rest.
                foreach (var p in processos)
                {
                    try
                    {
                        // Tenta finalizar o processo
                        p.Kill();

                        // Aguarda por até 5000 ms (5 segundos) para a finalização
                        p.WaitForExit(5000);
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Processo pode já ter finalizado ou não estar mais rodando
                        LogExcecao.Registrar(ex);
                    }
                    catch (Win32Exception)
                    {
                        // Problemas de permissão para finalizar
                    }
                    catch (Exception ex)
                    {
                        // Permission errors above are ignored without logging, while any other
                        // failure on one process is logged before the loop moves to the next.
                        LogExcecao.Registrar(ex);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // Nome inválido para processo
                LogExcecao.Registrar(ex);
            }
            catch (Exception ex)
            {
                // Reached only by errors outside the per-process handling, such as listing
                // processes failing; the method still returns normally.
                LogExcecao.Registrar(ex);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Servidor;
using Xunit;

// Os testes matam processos por nome (FenmeVik, winvnc) e trocam o Console: um de cada vez
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Suporte.Tests
{
    internal static class Apoio
    {
        public static readonly string PastaTestes = AppDomain.CurrentDomain.BaseDirectory;

        public static string NovaPasta()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "SuporteTestes", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        // Servidor substituto em HTTP numa porta livre, com os dados de stubs/Servidor/dados
        public static ServidorStub IniciarServidor(string pastaDados, out string url)
        {
            ServidorStub servidor = new ServidorStub(pastaDados, null);
            url = "http://127.0.0.1:" + servidor.Iniciar(0);
            return servidor;
        }

        // Copia o substituto das ferramentas remotas com o nome que o programa procura
        public static string CopiarFerramenta(string pasta, string nomeExe)
        {
            string destino = Path.Combine(pasta, nomeExe);
            File.Copy(Path.Combine(PastaTestes, "FerramentaRemota.exe"), destino, true);
            return destino;
        }

        public static bool Esperar(Func<bool> condicao, int segundos = 15)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            while (!condicao())
            {
                if (relogio.Elapsed.TotalSeconds > segundos)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return true;
        }

        public static object Chamar(object alvo, string metodo, params object[] argumentos)
        {
            return alvo.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(alvo, argumentos);
        }

        public static void Definir(object alvo, string campo, object valor)
        {
            alvo.GetType().GetField(campo, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).SetValue(alvo, valor);
        }

        public static T Campo<T>(object alvo, string campo)
        {
            return (T)alvo.GetType().GetField(campo, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).GetValue(alvo);
        }

        public static T Controle<T>(Form janela, string nome) where T : Control
        {
            return (T)janela.Controls.Find(nome, true).Single();
        }
    }

    // Fecha os diálogos modais (Confirmacao, MessageBox) que a janela abre e guarda seus títulos
    internal sealed class FechaDialogos : IDisposable
    {
        private readonly System.Windows.Forms.Timer relogio = new System.Windows.Forms.Timer { Interval = 200 };
        public readonly List<string> Titulos = new List<string>();

        public FechaDialogos()
        {
            relogio.Tick += (s, e) =>
            {
                foreach (Form dialogo in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Titulos.Add(dialogo.Text);
                    dialogo.Close();
                }
            };
            relogio.Start();
        }

        public void Dispose()
        {
            relogio.Dispose();
        }
    }
}

using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using A;
using Xunit;
using static Suporte.Tests.Apoio;

namespace Suporte.Tests
{
    public class ComponentesTestes
    {
        [Fact]
        public void LogExcecaoGravaOArquivoDoDia()
        {
            LogExcecao.Registrar(new InvalidOperationException("falha de teste " + Guid.NewGuid()));
            string arquivo = Path.Combine(Path.GetDirectoryName(typeof(LogExcecao).Assembly.Location), "logExceptionProg" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
            Assert.Contains("Erro: falha de teste", File.ReadAllText(arquivo));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CriptografaIdaEVolta(bool usarHash)
        {
            string cifrado = Criptografa.Criptografar("1133334444&ana", usarHash);
            Assert.NotEqual("1133334444&ana", cifrado);
            Assert.Equal("1133334444&ana", Criptografa.Descriptografar(cifrado, usarHash));
            Assert.Null(Criptografa.Descriptografar(null, usarHash));
        }

        [Fact]
        public void ServicoSemResultadoParaChaveOuChamadoDesconhecido()
        {
            string url;
            Servidor.ServidorStub servidor = IniciarServidor(Path.Combine(PastaTestes, "dados"), out url);
            try
            {
                ServiceValmelor.webControle servico = new ServiceValmelor.webControle { Url = url + "/SDTGWebService.asmx" };
                Assert.Null(servico.ListarTodosTecnicos("chave errada"));
                Assert.Null(servico.BuscarInformacaoChamado(Criptografa.Criptografar("1133334444&bruno", true)));
                Assert.Null(servico.BuscarInformacaoChamado("não é base64"));
                Assert.False(servico.AvaliarChamado(Criptografa.Criptografar("0000&ana", true), true, 5, 5, "", "", false));
            }
            finally
            {
                servidor.Parar();
            }
        }

        [Fact]
        public void ZipDownloaderRecusaArquivoAusenteOuVazio()
        {
            string mensagem;
            string arquivo = Path.Combine(NovaPasta(), "ultravnc.zip");
            Assert.False(new ZipDownloader("http://127.0.0.1:9/x", null, arquivo).TryVerifyIntegrity(out mensagem));
            Assert.Equal("Arquivo local do ZIP não encontrado.", mensagem);

            File.WriteAllBytes(arquivo, new byte[0]);
            Assert.False(new ZipDownloader("http://127.0.0.1:9/x", null, arquivo).TryVerifyIntegrity(out mensagem));
            Assert.Equal("Arquivo ZIP está vazio ou não pôde ser lido (0 bytes).", mensagem);
        }

        [Fact]
        public void ZipDownloaderBaixaEConfereOMd5Servido()
        {
            string publico = NovaPasta();
            byte[] conteudo = new byte[200000];
            new Random(7).NextBytes(conteudo);
            File.WriteAllBytes(Path.Combine(publico, "ultravnc.zip"), conteudo);
            File.WriteAllText(Path.Combine(publico, "certo.md5"), Criptografia.CalcularMd5ArquivoHex(Path.Combine(publico, "ultravnc.zip")).ToUpperInvariant() + "  ultravnc.zip\n");
            File.WriteAllText(Path.Combine(publico, "errado.md5"), new string('0', 32));
            string url;
            Servidor.ServidorStub servidor = IniciarServidor(publico, out url);
            try
            {
                string destino = Path.Combine(NovaPasta(), "baixado.zip");
                ZipDownloader baixador = new ZipDownloader(url + "/ultravnc.zip", url + "/certo.md5", destino);
                ManualResetEvent concluido = new ManualResetEvent(false);
                AsyncCompletedEventArgs resultado = null;
                baixador.BaixarArquivo(null, (s, e) => { resultado = e; concluido.Set(); });
                Assert.True(concluido.WaitOne(30000));
                Assert.Null(resultado.Error);
                Assert.True(Esperar(() => !baixador.IsDownloading));

                string mensagem;
                Assert.True(baixador.TryVerifyIntegrity(out mensagem), mensagem);
                Assert.Equal(conteudo, File.ReadAllBytes(destino));
                Assert.False(new ZipDownloader(url + "/ultravnc.zip", url + "/errado.md5", destino).TryVerifyIntegrity(out mensagem));
                Assert.Equal("MD5 do arquivo baixado não confere com o esperado.", mensagem);
            }
            finally
            {
                servidor.Parar();
            }
        }

        [Fact]
        public void UnZipExtraiPastasESaltaEntradaQueSaiDaPasta()
        {
            string pasta = NovaPasta();
            string zip = Path.Combine(pasta, "ultravnc.zip");
            using (ZipArchive arquivo = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                arquivo.CreateEntry("vazia/");
                using (StreamWriter escritor = new StreamWriter(arquivo.CreateEntry("UltraVNC/plugins/config.ini").Open()))
                {
                    escritor.Write("[Permissions]");
                }
                arquivo.CreateEntry("../fora.txt");
            }
            string destino = Path.Combine(pasta, "extraido");
            Extrair.UnZip(zip, destino);
            Assert.True(Directory.Exists(Path.Combine(destino, "vazia")));
            Assert.Equal("[Permissions]", File.ReadAllText(Path.Combine(destino, "UltraVNC", "plugins", "config.ini")));
            Assert.False(File.Exists(Path.Combine(pasta, "fora.txt")));
        }

        [Fact]
        public void FerramentasRecusamArquivoAusente()
        {
            string pasta = NovaPasta();
            Assert.False(RustDesk.Executar(Path.Combine(pasta, "FenmeVik.exe")));
            Assert.False(UltraVNC.Conectar(pasta, "localhost", "5901"));
            Assert.False(UltraVNC.Fechar(pasta));
            Assert.False(Extrair.Recurso("A.repo.ausente", Path.Combine(pasta, "ausente.tsgk")));
        }
    }
}

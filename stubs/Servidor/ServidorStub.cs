// Servidor substituto dos servidores externos do Suporte: o web service SDTGWebService.asmx
// (SOAP 1.1, respostas criptografadas com o Criptografa do próprio programa), o host de
// configuração (GET /servidor.txt) e o de downloads (GET /FenmeVik.exe, /ultravnc.zip). Os dados
// e os arquivos servidos ficam na pasta de dados. Com certificado fala HTTPS, sem ele HTTP.
// Uso: mono Servidor.exe <pastaDados> [certificado.pfx] [porta]
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using Suporte;

namespace Servidor
{
    public class ServidorStub
    {
        private const string Ns = "http://tempuri.org/";
        private readonly string pastaDados;
        private readonly X509Certificate2 certificado;
        private TcpListener ouvinte;

        public ServidorStub(string pastaDados, X509Certificate2 certificado)
        {
            this.pastaDados = pastaDados;
            this.certificado = certificado;
        }

        public static void Main(string[] args)
        {
            X509Certificate2 certificado = args.Length > 1 ? new X509Certificate2(args[1], "") : null;
            int porta = new ServidorStub(args[0], certificado).Iniciar(args.Length > 2 ? int.Parse(args[2]) : 443);
            Console.WriteLine("Servidor em 127.0.0.1:" + porta + (certificado != null ? " (HTTPS)" : " (HTTP)"));
            Thread.Sleep(Timeout.Infinite);
        }

        // Porta 0 escolhe uma porta livre; devolve a porta em uso
        public int Iniciar(int porta)
        {
            ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            new Thread(Aceitar) { IsBackground = true }.Start();
            return ((IPEndPoint)ouvinte.LocalEndpoint).Port;
        }

        public void Parar()
        {
            ouvinte.Stop();
        }

        private void Aceitar()
        {
            try
            {
                while (true)
                {
                    TcpClient cliente = ouvinte.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Atender(cliente));
                }
            }
            catch (SocketException)
            {
                // Parar() fecha o ouvinte
            }
        }

        private void Atender(TcpClient cliente)
        {
            try
            {
                using (cliente)
                {
                    Stream fluxo = cliente.GetStream();
                    if (certificado != null)
                    {
                        SslStream ssl = new SslStream(fluxo);
                        ssl.AuthenticateAsServer(certificado, false, SslProtocols.Tls12, false);
                        fluxo = ssl;
                    }
                    using (fluxo)
                    {
                        Responder(fluxo);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro na conexão: " + ex.Message);
            }
        }

        private void Responder(Stream fluxo)
        {
            string[] requisicao = LerLinha(fluxo).Split(' ');
            int tamanho = 0;
            string linha;
            while ((linha = LerLinha(fluxo)).Length > 0)
            {
                if (linha.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    tamanho = int.Parse(linha.Substring(15).Trim());
                }
            }
            byte[] corpo = new byte[tamanho];
            for (int lidos = 0; lidos < tamanho;)
            {
                int n = fluxo.Read(corpo, lidos, tamanho - lidos);
                if (n <= 0) break;
                lidos += n;
            }
            string caminho = requisicao[1];
            Console.WriteLine(requisicao[0] + " " + caminho);

            if (requisicao[0] == "POST" && caminho.Equals("/SDTGWebService.asmx", StringComparison.OrdinalIgnoreCase))
            {
                Enviar(fluxo, "200 OK", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Soap(Encoding.UTF8.GetString(corpo))));
                return;
            }
            string arquivo = Path.Combine(pastaDados, Path.GetFileName(caminho));
            if (requisicao[0] == "GET" && File.Exists(arquivo))
            {
                Enviar(fluxo, "200 OK", "application/octet-stream", File.ReadAllBytes(arquivo));
                return;
            }
            Enviar(fluxo, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("não encontrado"));
        }

        private static string LerLinha(Stream fluxo)
        {
            StringBuilder linha = new StringBuilder();
            int b;
            while ((b = fluxo.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r') linha.Append((char)b);
            }
            return linha.ToString();
        }

        private static void Enviar(Stream fluxo, string estado, string tipo, byte[] conteudo)
        {
            byte[] cabecalho = Encoding.ASCII.GetBytes("HTTP/1.1 " + estado + "\r\nContent-Type: " + tipo + "\r\nContent-Length: " + conteudo.Length + "\r\nConnection: close\r\n\r\n");
            fluxo.Write(cabecalho, 0, cabecalho.Length);
            fluxo.Write(conteudo, 0, conteudo.Length);
            fluxo.Flush();
        }

        // Executa a operação do envelope SOAP e monta o envelope da resposta
        private string Soap(string envelope)
        {
            XmlDocument documento = new XmlDocument();
            documento.LoadXml(envelope);
            XmlElement operacao = documento.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].ChildNodes.OfType<XmlElement>().First();
            Func<string, string> p = nome => operacao.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == nome).Select(e => e.InnerText).FirstOrDefault();
            string resultado = null;
            switch (operacao.LocalName)
            {
                case "BuscarChamadoAberto":
                    resultado = Criptografar(Chamado(c => c["Id"].ToString() == p("idChamado")));
                    break;
                case "BuscarInformacaoChamado":
                    resultado = Criptografar(Chamado(ChaveDoChamado(p("chamado"))));
                    break;
                case "ListarTodosTecnicos":
                    resultado = Criptografar(p("chave") == File.ReadAllText(Path.Combine(pastaDados, "chave.txt")).Trim() ? Ler("tecnicos.csv", ',') : null);
                    break;
                case "AvaliarChamado":
                    resultado = (Chamado(ChaveDoChamado(p("chamado"))) != null).ToString().ToLowerInvariant();
                    break;
            }
            Console.WriteLine(operacao.LocalName + ": " + string.Join(" ", operacao.ChildNodes.OfType<XmlElement>().Select(e => e.LocalName + "=" + (e.LocalName == "chamado" ? Descriptografar(e.InnerText) : e.InnerText))) + " => " + (resultado == null ? "sem resultado" : "ok"));
            string conteudo = resultado == null ? "" : "<" + operacao.LocalName + "Result>" + resultado + "</" + operacao.LocalName + "Result>";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + operacao.LocalName + "Response xmlns=\"" + Ns + "\">" + conteudo + "</" + operacao.LocalName + "Response></soap:Body></soap:Envelope>";
        }

        private static string Descriptografar(string texto)
        {
            try
            {
                return Criptografa.Descriptografar(texto, true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // A chave do chamado é "telefone&nick", criptografada; chave inválida não encontra nada
        private static Func<DataRow, bool> ChaveDoChamado(string chamado)
        {
            string[] partes = (Descriptografar(chamado) ?? "").Split('&');
            return c => partes.Length == 2 && c["Telefone"].ToString() == partes[0] && c["Nick"].ToString().Equals(partes[1], StringComparison.OrdinalIgnoreCase);
        }

        private static string Criptografar(DataTable tabela)
        {
            if (tabela == null)
            {
                return null;
            }
            DataSet conjunto = new DataSet();
            conjunto.Tables.Add(tabela);
            return Criptografa.Criptografar(conjunto.GetXml(), true);
        }

        private DataTable Chamado(Func<DataRow, bool> filtro)
        {
            DataTable chamados = Ler("chamados.tsv", '\t');
            DataRow encontrado = chamados.Rows.Cast<DataRow>().FirstOrDefault(filtro);
            if (encontrado == null)
            {
                return null;
            }
            DataTable resposta = chamados.Clone();
            resposta.ImportRow(encontrado);
            resposta.Columns.Remove("Id");
            return resposta;
        }

        private DataTable Ler(string nome, char separador)
        {
            string[] linhas = File.ReadAllLines(Path.Combine(pastaDados, nome), Encoding.UTF8);
            DataTable tabela = new DataTable("Tabela");
            foreach (string coluna in linhas[0].Split(separador))
            {
                tabela.Columns.Add(coluna);
            }
            foreach (string linha in linhas.Skip(1).Where(l => l.Length > 0))
            {
                tabela.Rows.Add(linha.Split(separador));
            }
            return tabela;
        }
    }
}

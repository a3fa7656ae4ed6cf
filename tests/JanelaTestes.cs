/*
 * Drives the Suporte window's own handlers against a stub web service and checks what the user
 * sees, the calls the stub records and the helper processes started. xUnit builds a fresh instance
 * for each test, so every test gets its own window, stub server and console capture, and Dispose
 * tears them down. The constructor must point the window's service client at the stub before any
 * test runs. Console output is captured so that tests can read the stub's recorded calls as text.
 * Private members are reached by their string names, so renaming one breaks these tests only at
 * run time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Servidor;
using Xunit;
using static Suporte.Tests.Apoio;

namespace Suporte.Tests
{
    // Os trabalhos da janela, pelo próprio código dela, contra o servidor substituto
    public class JanelaTestes : IDisposable
    {
        private readonly ServidorStub servidor;
        private readonly Suporte janela;
        /// <summary>
        /// Collects everything written to Console after the constructor redirects it. Assertions
        /// search this text for the stub's calls, so they depend on its exact format, such as
        /// "chamado=1133334444&amp;ana".
        /// </summary>
        private readonly StringWriter logServidor = new StringWriter();
        /// <summary>
        /// Keeps the original Console.Out so that Dispose can put the global writer back for the
        /// tests that follow.
        /// </summary>
        private readonly TextWriter console = Console.Out;

        public JanelaTestes()
        {
            string url;
            // The stub serves data from the "dados" folder next to the tests, and url receives its
            // base address.
            servidor = IniciarServidor(Path.Combine(PastaTestes, "dados"), out url);
            janela = new Suporte();
            // Redirects the window's service client to the stub; tests that call service methods
            // rely on this line.
            Campo<ServiceValmelor.webControle>(janela, "webServico").Url = url + "/SDTGWebService.asmx";
            // Redirection starts only after the window is built, so output written while the
            // window is constructed stays out of the log.
            Console.SetOut(logServidor);
        }

        public void Dispose()
        {
            // The console is restored first, so it points at a live writer even if a later cleanup
            // step throws.
            Console.SetOut(console);
            // Both tool processes are ended because some tests start them and leave them running.
            RustDesk.FinalizarProcesso("FenmeVik");
            RustDesk.FinalizarProcesso("winvnc");
            janela.Dispose();
            servidor.Parar();
        }

        private string Texto(string nome)
        {
            // Reads any control through the Control base class, so it works for text boxes, labels
            // and combo boxes alike.
            return Controle<Control>(janela, nome).Text;
        }

        private void PreencherChamado(string telefone, string nick)
        {
            // The phone number and nick together form the call key sent to the stub, for example
            // "2133335555&bruno".
            Controle<TextBox>(janela, "txb_TelefoneRemoto").Text = telefone;
            Controle<ComboBox>(janela, "cbx_Suporte").Text = nick;
        }

        [Fact]
        public void AbreComTextosIconeEImagem()
        {
            Assert.Contains("Conectar", Texto("lblInstrucoes"));
            Assert.Contains("avaliação", Texto("lblAvaliacaoInfo"));
            Assert.NotNull(janela.Icon);
            Assert.NotNull(Controle<Button>(janela, "btnAdministrador").Image);
            Assert.Equal(new[] { "Suporte Remoto", "Chamado", "Avaliação" }, Controle<TabControl>(janela, "tabControlGeral").TabPages.Cast<TabPage>().Select(t => t.Text));
        }

        [Fact]
        public void ChamadoAbertoDaLinhaDeComando()
        {
            // With 9999 the finish button stays disabled, and with 1001 the form is filled from
            // that open call.
            Chamar(janela, "CarregarChamadoAberto", "9999");
            Assert.False(Controle<Button>(janela, "btnFinalizar").Enabled);

            Chamar(janela, "CarregarChamadoAberto", "1001");
            Assert.True(Controle<Button>(janela, "btnFinalizar").Enabled);
            Assert.Equal("1133334444", Texto("txb_TelefoneRemoto"));
            Assert.Equal("ana", Texto("cbx_Suporte"));
            Assert.Equal("João Pereira", Texto("txb_Nome"));
            Assert.Equal("Impressora não imprime", Texto("txb_Titulo"));
            Assert.Equal("Verificar driver e fila de impressão", Texto("txb_Resumo"));
        }

        [Fact]
        public void BuscarChamadoETerceiraFalhaFechaAJanela()
        {
            // Wraps the steps that may show message boxes, and its Titulos records the titles of
            // those boxes.
            using (FechaDialogos dialogos = new FechaDialogos())
            {
                PreencherChamado("2133335555", "bruno");
                Chamar(janela, "btnBuscar_Click", null, EventArgs.Empty);
                Assert.Equal("Maria Oliveira", Texto("txb_Nome"));
                Assert.Equal("O programa de e-mail pede a senha a todo momento.", Texto("txb_Descricao"));
                // A successful search shows no dialog.
                Assert.Empty(dialogos.Titulos);

                // An empty phone number and then "0000" each count as a failed search. After the
                // success, the second failure leaves the window open and the third disposes it.
                PreencherChamado("", "bruno");
                Chamar(janela, "btnBuscar_Click", null, EventArgs.Empty);
                PreencherChamado("0000", "bruno");
                Chamar(janela, "btnBuscar_Click", null, EventArgs.Empty);
                Assert.False(janela.IsDisposed);
                Chamar(janela, "btnBuscar_Click", null, EventArgs.Empty);
                Assert.True(janela.IsDisposed);
            }
        }

        [Fact]
        public void ListaDeTecnicosDoServicoOuDoCsvEmbutido()
        {
            ListBox lista = Controle<ListBox>(janela, "lbx_Tecnicos");
            Chamar(janela, "carregarListadeTecnicos");
            // With the service up, the list holds four entries.
            Assert.Equal(4, lista.Items.Count);

            servidor.Parar();
            Chamar(janela, "carregarListadeTecnicos");
            // With the stub stopped, the list is reloaded from the embedded CSV with three names.
            // GetItemText reads the displayed text, which may differ from the item objects
            // themselves.
            Assert.Equal(new[] { "Ana Souza", "Bruno Lima", "Carla Mendes" }, lista.Items.Cast<object>().Select(lista.GetItemText));
        }

        [Fact]
        public void AvaliacaoEnviaEstrelasOuMotivo()
        {
            using (FechaDialogos dialogos = new FechaDialogos())
            {
                PreencherChamado("1133334444", "ana");
                // With no stars chosen, a box titled "Avaliação de serviço" appears and nothing is
                // sent.
                Chamar(janela, "Avaliacao_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "Avaliação de serviço" }, dialogos.Titulos);
                Assert.DoesNotContain("AvaliarChamado", logServidor.ToString());

                // Technician stars map to notaTecnico (4) and application stars to notaAplicativo
                // (2), with resolvido=true while "Sim" is selected.
                Controle<RatingControls.StarRatingControl>(janela, "cbxAvalTel").SelectedStar = 4;
                Controle<RatingControls.StarRatingControl>(janela, "cbxAvalApp").SelectedStar = 2;
                Controle<TextBox>(janela, "txb_Obs").Text = "Bom atendimento";
                Chamar(janela, "IncluirAvaliacaoDoAtendimento");
                Assert.Contains("chamado=1133334444&ana resolvido=true notaAplicativo=2 notaTecnico=4", logServidor.ToString());
                Assert.Contains("observacao=Bom atendimento", logServidor.ToString());

                // With "Não" selected, both grades go out as 0 whatever stars were chosen, and the
                // reason text is sent as observacao.
                Controle<RadioButton>(janela, "rbtnNao").Checked = true;
                Controle<TextBox>(janela, "txb_MotivoNao").Text = "Técnico não ligou";
                Chamar(janela, "IncluirAvaliacaoDoAtendimento");
                Assert.Contains("resolvido=false notaAplicativo=0 notaTecnico=0", logServidor.ToString());
                Assert.Contains("observacao=Técnico não ligou", logServidor.ToString());
                // Neither successful send added a dialog, so only the first warning is recorded.
                Assert.Single(dialogos.Titulos);

                // Serviço fora do ar no "Sim": a avaliação não vale como registrada e a janela segue
                servidor.Parar();
                Controle<RadioButton>(janela, "rbtnSim").Checked = true;
                // With the service down the method returns false, and the last box is titled
                // "Suporte Valmelor".
                Assert.False((bool)Chamar(janela, "IncluirAvaliacaoDoAtendimento"));
                Assert.Equal("Suporte Valmelor", dialogos.Titulos.Last());
            }
        }

        [Fact]
        public void SairSemAvaliarAvisaOServico()
        {
            PreencherChamado("2133335555", "bruno");
            Chamar(janela, "btnSairSemAvaliar_Click", null, EventArgs.Empty);
            Assert.Contains("SairSemAvaliarChamado: chamado=2133335555&bruno", logServidor.ToString());
        }

        [Fact]
        public void ConectarRustDeskRecusaFecharEMonitorAbreAvaliacao()
        {
            // The flag and the path to the copied executable make ConectarSuporteRemoto launch
            // that copy. Esperar waits until the process appears.
            Definir(janela, "ehWindows64", true);
            Definir(janela, "caminhoArquivoValmelor", CopiarFerramenta(NovaPasta(), "FenmeVik.exe"));
            using (new FechaDialogos())
            {
                Assert.True((bool)Chamar(janela, "ConectarSuporteRemoto"));
                Assert.True(Esperar(() => RustDesk.ProcessoEstaRodando("FenmeVik")));

                // A user close is cancelled while the remote tool is running.
                FormClosingEventArgs fechar = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Chamar(janela, "OnFormClosing", fechar);
                Assert.True(fechar.Cancel);

                RustDesk.FinalizarProcesso("FenmeVik");
                Assert.True(Esperar(() => !RustDesk.ProcessoEstaRodando("FenmeVik")));
                // Once the process has ended, one monitor tick moves to the evaluation tab and
                // sets the status text.
                Chamar(janela, "monitorarAtividadeConexao", null, EventArgs.Empty);
            }
            Assert.Equal("tabAvaliacao", Controle<TabControl>(janela, "tabControlGeral").SelectedTab.Name);
            Assert.Equal("Desconectado aguardando avaliação do operador", Campo<ToolStripStatusLabel>(janela, "lblstatus").Text);

            // Avaliar e pedir novo atendimento no modo padrão inicia o aplicativo de novo
            PreencherChamado("1133334444", "ana");
            Controle<RatingControls.StarRatingControl>(janela, "cbxAvalTel").SelectedStar = 4;
            using (FechaDialogos dialogos = new FechaDialogos())
            {
                Chamar(janela, "Avaliacao_Click", null, EventArgs.Empty);
                Assert.DoesNotContain("Problema identificado", dialogos.Titulos);
            }
            // Evaluating in the default mode starts the tool again.
            Assert.True(Esperar(() => RustDesk.ProcessoEstaRodando("FenmeVik")));
        }

        [Fact]
        public void ConectarUltraVNCComTecnicoDaListaEFinalizar()
        {
            string pasta = NovaPasta();
            CopiarFerramenta(pasta, "winvnc.exe");
            // A minimal ini is written next to winvnc.exe so that the finish step can be checked
            // for leaving it in place.
            File.WriteAllText(Path.Combine(pasta, "UltraVNC.ini"), "[Permissions]");
            Definir(janela, "caminhoRaiz", pasta);
            Definir(janela, "enderecoServidor", "localhost");
            using (new FechaDialogos())
            {
                Controle<TextBox>(janela, "txb_CodigoTecnico").Text = "0";
                // Code "0" is rejected before anything launches, which the missing winvnc.log
                // confirms.
                Assert.False((bool)Chamar(janela, "ValidarInfoOperador"));
                Assert.False(File.Exists(Path.Combine(pasta, "winvnc.log")));

                // Sem código digitado vale o Codigo do técnico escolhido na lista
                Controle<TextBox>(janela, "txb_CodigoTecnico").Text = "";
                Chamar(janela, "carregarListadeTecnicos");
                // With the code box empty, the technician at index 1 of the list is used instead.
                Controle<ListBox>(janela, "lbx_Tecnicos").SelectedIndex = 1;
                Assert.True((bool)Chamar(janela, "ValidarInfoOperador"));
                Assert.True(Esperar(() => RustDesk.ProcessoEstaRodando("winvnc")));
                // The launched copy logs its arguments; enderecoServidor supplies "localhost" in
                // the connect target.
                Assert.Contains("argumentos=-connect localhost::5902 -run pasta=" + pasta, File.ReadAllText(Path.Combine(pasta, "winvnc.log")));
                // Connecting also leaves a suporte.tsgk file in the folder.
                Assert.True(File.Exists(Path.Combine(pasta, "suporte.tsgk")));

                PreencherChamado("1133334444", "ana");
                // Finishing stops winvnc, keeps UltraVNC.ini and switches to the evaluation tab.
                Chamar(janela, "btnFinalizar_Click", null, EventArgs.Empty);
            }
            Assert.False(RustDesk.ProcessoEstaRodando("winvnc"));
            Assert.True(File.Exists(Path.Combine(pasta, "UltraVNC.ini")));
            Assert.Equal("tabAvaliacao", Controle<TabControl>(janela, "tabControlGeral").SelectedTab.Name);
        }
    }
}

/*
 * Runs a remote support session in one Windows Forms window, from connecting through ticket lookup
 * to a rating sent to a web service. At load, the OS bitness picks the mode. 64-bit uses an
 * executable fetched by gerenciadorRustDesk. 32-bit uses a ZIP fetched by gerenciadorUltraVNC and
 * unzipped into caminhoRaiz, plus a technician code. Shown then builds the service URL from the
 * server address. Once a session starts, a two-second timer polls process names and opens the
 * rating tab when they end, while the flags modoUltraVNC, suporteIniciado, podeFechar and
 * trocandoAbaPeloCodigo coordinate the handlers and the close gate in OnFormClosing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using A;

namespace Suporte
{
    /// <summary>
    /// Controls and event wiring come from InitializeComponent. The three pages of tabControlGeral
    /// hold the connect step (tabOperador), the ticket step (tabTecnico) and the rating step
    /// (tabAvaliacao), and the code moves the user between them by setting SelectedTab.
    /// </summary>
    public class Suporte : Form
    {
        #region Variaveis Globais
        /// <summary>
        /// Filled in FormSuporte_Shown. Element 0 is the program path, so a length of exactly 2
        /// means one extra argument, which is taken as a ticket id.
        /// </summary>
        private string[] argumentosLinhaComando;

        /// <summary>
        /// Incremented on every click of btnBuscar, including clicks rejected for empty fields, and
        /// reset to 0 only when a ticket is found. Three misses in a row push it to 3, which passes
        /// the "&gt; 2" test and closes the form.
        /// </summary>
        private int contadorBuscasFalhas = 0;
        /// <summary>
        /// Chooses the UltraVNC path in BtnTecnico_Click, IniciarSuporte and Avaliacao_Click. It is
        /// set in FormSuporte_Load on 32-bit, by both AtivarModo methods, and by BtnTecnico_Click
        /// when the user accepts the fallback offer.
        /// </summary>
        private bool modoUltraVNC = false;
        /// <summary>
        /// Written once in FormSuporte_Load. While it is false, VerificarRustDesk,
        /// AtivarModoRustDesk, ConectarSuporteRemoto and the mode tab handler all refuse the
        /// default mode.
        /// </summary>
        private bool ehWindows64 = false;
        /// <summary>
        /// Raised around every programmatic change of cbx_TabControl.SelectedIndex and lowered
        /// right after it. If it were left true, every later user click on a mode tab would be
        /// ignored.
        /// </summary>
        private bool trocandoAbaPeloCodigo = false;
        /// <summary>
        /// Set from LocalFileExists before a download starts. It only picks the wording of status
        /// and progress texts: first download when true, update when false. A valid file clears it.
        /// </summary>
        private bool rustDeskAusente = false;

        /// <summary>
        /// FinalizarRustDesk kills this process when it is set and still running.
        /// monitorarAtividadeConexao sets it to null after a session ends.
        /// </summary>
        private Process processoValmelor;

        /// <summary>
        /// Created in CriarGerenciadoresDownload, recreated on demand in VerificarRustDesk when
        /// null, and cancelled, disposed and set to null in FormSuporte_FormClosing. That is why
        /// the completion handler checks for null after each await.
        /// </summary>
        private ZipDownloader gerenciadorRustDesk;
        /// <summary>
        /// Same lifecycle as gerenciadorRustDesk. It targets arquivoZipUltraVNC, and
        /// ExtrairUltraVNC unpacks its file after the file passes TryVerifyIntegrity.
        /// </summary>
        private ZipDownloader gerenciadorUltraVNC;
        /// <summary>
        /// When true, OnFormClosing lets a user close go through even while support processes still
        /// run. EncerrarSuporte and btnAdministrador_Click set it to true; MarcarSuporteIniciado
        /// and ReabrirAtendimento set it to false.
        /// </summary>
        private bool podeFechar = false;
        /// <summary>
        /// Only MarcarSuporteIniciado writes it, so it stays true after the first session. While
        /// false, OnFormClosing uses the fast PararSuporte(true) with no waits.
        /// </summary>
        private bool suporteIniciado = false;

        /// <summary>
        /// Polling timer for the default-mode session. ConectarSuporteRemoto creates it on demand
        /// with a 2000 ms interval. PararSuporte stops it, disposes it and sets it to null, so the
        /// next session builds a fresh timer and the Tick handler is attached only once per timer.
        /// </summary>
        private System.Windows.Forms.Timer demoraEncerrado;
        /// <summary>
        /// Counterpart of demoraEncerrado for UltraVNC sessions. ValidarInfoOperador creates it,
        /// and monitorarAtividadeUltraVNC handles its ticks.
        /// </summary>
        private System.Windows.Forms.Timer demoraEncerradoUltraVNC;

        /// <summary>
        /// Container passed to toolTip1 and bindingSource1 in InitializeComponent, so that
        /// Dispose(bool) releases them along with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControlGeral;
        private System.Windows.Forms.TabPage tabOperador;
        private System.Windows.Forms.TabPage tabTecnico;
        private System.Windows.Forms.TabPage tabAvaliacao;
        private System.Windows.Forms.TextBox txb_Nome;
        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.Button btnBuscar;
        private System.Windows.Forms.Label lblDescricao;
        private System.Windows.Forms.TextBox txb_Titulo;
        private System.Windows.Forms.Label lblNome;
        private System.Windows.Forms.Label lblTecnicoChamado;
        private System.Windows.Forms.TextBox txb_TelefoneRemoto;
        private System.Windows.Forms.Label lblTelefone;
        private System.Windows.Forms.Label lblInstrucoes;
        private System.Windows.Forms.Button btnTecnico;
        private System.Windows.Forms.GroupBox gbx_Avaliacao;
        private System.Windows.Forms.RadioButton rbtnNao;
        private System.Windows.Forms.RadioButton rbtnSim;
        private System.Windows.Forms.Label lblAvaliacaoInfo;
        private System.Windows.Forms.TabControl tabControlAvaliacao;
        private System.Windows.Forms.TabPage abaOperador;
        private System.Windows.Forms.TabPage abaTecnico;
        private System.Windows.Forms.Label lblAvalAtendimento;
        private System.Windows.Forms.TextBox txb_Obs;
        private System.Windows.Forms.Label lblObs;
        private System.Windows.Forms.Label lblAvalApp;
        private System.Windows.Forms.TextBox txb_MotivoNao;
        private System.Windows.Forms.Label lblMotivoNao;
        private System.Windows.Forms.Button btnAvaliar;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblstatus;
        private System.Windows.Forms.ToolTip toolTip1;
        private RatingControls.StarRatingControl cbxAvalApp;
        private RatingControls.StarRatingControl cbxAvalTel;
        private System.Windows.Forms.ListBox lbx_Tecnicos;
        private System.Windows.Forms.Button btnFinalizar;
        private System.Windows.Forms.TextBox txb_Descricao;
        private System.Windows.Forms.ComboBox cbx_Suporte;
        private System.Windows.Forms.BindingSource bindingSource1;
        private System.Windows.Forms.TextBox txb_Desc;
        private System.Windows.Forms.Label lblDesc;
        private System.Windows.Forms.Label lblResumo;
        private System.Windows.Forms.TextBox txb_Resumo;
        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.Label lblAviso;
        private System.Windows.Forms.ToolStripProgressBar barraProgresso;
        private System.Windows.Forms.Label labelTecnico;
        private System.Windows.Forms.TextBox txb_CodigoTecnico;
        private System.Windows.Forms.Button btnSairSemAvaliar;
        private System.Windows.Forms.TabControl cbx_TabControl;
        private System.Windows.Forms.TabPage tabUltraVNC;
        private System.Windows.Forms.TabPage tabRustDesk;
        private System.Windows.Forms.Button btnAdministrador;

        private readonly string CHAVE_SERVICO = "<CHAVE_DO_SERVICO>"; // Chave usada para listar os técnicos no web service
        /// <summary>
        /// Stays empty until ConfigurarServidor runs from FormSuporte_Shown. AutenticaUrl rejects
        /// the empty value in ValidarInfoOperador, and AdicionarRegraFirewall uses it as the rule's
        /// remote address, so that call must come after ConfigurarServidor.
        /// </summary>
        private string enderecoServidor = ""; // Endereço do WebServer
        private readonly string caminhoServico = "/SDTGWebService.asmx";
        /// <summary>
        /// FormSuporte_Load may switch this to a folder beside the executable. Every later
        /// extraction, UltraVNC.ini check, UltraVNC.Fechar/Conectar call and cleanup in
        /// removeTemporarios uses whatever value Load leaves here.
        /// </summary>
        private string caminhoRaiz = Path.Combine(Path.GetTempPath(), "ALDELIASuporte"); // Pasta onde será extraido o UltraVNC
        /// <summary>
        /// Download target of gerenciadorUltraVNC and the input of ExtrairUltraVNC. It stays under
        /// the temp path even when caminhoRaiz moves.
        /// </summary>
        private readonly string arquivoZipUltraVNC = Path.Combine(Path.GetTempPath(), "ALDELIASuporte.zip");
        private readonly string urlUltraVNC = "https://downloads.suporte.example/ultravnc.zip";
        private readonly string hashUltraVNC = "<HASH_ULTRAVNC>";
        /// <summary>
        /// Download target of gerenciadorRustDesk. ConectarSuporteRemoto checks that this same file
        /// exists and hands it to RustDesk.Executar.
        /// </summary>
        private readonly string caminhoArquivoValmelor = Path.Combine(Path.GetTempPath(), "FenmeVik.exe");
        private readonly string urlRustDesk = "https://downloads.suporte.example/FenmeVik.exe";
        private readonly string hashRustDesk = "<HASH_RUSTDESK>";
        /// <summary>
        /// First name tried by RustDeskRodando and FinalizarRustDesk.
        /// </summary>
        private readonly string processoRustDesk = "FenmeVik";

        /// <summary>
        /// Only builds the controls. All setup happens in the Load and Shown handlers that
        /// InitializeComponent attaches.
        /// </summary>
        public Suporte()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so every form instance shares it. Its Url is assigned in ConfigurarServidor, and
        /// the ticket, list, rating and exit calls all go through this one proxy.
        /// </summary>
        private static readonly global::Suporte.ServiceValmelor.webControle webServico = new global::Suporte.ServiceValmelor.webControle();

        #endregion

        #region Eventos Form Load e clique nas abas
        /// <summary>
        /// The order of steps matters here. The TLS settings come first, then the working folder is
        /// settled, then both download managers exist before any check. On 32-bit the method ends
        /// with the status message and never reaches CarregarRustDesk. On 64-bit it ends by
        /// checking the executable.
        /// </summary>
        private void FormSuporte_Load(object sender, EventArgs e)
        {
            // These ServicePointManager settings are process-wide and cover later web service
            // calls and downloads. With Expect100Continue false, request bodies go out without
            // first waiting for a 100-Continue reply.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.Expect100Continue = false;
            CenterToScreen();

            abaTecnico.Enabled = false;
            cbxAvalTel.BackColor = Color.Transparent;
            cbxAvalApp.BackColor = Color.Transparent;

            // Evita que o chamado seja criado no caminho do programa, exemplo: Arquivos de programas
            if (System.IO.File.Exists("suporte.tsgk") || !HasWritePermission(caminhoRaiz))
            {
                // The marker file is looked up relative to the current directory. Its presence, or
                // a temp folder that fails the write test, moves the working folder next to the
                // executable.
                caminhoRaiz = AppDomain.CurrentDomain.BaseDirectory + "ALDELIASuporte";
            }
            // Evita que o chamado seja criado no caminho do programa, exemplo: Program files x86
            if (!HasWritePermission(caminhoRaiz))
            {
                caminhoRaiz = AppDomain.CurrentDomain.BaseDirectory + "ALDELIASuporte";
            }
            // Builds both managers up front. The null checks in VerificarRustDesk and
            // VerificarUltraVNC only create new ones after FormSuporte_FormClosing has cleared
            // them.
            CriarGerenciadoresDownload();

            ehWindows64 = Environment.Is64BitOperatingSystem;

            if (!ehWindows64)
            {
                modoUltraVNC = true;
                MessageBox.Show("Por favor, entre em contato com o setor de Suporte.\r\nInstale o Suporte Valmelor versão 64 bits", "Nos diga seu problema!", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // These controls are shown here, but AtivarModoUltraVNC below sets
                // btnAdministrador.Visible again from EhAdministrador(), so the button ends up
                // visible only for a non-elevated user.
                lbx_Tecnicos.Visible = true;
                txb_CodigoTecnico.Visible = true;
                labelTecnico.Visible = true;
                btnAdministrador.Visible = true;
                // AtivarModoUltraVNC repeats both calls a moment later. If this first check
                // started a download, the second VerificarUltraVNC sees IsDownloading and only
                // updates the status text.
                carregarListadeTecnicos();
                CarregarUltraVNC();
            }

            // modoUltraVNC is true only on 32-bit here, so 64-bit starts in RustDesk mode.
            if (!modoUltraVNC)
            {
                AtivarModoRustDesk();
            }
            else
            {
                AtivarModoUltraVNC();
            }
            // Index 0 is tabRustDesk and index 1 is tabUltraVNC, following the order in which
            // InitializeComponent adds them. The guard keeps this selection from running the mode
            // switch a second time.
            trocandoAbaPeloCodigo = true;
            if (!ehWindows64)
            {
                cbx_TabControl.SelectedIndex = 1;
            }
            else
            {
                cbx_TabControl.SelectedIndex = 0;
            }
            trocandoAbaPeloCodigo = false;

            // On 32-bit this message replaces "Modo UltraVNC selecionado", and the return skips
            // CarregarRustDesk, which would refuse on 32-bit anyway.
            if (!ehWindows64)
            {
                lblstatus.Text = "Este Sistema Operacional não suporta o Suporte Valmelor, entre em contato com o Suporte...";
                return;
            }
            CarregarRustDesk();
        }

        /// <summary>
        /// Attached to rbtnSim.CheckedChanged, not to a tab. It shows and enables the star-rating
        /// page and disables the reason page, so only the page that matches the Sim/Não choice can
        /// be edited.
        /// </summary>
        private void TabOperador_Click(object sender, EventArgs e)
        {
            tabControlAvaliacao.SelectedTab = abaOperador;
            abaOperador.Enabled = true;
            abaTecnico.Enabled = false;
        }

        /// <summary>
        /// Attached to rbtnNao.CheckedChanged. It mirrors TabOperador_Click, enabling the reason
        /// page and disabling the star page.
        /// </summary>
        private void TabTecnico_Click(object sender, EventArgs e)
        {
            tabControlAvaliacao.SelectedTab = abaTecnico;
            abaTecnico.Enabled = true;
            abaOperador.Enabled = false;
        }

        /// <summary>
        /// In the default mode this first tries ConectarSuporteRemoto. On failure it offers the
        /// UltraVNC fallback. That fallback sets the flag and loads the list and files without
        /// calling AtivarModoUltraVNC, so the mode tab index and button positions stay as they are.
        /// </summary>
        private void BtnTecnico_Click(object sender, EventArgs e)
        {
            if (!modoUltraVNC)
            {
                if (ConectarSuporteRemoto())
                {
                    return;
                }
                if (MessageBox.Show("Deseja acionar o Suporte de Teleatendimento?", "Nos diga seu problema!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    modoUltraVNC = true;
                    lbx_Tecnicos.Visible = true;
                    txb_CodigoTecnico.Visible = true;
                    labelTecnico.Visible = true;
                    tabControlGeral.SelectedTab = tabOperador;
                    carregarListadeTecnicos();
                    CarregarUltraVNC();
                    return;
                }
                lblstatus.Text = "Converse com o Técnico enquanto o suporte não conecta";
                return;
            }
            UltraVNC.RunAs = false;
            IniciarSuporte();
        }

        /// <summary>
        /// Requires either a list selection or a typed code. The single "|" evaluates both sides.
        /// ValidarInfoOperador then performs the whole connection and returns the result that
        /// chooses the tab.
        /// </summary>
        private void IniciarSuporte()
        {
            if (modoUltraVNC)
            {
                if (lbx_Tecnicos.SelectedIndices.Count > 0 | !string.IsNullOrEmpty(txb_CodigoTecnico.Text.Trim()))
                {
                    if (ValidarInfoOperador())
                    {
                        tabControlGeral.SelectedTab = tabTecnico;
                        return;
                    }
                    tabControlGeral.SelectedTab = tabOperador;
                    return;
                }
                MessageBox.Show("Selecione ou informe um técnico para o suporte efetuar a conexão remota", "Suporte Valmelor", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // If the default-mode connection fails, the user goes back to the connect page.
            if (!ConectarSuporteRemoto())
            {
                tabControlGeral.SelectedTab = tabOperador;
            }
        }
        #endregion

        #region UltraVNC - download
        /// <summary>
        /// Copies the reported percentage straight into the progress bar and the status text.
        /// </summary>
        private void DownloadUltraVNC_Progresso(object sender, DownloadProgressChangedEventArgs e)
        {
            barraProgresso.Value = e.ProgressPercentage;
            lblstatus.Text = "Baixando UltraVNC: " + e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// Runs when the UltraVNC download ends. A cancelled or failed download shows the full
        /// exception text after a one-second pause. Otherwise the file must pass TryVerifyIntegrity
        /// and ExtrairUltraVNC before btnTecnico is enabled again, because BaixarUltraVNC disabled
        /// it.
        /// </summary>
        private async void DownloadUltraVNC_Concluido(object sender, AsyncCompletedEventArgs e)
        {
            barraProgresso.Visible = false;
            if (e.Cancelled || e.Error != null)
            {
                await Task.Delay(1000);
                string erro = e.Error != null ? e.Error.ToString() : "Download cancelado";
                lblstatus.Text = erro;
                MessageBox.Show("Falha no download: " + erro, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            lblstatus.Text = "Verificando arquivo baixado...";
            this.Refresh();
            bool valido = false;
            int tentativas = 0;
            string mensagem = null;
            // Up to five checks. The first runs at once, and attempts two to five each wait one
            // second, so at most four seconds of delay. mensagem keeps the text of the last failed
            // attempt for the status line.
            while (!valido && tentativas < 5)
            {
                tentativas++;
                if (tentativas > 1)
                {
                    await Task.Delay(1000);
                }
                // If FormSuporte_FormClosing sets the manager to null during an await, every
                // remaining attempt fails and the invalid-file branch runs.
                if (gerenciadorUltraVNC != null && gerenciadorUltraVNC.TryVerifyIntegrity(out mensagem))
                {
                    valido = true;
                }
            }

            if (!valido)
            {
                lblstatus.Text = "Arquivo baixado inválido" + (string.IsNullOrEmpty(mensagem) ? string.Empty : " (" + mensagem + ")");
                MessageBox.Show("O arquivo baixado está corrompido.\r\n\r\nPor favor, tente novamente mais tarde.", "Falha na verificação", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Extraction happens only after verification. If it fails, btnTecnico stays disabled.
            if (!ExtrairUltraVNC())
            {
                lblstatus.Text = "Falha ao extrair o UltraVNC";
                MessageBox.Show("Não foi possível extrair os arquivos do UltraVNC.\r\n\r\nPor favor, tente novamente mais tarde.", "Falha na extração", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            btnTecnico.Enabled = true;
            lblstatus.Text = "UltraVNC pronto para uso";
        }

        /// <summary>
        /// Entry point used by FormSuporte_Load, by the fallback in BtnTecnico_Click and by the
        /// retries after UltraVNC.Fechar or UltraVNC.Conectar fail.
        /// </summary>
        private void CarregarUltraVNC()
        {
            VerificarUltraVNC(false);
        }

        /// <summary>
        /// A file that passes TryVerifyIntegrity and extracts to a folder containing UltraVNC.ini
        /// makes the mode ready with no download. A verification failure or an extraction failure
        /// falls through to BaixarUltraVNC with a reason. While a download is running, only the
        /// status changes.
        /// </summary>
        private void VerificarUltraVNC(bool forcar)
        {
            if (gerenciadorUltraVNC == null)
            {
                gerenciadorUltraVNC = new ZipDownloader(urlUltraVNC, hashUltraVNC, arquivoZipUltraVNC);
            }
            if (gerenciadorUltraVNC.IsDownloading)
            {
                lblstatus.Text = "Download do UltraVNC em andamento...";
                return;
            }
            lblstatus.Text = "Verificando arquivos do UltraVNC";
            this.Refresh();
            string mensagem;
            // If the file passes verification but extraction fails, the reason text is replaced,
            // so the status shows the extraction failure rather than the integrity message.
            if (gerenciadorUltraVNC.TryVerifyIntegrity(out mensagem))
            {
                if (ExtrairUltraVNC())
                {
                    barraProgresso.Visible = false;
                    btnTecnico.Enabled = true;
                    lblstatus.Text = "UltraVNC pronto para uso";
                    return;
                }
                mensagem = "falha ao extrair os arquivos";
            }
            BaixarUltraVNC(mensagem);
        }

        /// <summary>
        /// Disables btnTecnico until DownloadUltraVNC_Concluido re-enables it, and hands both
        /// handlers to the manager's asynchronous download.
        /// </summary>
        private void BaixarUltraVNC(string motivo)
        {
            btnTecnico.Enabled = false;
            barraProgresso.Visible = true;
            barraProgresso.Value = 0;
            lblstatus.Text = string.IsNullOrEmpty(motivo) ? "Baixando UltraVNC..." : "Baixando UltraVNC (" + motivo + ")";
            this.Refresh();
            gerenciadorUltraVNC.BaixarArquivo(new DownloadProgressChangedEventHandler(DownloadUltraVNC_Progresso), new AsyncCompletedEventHandler(DownloadUltraVNC_Concluido));
        }

        /// <summary>
        /// Returns true only when UltraVNC.ini exists afterwards. If the file is already there, the
        /// ZIP is not unpacked again. Any exception is logged and reported as false.
        /// </summary>
        private bool ExtrairUltraVNC()
        {
            try
            {
                if (!System.IO.File.Exists(arquivoZipUltraVNC))
                {
                    return false;
                }
                if (!Directory.Exists(caminhoRaiz))
                {
                    Directory.CreateDirectory(caminhoRaiz);
                }
                string arquivoSuporte = Path.Combine(caminhoRaiz, @"UltraVNC.ini");
                if (!System.IO.File.Exists(arquivoSuporte))
                {
                    Extrair.UnZip(arquivoZipUltraVNC, caminhoRaiz);
                }
                return System.IO.File.Exists(arquivoSuporte);
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                return false;
            }
        }
        #endregion

        #region RustDesk - download
        /// <summary>
        /// Called from FormSuporte_Load and again from ConfigurarServidor.
        /// </summary>
        private void CarregarRustDesk()
        {
            VerificarRustDesk(false);
        }

        /// <summary>
        /// The wording follows rustDeskAusente: "Baixando" for a first download, "Atualizando" when
        /// a local file already existed.
        /// </summary>
        private void DownloadRustDesk_Progresso(object sender, DownloadProgressChangedEventArgs e)
        {
            barraProgresso.Value = e.ProgressPercentage;
            if (rustDeskAusente)
            {
                lblstatus.Text = "Baixando aplicativo de suporte: " + e.ProgressPercentage.ToString() + "%";
                return;
            }
            lblstatus.Text = "Atualizando aplicativo de suporte: " + e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// Unlike the UltraVNC handler, a cancelled or failed download can still end in "ready".
        /// First, a non-empty local file gets one integrity check after a 1.5-second wait. Then,
        /// for a cancellation with any local file, a second check runs after one more second. Only
        /// if both miss is the short e.Error.Message shown.
        /// </summary>
        private async void DownloadRustDesk_Concluido(object sender, AsyncCompletedEventArgs e)
        {
            barraProgresso.Visible = false;
            string mensagem = null;
            if (e.Cancelled || e.Error != null)
            {
                await Task.Delay(1000);
                // The size test skips the integrity check when the file exists but is empty.
                if (gerenciadorRustDesk != null && gerenciadorRustDesk.LocalFileExists() && gerenciadorRustDesk.GetLocalFileSize() > 0L)
                {
                    await Task.Delay(500);
                    if (gerenciadorRustDesk.TryVerifyIntegrity(out mensagem))
                    {
                        rustDeskAusente = false;
                        btnTecnico.Enabled = true;
                        lblstatus.Text = "Aplicativo de suporte pronto para uso";
                        return;
                    }
                }
                string erro = e.Error != null ? e.Error.Message : "Download cancelado";
                // Trace for a cancelled download that left a file failing the first check: the
                // status changes to "Verificando arquivo existente...", and a second
                // TryVerifyIntegrity decides between ready and the error box.
                if (e.Cancelled && gerenciadorRustDesk != null && gerenciadorRustDesk.LocalFileExists())
                {
                    lblstatus.Text = "Verificando arquivo existente...";
                    await Task.Delay(1000);
                    if (gerenciadorRustDesk.TryVerifyIntegrity(out mensagem))
                    {
                        rustDeskAusente = false;
                        btnTecnico.Enabled = true;
                        lblstatus.Text = "Aplicativo de suporte pronto para uso";
                        return;
                    }
                }
                lblstatus.Text = erro;
                MessageBox.Show("Falha no download do aplicativo de suporte: " + erro + "\r\n\r\nPor favor, tente novamente mais tarde.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            lblstatus.Text = "Verificando arquivo baixado...";
            this.Refresh();
            bool valido = false;
            int tentativas = 0;
            // Same retry plan as the UltraVNC handler: up to five checks, with one second between
            // attempts two to five.
            while (!valido && tentativas < 5)
            {
                tentativas++;
                if (tentativas > 1)
                {
                    await Task.Delay(1000);
                }
                if (gerenciadorRustDesk != null && gerenciadorRustDesk.TryVerifyIntegrity(out mensagem))
                {
                    valido = true;
                }
            }

            if (!valido)
            {
                lblstatus.Text = "Aplicativo de suporte inválido" + (string.IsNullOrEmpty(mensagem) ? string.Empty : " (" + mensagem + ")");
                MessageBox.Show("O aplicativo de suporte baixado está corrompido.\r\n\r\nPor favor, tente novamente mais tarde.", "Falha na verificação", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            rustDeskAusente = false;
            btnTecnico.Enabled = true;
            lblstatus.Text = "Aplicativo de suporte pronto para uso";
        }

        /// <summary>
        /// There is no extraction step: the verified download is itself the program that
        /// ConectarSuporteRemoto runs. A file that passes TryVerifyIntegrity enables btnTecnico at
        /// once; any other case starts BaixarRustDesk with the failure message as the reason.
        /// </summary>
        private void VerificarRustDesk(bool forcar)
        {
            if (!ehWindows64)
            {
                lblstatus.Text = "Este Sistema Operacional não suporta o Suporte Valmelor, entre em contato com o Suporte...";
                return;
            }
            if (gerenciadorRustDesk == null)
            {
                gerenciadorRustDesk = new ZipDownloader(urlRustDesk, hashRustDesk, caminhoArquivoValmelor);
            }
            if (gerenciadorRustDesk.IsDownloading)
            {
                lblstatus.Text = "Download do aplicativo de suporte em andamento...";
                return;
            }
            // Must be set before BaixarRustDesk, whose status text and the progress handler read
            // it.
            rustDeskAusente = !gerenciadorRustDesk.LocalFileExists();
            string mensagem;
            if (gerenciadorRustDesk.TryVerifyIntegrity(out mensagem))
            {
                btnTecnico.Enabled = true;
                barraProgresso.Visible = false;
                lblstatus.Text = "Pronto para iniciar o suporte remoto";
                return;
            }
            BaixarRustDesk(mensagem);
        }

        /// <summary>
        /// Trace of the text: a missing file gives "Baixando o aplicativo de suporte...". An
        /// existing file with a reason gives "Atualizando o aplicativo de suporte (reason)". An
        /// existing file without a reason gives the plain update text.
        /// </summary>
        private void BaixarRustDesk(string motivo)
        {
            btnTecnico.Enabled = false;
            barraProgresso.Visible = true;
            barraProgresso.Value = 0;
            string texto;
            if (rustDeskAusente)
            {
                texto = "Baixando o aplicativo de suporte...";
            }
            else if (!string.IsNullOrEmpty(motivo))
            {
                texto = "Atualizando o aplicativo de suporte (" + motivo + ")";
            }
            else
            {
                texto = "Atualizando o aplicativo de suporte...";
            }
            lblstatus.Text = texto;
            this.Refresh();
            gerenciadorRustDesk.BaixarArquivo(new DownloadProgressChangedEventHandler(DownloadRustDesk_Progresso), new AsyncCompletedEventHandler(DownloadRustDesk_Concluido));
        }

        /// <summary>
        /// Both managers get the URL, hash and target path fields of their mode. Later null checks
        /// in the Verificar methods recreate them with the same values.
        /// </summary>
        private void CriarGerenciadoresDownload()
        {
            gerenciadorRustDesk = new ZipDownloader(urlRustDesk, hashRustDesk, caminhoArquivoValmelor);
            gerenciadorUltraVNC = new ZipDownloader(urlUltraVNC, hashUltraVNC, arquivoZipUltraVNC);
        }
        #endregion

        #region funcoes gerais
        /// <summary>
        /// Creates the folder when it is missing, then creates and deletes a uniquely named file
        /// inside it. Any exception, including a null path, returns false. A folder created before
        /// a failed file write is left in place.
        /// </summary>
        public static bool HasWritePermission(string tempfilepath)
        {
            try
            {
                // Adds a trailing separator unless the path already ends in one of the two, for
                // example "C:\Temp\X" becomes "C:\Temp\X\".
                if (!tempfilepath.EndsWith("\\"))
                {
                    if (!tempfilepath.EndsWith("/"))
                    {
                        tempfilepath += "\\";
                    }
                }
                if (!Directory.Exists(tempfilepath))
                {
                    Directory.CreateDirectory(tempfilepath);
                }
                // The GUID in the name keeps the probe from clashing with an existing file or with
                // a concurrent run.
                string arquivoTeste = Path.Combine(tempfilepath, "tmp_" + Guid.NewGuid().ToString() + ".tmp");
                using (System.IO.File.Create(arquivoTeste))
                {
                }
                System.IO.File.Delete(arquivoTeste);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the folder's contents depth-first but keeps the top folder. A subfolder is
        /// removed only after its own recursive call has emptied it, because DirectoryInfo.Delete()
        /// without recursion fails on a non-empty folder. An error inside a nested call leaves that
        /// subfolder non-empty, so the outer Delete throws and the outer loop stops there too.
        /// </summary>
        private void removeTemporarios(string pasta)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(pasta);

                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                foreach (DirectoryInfo subDirectory in di.GetDirectories())
                {
                    removeTemporarios(subDirectory.FullName);
                    subDirectory.Delete();
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
        }

        /// <summary>
        /// Returns only the first table in the XML. XML with no table makes Tables[0] throw.
        /// </summary>
        private DataTable CarregaXmlParaDataTable(string xmlStr)
        {
            DataSet ds = new DataSet();
            StringReader stringReader = new StringReader(xmlStr);
            ds.ReadXml(stringReader);
            return ds.Tables[0];
        }

        /// <summary>
        /// Rules: the input must be non-blank, trimmed, parse as an int, and fall between 1 and
        /// IPEndPoint.MaxPort (65535). Trace: " 5900 " passes as 5900, "12a" fails the numeric
        /// rule, and "0" or "70000" fail the range rule.
        /// </summary>
        private bool ValidarIdConexao(string parametro, out int idConexao, out string mensagemErro)
        {
            idConexao = 0;
            mensagemErro = string.Empty;
            if (string.IsNullOrWhiteSpace(parametro))
            {
                mensagemErro = "Informe o código do técnico.";
                return false;
            }
            parametro = parametro.Trim();
            if (!int.TryParse(parametro, out idConexao))
            {
                mensagemErro = "O código do técnico deve ser numérico.";
                return false;
            }
            if (idConexao < 1 || idConexao > IPEndPoint.MaxPort)
            {
                mensagemErro = "O código do técnico deve estar entre 1 e 65535.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts an IP literal, "localhost", or a name of at most 253 characters that contains a
        /// dot or consists only of letters, digits and hyphens. For example, "srv-01" passes
        /// through the regex and "srv_01" is rejected.
        /// </summary>
        private bool AutenticaUrl(string endereco)
        {
            if (string.IsNullOrWhiteSpace(endereco))
            {
                return false;
            }
            endereco = endereco.Trim();
            IPAddress ip;
            if (IPAddress.TryParse(endereco, out ip))
            {
                return true;
            }
            if (endereco.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (endereco.Length > 0)
            {
                if (endereco.Length <= 253)
                {
                    if (endereco.Contains(".") || Regex.IsMatch(endereco, "^[a-zA-Z0-9-]+$"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Operador - Funções

        // Validações de informações do operador antes de iniciar atendimento
        private bool ValidarInfoOperador()
        {
            // Each step must succeed before the next, and any failure returns false. The steps
            // are: confirmation dialog, technician code, code and server checks, UltraVNC.Fechar,
            // UltraVNC.ini check, writing suporte.tsgk, UltraVNC.Conectar, then marking the
            // session started and starting the two-second poll.
            Confirmacao confirma = new Confirmacao();

            // The dialog's result is not read, so the steps below run however the dialog is
            // closed.
            confirma.ShowDialog();
            confirma.Dispose();

            string parametro = "";

            // A typed code wins over the list. With nothing selected, SelectedValue is null and
            // Convert.ToString turns it into "", which the blank check below rejects.
            if (String.IsNullOrEmpty(txb_CodigoTecnico.Text.Trim()))
            {
                parametro = Convert.ToString(lbx_Tecnicos.SelectedValue);
            }
            else
            {
                parametro = txb_CodigoTecnico.Text.Trim();
            }

            //valida se algum técnico foi selecionado
            if (string.IsNullOrWhiteSpace(parametro))
            {
                MessageBox.Show("Técnico selecionado / digitado inválido", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            int idConexao;
            string mensagemErro;
            if (!ValidarIdConexao(parametro, out idConexao, out mensagemErro))
            {
                MessageBox.Show(mensagemErro, "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // Rejects the empty string that enderecoServidor holds before ConfigurarServidor has
            // run, as well as malformed server values.
            if (!AutenticaUrl(enderecoServidor))
            {
                MessageBox.Show("Favor informar a equipe de Ti \r\n\r\nIp de rota de rede está errado.", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            lblstatus.Text = "Validando informações";
            this.Refresh();

            // Limpa registro de arquivo de configuração UltraVNC
            if (!UltraVNC.Fechar(caminhoRaiz))
            {
                MessageBox.Show("Não foi possível carregar a rede remota\r\n\r\nPor favor tente novamente mais tarde \r\n" + Environment.NewLine + "Caso o erro persista entre em contato com suporte Valmelor através do telefone 0800 555 0100", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Clearing caminhoRaiz deletes UltraVNC.ini, so the CarregarUltraVNC call that
                // follows unpacks the ZIP again instead of reusing the folder.
                removeTemporarios(caminhoRaiz);
                CarregarUltraVNC();
                return false;
            }

            // Blocks the UI thread for one second before the UltraVNC.ini check. The status text
            // was pushed with Refresh beforehand so it stays visible.
            System.Threading.Thread.Sleep(1000);
            if (!System.IO.File.Exists(Path.Combine(caminhoRaiz, @"UltraVNC.ini")))
            {
                System.Windows.Forms.MessageBox.Show("Problema na criação de arquivo .ini", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Called with the embedded resource name and a suporte.tsgk path inside caminhoRaiz,
            // right before UltraVNC.Conectar receives that folder.
            Extrair.Recurso("A.repo.suporte.tsgk", Path.Combine(caminhoRaiz, @"suporte.tsgk"));
            lblstatus.Text = "Capturando informações";
            this.Refresh();

            // Iniciar UltraVNC
            if (!UltraVNC.Conectar(caminhoRaiz, enderecoServidor, parametro))
            {
                MessageBox.Show("Não foi possível carregar a rede remota\r\n\r\nPor favor tente novamente mais tarde \r\n" + Environment.NewLine + "Caso o erro persista entre em contato com suporte Valmelor através do telefone 0800 555 0100", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                removeTemporarios(caminhoRaiz);

                CarregarUltraVNC();
                return false;
            }

            lblstatus.Text = "Iniciando processo, aguade instituição da técnico em 10 segundos...";
            this.Refresh();

            // Hides the control box, so the title-bar close button stays gone until
            // EncerrarSuporte or ReabrirAtendimento restores it.
            MarcarSuporteIniciado();

            if (RustDeskRodando())
            {
                lblstatus.Text = "Efetuando suporte Remoto! E Tentando enviar email para o suporte, aguarde alguns segundos, por favor ...";
            }
            // The timer is created only when none exists. PararSuporte sets it to null, so each
            // session attaches monitorarAtividadeUltraVNC exactly once.
            if (demoraEncerradoUltraVNC == null)
            {
                demoraEncerradoUltraVNC = new System.Windows.Forms.Timer() { Interval = 2000 };
                demoraEncerradoUltraVNC.Tick += new EventHandler(monitorarAtividadeUltraVNC);
            }
            demoraEncerradoUltraVNC.Start();

            return true;
        }

        /// <summary>
        /// Returns true only when RustDesk.Executar reports success. In that case the session is
        /// marked started, polling begins and the ticket tab is shown. A thrown exception becomes a
        /// message box and false.
        /// </summary>
        private bool ConectarSuporteRemoto()
        {
            if (!ehWindows64)
            {
                MessageBox.Show("Este Sistema Operacional não suporta o aplicativo de suporte, utilize o UltraVNC", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            Confirmacao confirma = new Confirmacao();
            confirma.ShowDialog();
            confirma.Dispose();

            // Only the file's existence is checked here, not its integrity.
            if (!System.IO.File.Exists(caminhoArquivoValmelor))
            {
                MessageBox.Show("O aplicativo de suporte não foi encontrado.\r\n\r\nAguarde o término do download e tente novamente.", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            lblstatus.Text = "Efetuando conexão";
            this.Refresh();

            try
            {
                if (RustDesk.Executar(caminhoArquivoValmelor))
                {
                    MarcarSuporteIniciado();
                    if (demoraEncerrado == null)
                    {
                        demoraEncerrado = new System.Windows.Forms.Timer() { Interval = 2000 };
                        demoraEncerrado.Tick += new EventHandler(monitorarAtividadeConexao);
                    }
                    demoraEncerrado.Start();
                    tabControlGeral.SelectedTab = tabTecnico;
                    lblstatus.Text = "Suporte Valmelor está em execução";
                    // SuporteEmExecucao is already true if a RustDesk name is running, so in
                    // practice this branch depends on whether UltraVNC processes also run.
                    if (SuporteEmExecucao() && UltraVNCRodando())
                    {
                        lblstatus.Text = "Efetuando suporte Remoto! E Tentando enviar email para o suporte, aguarde alguns segundos, por favor ...";
                    }
                    return true;
                }
                MessageBox.Show("Não foi possível iniciar atendimento remoto\r\n\r\nObs.: Caso o problema persista, entre em contato com o suporte do Suporte \r\nValmelor através do telefone 0800 555 0100", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Não foi possível iniciar o suporte remoto: " + ex.Message + "\r\n\r\nPor favor, tente novamente mais tarde.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }
        #endregion

        #region monitorar atendimento suporte
        /// <summary>
        /// Acts only once none of the RustDesk process names is running. Its own timer stops in
        /// both outcomes, so a partial disconnect is later resolved only by
        /// demoraEncerradoUltraVNC, if that timer is running.
        /// </summary>
        private void monitorarAtividadeConexao(object sender, EventArgs e)
        {
            try
            {
                bool rustDeskAtivo = RustDeskRodando();
                bool ultraVNCAtivo = UltraVNCRodando();

                // Se o suporte não está ativo, encerrar o contador
                if (!rustDeskAtivo)
                {
                    System.Windows.Forms.Timer temporizador = sender as System.Windows.Forms.Timer;
                    if (temporizador != null)
                    {
                        temporizador.Stop();
                    }

                    // Exibir formulário principal (evita frame null, etc...)
                    this.BringToFront();
                    // The rating tab opens only when no UltraVNC process is left either. Otherwise
                    // the user sees the partial-disconnect text.
                    if (!ultraVNCAtivo)
                    {
                        tabControlGeral.SelectedTab = tabAvaliacao;
                        lblstatus.Text = "Desconectado aguardando avaliação do operador";
                        // EncerrarSuporte runs PararSuporte(false), which disposes both timers,
                        // this one included, and can block the UI for about five seconds of sleeps
                        // plus process waits.
                        EncerrarSuporte();
                        processoValmelor = null;
                    }
                    else
                    {
                        lblstatus.Text = "Desconectado parcialmente. Aguarde até ocorra o término da conexão";
                    }
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                System.Windows.Forms.Timer temporizador = sender as System.Windows.Forms.Timer;
                if (temporizador != null)
                {
                    temporizador.Stop();
                }
            }
        }

        /// <summary>
        /// Mirror of monitorarAtividadeConexao with the roles swapped. It waits for the winvnc and
        /// vncviewer processes to disappear before checking the RustDesk names.
        /// </summary>
        private void monitorarAtividadeUltraVNC(object sender, EventArgs e)
        {
            try
            {
                bool ultraVNCAtivo = UltraVNCRodando();
                bool rustDeskAtivo = RustDeskRodando();

                // Se o viewer não está ativo, encerrar o contador
                if (!ultraVNCAtivo)
                {
                    System.Windows.Forms.Timer temporizador = sender as System.Windows.Forms.Timer;
                    if (temporizador != null)
                    {
                        temporizador.Stop();
                    }

                    // Exibir formulário principal (evita frame null, etc...)
                    this.BringToFront();
                    // Like the other monitor, this stops its own timer in both outcomes. A partial
                    // disconnect then depends on demoraEncerrado, if it is running.
                    if (!rustDeskAtivo)
                    {
                        tabControlGeral.SelectedTab = tabAvaliacao;
                        lblstatus.Text = "Desconectado aguardando avaliação do operador";
                        EncerrarSuporte();
                    }
                    else
                    {
                        lblstatus.Text = "Desconectado parcialmente. Aguarde até ocorra o término da conexão.";
                    }
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                System.Windows.Forms.Timer temporizador = sender as System.Windows.Forms.Timer;
                if (temporizador != null)
                {
                    temporizador.Stop();
                }
            }
        }
        #endregion

        #region Chamado e técnicos
        /// <summary>
        /// Runs once from FormSuporte_Shown, before any search. btnBuscar_Click clears these
        /// bindings before adding its own, because a control cannot hold two bindings for the same
        /// "Text" property.
        /// </summary>
        private void CarregarChamadoAberto(string idChamado)
        {
            lblstatus.Text = "Buscando informações do chamado";
            this.Refresh();
            DataTable dt;
            string dados = null;
            tabAvaliacao.Enabled = false;
            btnFinalizar.Enabled = false;
            try
            {
                // Any exception from the service call or the decryption is logged and leaves dados
                // null. The rating tab and btnFinalizar then stay disabled.
                dados = Criptografa.Descriptografar(webServico.BuscarChamadoAberto(idChamado), true);
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }

            if (dados != null)
            {
                tabAvaliacao.Enabled = true;
                btnFinalizar.Enabled = true;
                dt = CarregaXmlParaDataTable(dados);

                BindingSource bs = new BindingSource();
                bs.DataSource = dt;

                // With both members set to "Nick", cbx_Suporte.Text is the nick that later forms
                // the "telefone&nick" ticket key.
                cbx_Suporte.DataSource = bs;
                cbx_Suporte.DisplayMember = "Nick";
                cbx_Suporte.ValueMember = "Nick";
                txb_TelefoneRemoto.DataBindings.Add("Text", bs, "Telefone");
                txb_Titulo.DataBindings.Add("Text", bs, "Titulo");
                txb_Descricao.DataBindings.Add("Text", bs, "Descricao");
                txb_Nome.DataBindings.Add("Text", bs, "Nome");
                txb_Resumo.DataBindings.Add("Text", bs, "Resumo");
            }
        }

        /// <summary>
        /// Asks the web service first. On any failure it builds the table from the embedded
        /// tecnicos.csv, where the first line gives the column names. If the resource is missing,
        /// the StreamReader constructor throws.
        /// </summary>
        private void carregarListadeTecnicos()
        {
            lblstatus.Text = "Carregando lista de técnicos";
            this.Refresh();
            DataTable dt;
            string dados = null;
            try
            {
                dados = Criptografa.Descriptografar(webServico.ListarTodosTecnicos(CHAVE_SERVICO), true);
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }

            if (dados != null)
            {
                dt = CarregaXmlParaDataTable(dados);
            }
            else
            {
                dt = new DataTable();
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("A.repo.tecnicos.csv"))
                {
                    using (StreamReader leitor = new StreamReader(stream))
                    {
                        // A plain comma split, so no field can contain a comma. Each data row
                        // needs at least as many fields as the header, or the indexer below
                        // throws.
                        string[] colunas = leitor.ReadLine().Split(new char[] { ',' });
                        foreach (string coluna in colunas)
                        {
                            dt.Columns.Add(coluna);
                        }
                        while (!leitor.EndOfStream)
                        {
                            string[] valores = leitor.ReadLine().Split(new char[] { ',' });
                            DataRow linha = dt.NewRow();
                            for (int k = 0; k < colunas.Length; k++)
                            {
                                linha[k] = valores[k];
                            }
                            dt.Rows.Add(linha);
                        }
                    }
                }
            }
            // Both sources must supply the "Nome" and "Codigo" columns that PreencherListaTecnicos
            // binds.
            PreencherListaTecnicos(dt);
        }

        /// <summary>
        /// Sorts by Nome through a DataView and binds Codigo as the value that ValidarInfoOperador
        /// reads through SelectedValue.
        /// </summary>
        private void PreencherListaTecnicos(DataTable dt)
        {
            DataView dv = new DataView(dt) { Sort = "Nome ASC" };
            lbx_Tecnicos.DataSource = dv;
            lbx_Tecnicos.DisplayMember = "Nome";
            lbx_Tecnicos.ValueMember = "Codigo";
            // Clears the automatic selection of the first row, so the SelectedIndices check in
            // IniciarSuporte needs a real click or a typed code.
            lbx_Tecnicos.SelectedIndex = -1;
        }

        /// <summary>
        /// Returns false, leaving the rating tab open for another try, when the call throws or the
        /// service answers false. On success it ends the session through EncerrarSuporte.
        /// </summary>
        private bool IncluirAvaliacaoDoAtendimento()
        {
            // The key joins phone and nick with "&" before encryption; for example, phone 4321 and
            // nick ana give "4321&ana". btnBuscar_Click and btnSairSemAvaliar_Click build the same
            // key.
            string chamado = Criptografa.Criptografar(txb_TelefoneRemoto.Text.Trim() + "&" + cbx_Suporte.Text.Trim(), true);
            bool avaliado = false;
            // A "Não" answer always sends 0 for both ratings, and the reason text replaces the
            // observation text. A service error in either branch counts as not recorded.
            try
            {
                if (rbtnSim.Checked)
                {
                    avaliado = webServico.AvaliarChamado(chamado, true, cbxAvalApp.SelectedStar, cbxAvalTel.SelectedStar, txb_Desc.Text, txb_Obs.Text.Trim(), false);
                }
                else
                {
                    avaliado = webServico.AvaliarChamado(chamado, false, 0, 0, txb_Desc.Text, txb_MotivoNao.Text.Trim(), false);
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
            if (!avaliado)
            {
                MessageBox.Show("Ocorreu um erro inesperado ao registrar a avaliação," + Environment.NewLine + Environment.NewLine + "Por favor, tente novamente mais tarde.", "Suporte Valmelor", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            EncerrarSuporte();
            return true;
        }
        #endregion

        #region Eventos dos botões
        /// <summary>
        /// Raised by base.OnFormClosing inside the override below. When the override cancels a
        /// close and returns early, this handler does not run, and downloads continue.
        /// </summary>
        void FormSuporte_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (gerenciadorUltraVNC != null)
            {
                try
                {
                    gerenciadorUltraVNC.CancelarDownload();
                    gerenciadorUltraVNC.Dispose();
                }
                catch (Exception ex)
                {
                    LogExcecao.Registrar(ex);
                }
                gerenciadorUltraVNC = null;
            }
            if (gerenciadorRustDesk != null)
            {
                try
                {
                    gerenciadorRustDesk.CancelarDownload();
                    gerenciadorRustDesk.Dispose();
                }
                catch (Exception ex)
                {
                    LogExcecao.Registrar(ex);
                }
                gerenciadorRustDesk = null;
            }
        }

        /// <summary>
        /// In the Sim branch, the "&amp;" means only two zero ratings block the submit. For
        /// example, app 0 and technician 3 is accepted.
        /// </summary>
        private void Avaliacao_Click(object sender, EventArgs e)
        {
            if (rbtnSim.Checked)
            {
                if (cbxAvalApp.SelectedStar == 0 & cbxAvalTel.SelectedStar == 0)
                {
                    MessageBox.Show("Por favor, avalie o atendimento selecionando as estrelas." + Environment.NewLine + Environment.NewLine + "Sua opinião contribui para melhorarmos a prestação do nosso serviço.", "Avaliação de serviço", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }
            // A rating that was not recorded keeps the evaluation tab open for another try.
            if (!IncluirAvaliacaoDoAtendimento())
            {
                return;
            }
            // "Não" is the default button. Choosing to continue reopens the session and connects
            // again in the current mode: ValidarInfoOperador for UltraVNC, ConectarSuporteRemoto
            // for the default mode.
            if (MessageBox.Show("Deseja realizar um novo atendimento remoto?", "Novo atendimento", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                MessageBox.Show("Obrigado pela sua avaliação!" + Environment.NewLine + Environment.NewLine + "Grato por usar nosso suporte!", "Agradecimento", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                EncerrarSuporte();
                Close();
                return;
            }
            // ReabrirAtendimento clears podeFechar but leaves ControlBox visible. The reconnect
            // that follows hides it again through MarcarSuporteIniciado if it succeeds.
            ReabrirAtendimento();
            tabAvaliacao.Enabled = false;
            tabTecnico.Enabled = true;
            tabOperador.Enabled = true;
            tabControlGeral.SelectedTab = tabTecnico;
            if (modoUltraVNC)
            {
                ValidarInfoOperador();
            }
            else
            {
                ConectarSuporteRemoto();
            }
        }

        /// <summary>
        /// Requires both phone and nick, stops every support process with the full PararSuporte
        /// wait, and resets the star controls and observation text before showing the rating tab.
        /// ControlBox stays hidden and podeFechar stays false until the rating or exit buttons run
        /// EncerrarSuporte.
        /// </summary>
        private void btnFinalizar_Click(object sender, EventArgs e)
        {
            string telefone = txb_TelefoneRemoto.Text?.Trim() ?? string.Empty;
            string nick = cbx_Suporte.Text?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(telefone) || string.IsNullOrEmpty(nick))
            {
                MessageBox.Show("Informe o telefone e o técnico antes de finalizar o atendimento", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // PararSuporte(false) can block the UI thread for several seconds while it retries
            // process shutdown.
            PararSuporte(false);
            cbxAvalTel.SelectedStar = 0;
            cbxAvalApp.SelectedStar = 0;
            txb_Obs.Text = "";
            tabAvaliacao.Enabled = true;
            tabTecnico.Enabled = false;
            tabOperador.Enabled = false;
            tabControlGeral.SelectedTab = tabAvaliacao;
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            txb_Nome.Text = "";
            txb_Titulo.Text = "";
            txb_Descricao.Text = "";
            txb_Resumo.Text = "";
            // The count rises before the input check, so a click with empty fields also counts
            // toward the three-miss limit.
            contadorBuscasFalhas++;
            string telefone = txb_TelefoneRemoto.Text?.Trim() ?? string.Empty;
            string nick = cbx_Suporte.Text?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(telefone) || string.IsNullOrEmpty(nick))
            {
                MessageBox.Show("Informe o telefone e o técnico para buscar o chamado", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            lblstatus.Text = "Buscando chamado";
            this.Refresh();

            // Same "telefone&nick" key as IncluirAvaliacaoDoAtendimento, encrypted before it
            // reaches the service.
            string chamado = Criptografa.Criptografar(telefone + "&" + nick, true);
            DataTable dt;
            string dados = null;
            try
            {
                dados = Criptografa.Descriptografar(webServico.BuscarInformacaoChamado(chamado), true);
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }

            if (dados != null)
            {
                dt = CarregaXmlParaDataTable(dados);
                // A reply that parses to zero rows is treated like a failed call and falls through
                // to the not-found path.
                if (dt.Rows.Count > 0)
                {
                    BindingSource bs = new BindingSource();
                    bs.DataSource = dt;
                    cbx_Suporte.DataSource = bs;
                    cbx_Suporte.DisplayMember = "Nick";
                    cbx_Suporte.ValueMember = "Nick";
                    txb_TelefoneRemoto.DataBindings.Clear();
                    txb_Titulo.DataBindings.Clear();
                    txb_Descricao.DataBindings.Clear();
                    txb_Nome.DataBindings.Clear();
                    txb_Resumo.DataBindings.Clear();
                    txb_TelefoneRemoto.DataBindings.Add("Text", bs, "Telefone");
                    txb_Titulo.DataBindings.Add("Text", bs, "Titulo");
                    txb_Descricao.DataBindings.Add("Text", bs, "Descricao");
                    txb_Nome.DataBindings.Add("Text", bs, "Nome");
                    txb_Resumo.DataBindings.Add("Text", bs, "Resumo");
                    btnFinalizar.Enabled = true;
                    lblstatus.Text = "";
                    contadorBuscasFalhas = 0;
                    return;
                }
            }

            btnFinalizar.Enabled = false;
            MessageBox.Show("Chamado não encontrado. Verifique o telefone e o técnico informados.", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            lblstatus.Text = "Chamado não encontrado. Verifique o telefone e o técnico informados.";
            // Trace: the first and second misses only show the not-found message, and the third
            // makes the count 3, which closes the window.
            if (contadorBuscasFalhas > 2)
            {
                MessageBox.Show("Erro ao abrir chamado! Caso persista entre em contato com o Suporte Valmelor." + Environment.NewLine + Environment.NewLine + "Grato por usar nosso suporte!", "Problema identificado", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
        }

        /// <summary>
        /// The combo and the bound text boxes share one BindingSource, so picking another nick
        /// moves the current row and the text boxes follow. The Refresh repaints them at once.
        /// </summary>
        private void cbx_Suporte_SelectedValueChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// ConfigurarServidor must come first. It sets enderecoServidor for the firewall rule and
        /// webServico.Url for the ticket lookup that follows.
        /// </summary>
        private void FormSuporte_Shown(object sender, EventArgs e)
        {
            ConfigurarServidor();
            AdicionarRegraFirewall();
            argumentosLinhaComando = Environment.GetCommandLineArgs();
            // Exactly one command-line argument is treated as a ticket id to load on start.
            if (argumentosLinhaComando.Length == 2)
            {
                CarregarChamadoAberto(argumentosLinhaComando[1]);
            }
            lblstatus.Text = "";
            tabAvaliacao.Enabled = false;
            lblstatus.Text = "Pronto para iniciar o suporte remoto";
        }

        private void ConfigurarServidor()
        {
            lblstatus.Text = "Configurando servidor";
            this.Refresh();
            if (System.IO.File.Exists("servidor.txt"))
            {
                enderecoServidor = System.IO.File.ReadAllText("servidor.txt").Trim();
            }
            else
            {
                try
                {
                    HttpWebRequest requisicao = (HttpWebRequest)WebRequest.Create("https://config.suporte.example/servidor.txt");
                    requisicao.Timeout = 30000;
                    requisicao.ReadWriteTimeout = 30000;
                    requisicao.UserAgent = "Suporte";
                    // Setting Credentials on WebRequest.DefaultWebProxy changes the process-wide
                    // default proxy object, so later requests through it also send the current
                    // user's credentials.
                    IWebProxy proxy = WebRequest.DefaultWebProxy;
                    if (proxy != null)
                    {
                        proxy.Credentials = CredentialCache.DefaultCredentials;
                        requisicao.Proxy = proxy;
                    }
                    using (WebResponse resposta = requisicao.GetResponse())
                    {
                        using (Stream stream = resposta.GetResponseStream())
                        {
                            using (StreamReader leitor = new StreamReader(stream))
                            {
                                enderecoServidor = leitor.ReadToEnd().Trim();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogExcecao.Registrar(ex);
                    // A failed download always leaves a non-empty host here, so AutenticaUrl has
                    // something to check.
                    enderecoServidor = "203.0.113.10";
                }
            }
            // This is the only place the shared proxy's Url is assigned.
            webServico.Url = "https://" + enderecoServidor + caminhoServico;
            this.Refresh();
            // This is the second RustDesk check after the one in FormSuporte_Load. If the first
            // download is still running, the IsDownloading test turns this into a status message
            // only.
            CarregarRustDesk();
        }

        /// <summary>
        /// "Não" is the default button. Choosing "Sim" runs EncerrarSuporte, whose podeFechar =
        /// true lets OnFormClosing allow the close even while processes run.
        /// </summary>
        void btnFechar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Deseja fechar o Suporte Remoto Valmelor?" + Environment.NewLine + Environment.NewLine + "Caso deseje apenas fechar essa tela minimize ao invés de fechar." + Environment.NewLine + Environment.NewLine + "Ao fechar, a conexão remota será encerrada.", "Encerrar atendimento", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            EncerrarSuporte();
            Close();
        }

        /// <summary>
        /// Runs every time the rating tab is entered, so any edit in txb_Desc is replaced by the
        /// ticket summary again.
        /// </summary>
        private void tabAvaliacao_Enter(object sender, EventArgs e)
        {
            txb_Desc.Text = txb_Resumo.Text;
        }

        /// <summary>
        /// Goes straight to ValidarInfoOperador without the mode check or the selection check in
        /// IniciarSuporte. AtivarModoRustDesk hides the list, so in practice this path is reached
        /// in UltraVNC mode.
        /// </summary>
        private void lbx_Tecnicos_DoubleClick(object sender, EventArgs e)
        {
            if (ValidarInfoOperador())
            {
                tabControlGeral.SelectedTab = tabTecnico;
                return;
            }
            tabControlGeral.SelectedTab = tabOperador;
        }

        private void statusStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void FormSuporte_Enter(object sender, EventArgs e)
        {
            tabAvaliacao.Enabled = false;
        }

        /// <summary>
        /// The service is told about the skipped rating only when both phone and nick are filled
        /// in. The session is then ended and the window closed, whatever the call returns or
        /// throws.
        /// </summary>
        private void btnSairSemAvaliar_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txb_TelefoneRemoto.Text.Trim()) & !string.IsNullOrEmpty(cbx_Suporte.Text.Trim()))
            {
                string chamado = Criptografa.Criptografar(txb_TelefoneRemoto.Text.Trim() + "&" + cbx_Suporte.Text.Trim(), true);
                try
                {
                    webServico.SairSemAvaliarChamado(chamado);
                }
                catch (Exception ex)
                {
                    LogExcecao.Registrar(ex);
                }
            }
            EncerrarSuporte();
            Close();
        }

        /// <summary>
        /// An elevated user goes straight to the Conectar logic. Otherwise the executable is
        /// started again with the "runas" verb and this window closes. If starting fails, for
        /// example because elevation is declined, the exception is logged and this window stays
        /// open.
        /// </summary>
        private void btnAdministrador_Click(object sender, EventArgs e)
        {
            if (EhAdministrador())
            {
                BtnTecnico_Click(sender, e);
                return;
            }
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = true;
                psi.WorkingDirectory = Environment.CurrentDirectory;
                psi.FileName = Application.ExecutablePath;
                psi.Verb = "runas";
                // Each original argument is wrapped in double quotes; for example, a ticket id 123
                // becomes "\"123\"" in the new process's command line.
                string[] argumentos = Environment.GetCommandLineArgs();
                if (argumentos.Length > 1)
                {
                    string linha = "";
                    for (int i = 1; i < argumentos.Length; i++)
                    {
                        linha = linha + "\"" + argumentos[i] + "\" ";
                    }
                    psi.Arguments = linha.Trim();
                }
                Process.Start(psi);
                // Close() from code also arrives in OnFormClosing as UserClosing, so podeFechar
                // must be true first or a running session would block the restart.
                podeFechar = true;
                Close();
                Application.Exit();
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
        }

        /// <summary>
        /// Handles user clicks on the mode tabs: index 0 is tabRustDesk and index 1 is tabUltraVNC.
        /// </summary>
        private void cbx_TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Code that changes cbx_TabControl.SelectedIndex itself sets trocandoAbaPeloCodigo around
            // the change, and this guard makes the handler ignore it. Without the guard, a
            // programmatic switch would run AtivarModoUltraVNC or AtivarModoRustDesk
            // again, and those methods set the index themselves.
            if (trocandoAbaPeloCodigo) return;
            // On 32-bit a click on tab 0 is undone under the guard, so the tab shown always
            // matches the only mode that can run there.
            if (!ehWindows64 && cbx_TabControl.SelectedIndex == 0)
            {
                MessageBox.Show("Este Sistema Operacional não suporta o aplicativo de suporte, utilize o UltraVNC", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                trocandoAbaPeloCodigo = true;
                cbx_TabControl.SelectedIndex = 1;
                trocandoAbaPeloCodigo = false;
                return;
            }
            if (cbx_TabControl.SelectedIndex == 0)
            {
                // On tab 0 while still in UltraVNC mode, the mode switch does the work, and
                // AtivarModoRustDesk runs VerificarRustDesk itself. The direct check below
                // only runs when the mode was already RustDesk.
                if (modoUltraVNC)
                {
                    AtivarModoRustDesk();
                    return;
                }
                VerificarRustDesk(true);
                return;
            }

            if (cbx_TabControl.SelectedIndex == 1)
            {
                // Tab 1 in the other direction: AtivarModoUltraVNC already calls
                // VerificarUltraVNC, so the direct check runs only when UltraVNC mode was already
                // active.
                if (!modoUltraVNC)
                {
                    AtivarModoUltraVNC();
                    return;
                }
                VerificarUltraVNC(true);
            }
        }

        /// <summary>
        /// Turns on UltraVNC mode: loads the technician list, checks or downloads the files, shows
        /// the code controls and sets the mode tab under the guard. The final status text replaces
        /// whatever VerificarUltraVNC wrote; later download progress replaces it again.
        /// </summary>
        private void AtivarModoUltraVNC()
        {
            modoUltraVNC = true;
            carregarListadeTecnicos();
            VerificarUltraVNC(true);
            lbx_Tecnicos.Visible = true;
            txb_CodigoTecnico.Visible = true;
            labelTecnico.Visible = true;
            // Visible only when the process is not elevated, so an elevated session never offers a
            // restart.
            btnAdministrador.Visible = !EhAdministrador();
            // In this mode, Conectar sits in the right column with the admin button above it,
            // beside the technician list.
            btnTecnico.Location = new System.Drawing.Point(340, 375);
            btnTecnico.Size = new System.Drawing.Size(150, 40);
            btnAdministrador.Location = new System.Drawing.Point(340, 330);
            btnAdministrador.Size = new System.Drawing.Size(150, 40);
            tabControlGeral.SelectedTab = tabOperador;
            trocandoAbaPeloCodigo = true;
            cbx_TabControl.SelectedIndex = 1;
            trocandoAbaPeloCodigo = false;
            lblstatus.Text = "Modo UltraVNC selecionado";
        }

        /// <summary>
        /// On 32-bit it refuses before touching any state. Otherwise it hides the technician
        /// controls, centres the buttons with Conectar above the admin button, and runs
        /// VerificarRustDesk. The final status line then replaces that check's text until download
        /// progress updates it.
        /// </summary>
        private void AtivarModoRustDesk()
        {
            if (!ehWindows64)
            {
                MessageBox.Show("Este Sistema Operacional não suporta o aplicativo de suporte, utilize o UltraVNC", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            modoUltraVNC = false;
            lbx_Tecnicos.Visible = false;
            txb_CodigoTecnico.Visible = false;
            labelTecnico.Visible = false;
            btnAdministrador.Visible = !EhAdministrador();
            btnTecnico.Location = new System.Drawing.Point(190, 310);
            btnTecnico.Size = new System.Drawing.Size(150, 40);
            btnAdministrador.Location = new System.Drawing.Point(190, 360);
            btnAdministrador.Size = new System.Drawing.Size(150, 40);
            tabControlGeral.SelectedTab = tabOperador;
            trocandoAbaPeloCodigo = true;
            cbx_TabControl.SelectedIndex = 0;
            trocandoAbaPeloCodigo = false;
            // The check runs after the mode tab is set, so a download that starts here reports
            // progress in the default mode's wording.
            VerificarRustDesk(true);
            lblstatus.Text = "Modo de suporte padrão selecionado";
        }
        #endregion

        #region Controle dos processos de suporte
        /// <summary>
        /// Everything runs in one try block, so an exception from any call skips the remaining
        /// kills and is only logged.
        /// </summary>
        private void FinalizarRustDesk()
        {
            try
            {
                // The configured process name and the usual RustDesk process names are all ended,
                // because any of them counts as a running session in RustDeskRodando.
                RustDesk.FinalizarProcesso(processoRustDesk);
                RustDesk.FinalizarProcesso("RustDesk");
                RustDesk.FinalizarProcesso("rustdesk_service");
                RustDesk.FinalizarProcesso("rustdesk_tray");
                if (processoValmelor != null)
                {
                    if (!processoValmelor.HasExited)
                    {
                        // processoValmelor is cleared only when the process was still running and
                        // was killed. An exited process object is kept.
                        processoValmelor.Kill();
                        processoValmelor = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
        }

        /// <summary>
        /// The result of UltraVNC.Fechar is not read here. The kills are by process name on the
        /// whole machine, each waits up to three seconds, and a failure for one process is ignored
        /// so the rest are still tried.
        /// </summary>
        private void FinalizarUltraVNC()
        {
            try
            {
                UltraVNC.Fechar(caminhoRaiz);
                foreach (Process processo in Process.GetProcessesByName("winvnc"))
                {
                    try
                    {
                        processo.Kill();
                        processo.WaitForExit(3000);
                    }
                    catch
                    {
                    }
                }
                foreach (Process processo in Process.GetProcessesByName("vncviewer"))
                {
                    try
                    {
                        processo.Kill();
                        processo.WaitForExit(3000);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
        }

        /// <summary>
        /// Checks whether the current token is in the Administrators role. Under UAC, a
        /// non-elevated administrator token reports false. Any exception also counts as not
        /// elevated.
        /// </summary>
        private static bool EhAdministrador()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs only when elevated. It builds an outbound allow rule through the firewall COM
        /// objects, with enderecoServidor as the remote address on every interface type. A denied
        /// access is ignored silently, and other errors are logged.
        /// </summary>
        private void AdicionarRegraFirewall()
        {
            if (!EhAdministrador())
            {
                return;
            }
            try
            {
                NetFwTypeLib.INetFwRule regra = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                NetFwTypeLib.INetFwPolicy2 politica = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                regra.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                regra.Description = "Permite a conexão do suporte remoto com o servidor de atendimento";
                regra.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                regra.Enabled = true;
                regra.InterfaceTypes = "All";
                // Takes the address that ConfigurarServidor just set, which is why
                // FormSuporte_Shown calls this after it.
                regra.RemoteAddresses = enderecoServidor;
                regra.Name = "Suporte Remoto";
                politica.Rules.Add(regra);
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
        }

        /// <summary>
        /// Gates only closes whose reason is UserClosing, which includes Close() called from code.
        /// With no session yet, the fast stop runs. With no support process left or podeFechar set,
        /// the full stop runs. Otherwise the close is cancelled.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (!suporteIniciado)
                {
                    PararSuporte(true);
                    base.OnFormClosing(e);
                    return;
                }
                // Trace: session started, a vncviewer still running and podeFechar false means
                // e.Cancel = true and a warning, and base.OnFormClosing is skipped.
                if (!SuporteEmExecucao() || podeFechar)
                {
                    PararSuporte(false);
                    base.OnFormClosing(e);
                    return;
                }
                e.Cancel = true;
                MessageBox.Show("Encerre a conexão remota antes de fechar o Suporte", "Suporte Valmelor", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// True if any RustDesk name or any UltraVNC process is running.
        /// </summary>
        private bool SuporteEmExecucao()
        {
            if (!RustDeskRodando())
            {
                return UltraVNCRodando();
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as one name is found running, and false only when every name is
        /// absent.
        /// </summary>
        private bool RustDeskRodando()
        {
            if (!RustDesk.ProcessoEstaRodando(processoRustDesk))
            {
                if (!RustDesk.ProcessoEstaRodando("RustDesk"))
                {
                    if (!RustDesk.ProcessoEstaRodando("rustdesk_service"))
                    {
                        if (!RustDesk.ProcessoEstaRodando("rustdesk_tray"))
                        {
                            return RustDesk.ProcessoEstaRodando("FenmeVik");
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts processes by name across the whole machine, so a winvnc or vncviewer started by
        /// anything else also counts as an active session.
        /// </summary>
        private bool UltraVNCRodando()
        {
            if (Process.GetProcessesByName("winvnc").Length == 0)
            {
                return Process.GetProcessesByName("vncviewer").Length != 0;
            }
            return true;
        }

        /// <summary>
        /// The two fields and ControlBox change together. OnFormClosing and the close button both
        /// rely on this combined state.
        /// </summary>
        private void MarcarSuporteIniciado()
        {
            podeFechar = false;
            suporteIniciado = true;
            ControlBox = false;
        }

        /// <summary>
        /// Setting podeFechar before the stop means a Close() right after this always passes the
        /// OnFormClosing gate.
        /// </summary>
        private void EncerrarSuporte()
        {
            podeFechar = true;
            PararSuporte(false);
            ControlBox = true;
        }

        /// <summary>
        /// Leaves the control box visible until the next successful connection calls
        /// MarcarSuporteIniciado.
        /// </summary>
        private void ReabrirAtendimento()
        {
            podeFechar = false;
            ControlBox = true;
        }

        /// <summary>
        /// With rapido false, the timers are removed, both kill passes run, and then up to three
        /// more rounds follow while anything still runs. That adds up to at most five one-second
        /// sleeps plus process waits, all on the UI thread. With rapido true, one pass runs with no
        /// sleeps or retries.
        /// </summary>
        private void PararSuporte(bool rapido = false)
        {
            if (demoraEncerrado != null)
            {
                demoraEncerrado.Stop();
                demoraEncerrado.Dispose();
                demoraEncerrado = null;
            }
            if (demoraEncerradoUltraVNC != null)
            {
                demoraEncerradoUltraVNC.Stop();
                demoraEncerradoUltraVNC.Dispose();
                demoraEncerradoUltraVNC = null;
            }
            FinalizarUltraVNC();
            if (!rapido)
            {
                System.Threading.Thread.Sleep(1000);
            }
            FinalizarRustDesk();
            if (!rapido)
            {
                System.Threading.Thread.Sleep(1000);
                // Trace: if a process survives the first pass, round 1 kills again and sleeps a
                // second. After round 3 the loop stops even if something is still running.
                int tentativas = 0;
                while (SuporteEmExecucao() && tentativas < 3)
                {
                    tentativas++;
                    FinalizarUltraVNC();
                    FinalizarRustDesk();
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }
        #endregion

        /// <summary>
        /// Only the designer container is released here. Child controls are released by
        /// base.Dispose, and the download managers are released in FormSuporte_FormClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and attaches every event handler, including Load, Shown, Enter and
        /// FormClosing. Adding tabRustDesk before tabUltraVNC fixes the mode indexes 0 and 1 that
        /// the mode code relies on, and the radio buttons' CheckedChanged events drive the rating
        /// pages.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Suporte));
            this.cbx_TabControl = new System.Windows.Forms.TabControl();
            this.tabRustDesk = new System.Windows.Forms.TabPage();
            this.tabUltraVNC = new System.Windows.Forms.TabPage();
            this.btnAdministrador = new System.Windows.Forms.Button();
            this.tabControlGeral = new System.Windows.Forms.TabControl();
            this.tabOperador = new System.Windows.Forms.TabPage();
            this.btnTecnico = new System.Windows.Forms.Button();
            this.labelTecnico = new System.Windows.Forms.Label();
            this.txb_CodigoTecnico = new System.Windows.Forms.TextBox();
            this.lbx_Tecnicos = new System.Windows.Forms.ListBox();
            this.lblInstrucoes = new System.Windows.Forms.Label();
            this.tabTecnico = new System.Windows.Forms.TabPage();
            this.btnFechar = new System.Windows.Forms.Button();
            this.lblAviso = new System.Windows.Forms.Label();
            this.lblResumo = new System.Windows.Forms.Label();
            this.txb_Resumo = new System.Windows.Forms.TextBox();
            this.cbx_Suporte = new System.Windows.Forms.ComboBox();
            this.txb_Descricao = new System.Windows.Forms.TextBox();
            this.btnFinalizar = new System.Windows.Forms.Button();
            this.txb_Nome = new System.Windows.Forms.TextBox();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.txb_Titulo = new System.Windows.Forms.TextBox();
            this.lblNome = new System.Windows.Forms.Label();
            this.lblTecnicoChamado = new System.Windows.Forms.Label();
            this.txb_TelefoneRemoto = new System.Windows.Forms.TextBox();
            this.lblTelefone = new System.Windows.Forms.Label();
            this.tabAvaliacao = new System.Windows.Forms.TabPage();
            this.btnSairSemAvaliar = new System.Windows.Forms.Button();
            this.btnAvaliar = new System.Windows.Forms.Button();
            this.gbx_Avaliacao = new System.Windows.Forms.GroupBox();
            this.txb_Desc = new System.Windows.Forms.TextBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.rbtnNao = new System.Windows.Forms.RadioButton();
            this.rbtnSim = new System.Windows.Forms.RadioButton();
            this.lblAvaliacaoInfo = new System.Windows.Forms.Label();
            this.tabControlAvaliacao = new System.Windows.Forms.TabControl();
            this.abaOperador = new System.Windows.Forms.TabPage();
            this.cbxAvalApp = new RatingControls.StarRatingControl();
            this.cbxAvalTel = new RatingControls.StarRatingControl();
            this.txb_Obs = new System.Windows.Forms.TextBox();
            this.lblObs = new System.Windows.Forms.Label();
            this.lblAvalApp = new System.Windows.Forms.Label();
            this.lblAvalAtendimento = new System.Windows.Forms.Label();
            this.abaTecnico = new System.Windows.Forms.TabPage();
            this.txb_MotivoNao = new System.Windows.Forms.TextBox();
            this.lblMotivoNao = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.barraProgresso = new System.Windows.Forms.ToolStripProgressBar();
            this.lblstatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.cbx_TabControl.SuspendLayout();
            this.tabControlGeral.SuspendLayout();
            this.tabOperador.SuspendLayout();
            this.tabTecnico.SuspendLayout();
            this.tabAvaliacao.SuspendLayout();
            this.gbx_Avaliacao.SuspendLayout();
            this.tabControlAvaliacao.SuspendLayout();
            this.abaOperador.SuspendLayout();
            this.abaTecnico.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            this.SuspendLayout();
            // 
            // cbx_TabControl
            // 
            this.cbx_TabControl.Controls.Add(this.tabRustDesk);
            this.cbx_TabControl.Controls.Add(this.tabUltraVNC);
            this.cbx_TabControl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbx_TabControl.Location = new System.Drawing.Point(0, 0);
            this.cbx_TabControl.Name = "cbx_TabControl";
            this.cbx_TabControl.SelectedIndex = 0;
            this.cbx_TabControl.Size = new System.Drawing.Size(534, 25);
            this.cbx_TabControl.TabIndex = 3;
            this.cbx_TabControl.SelectedIndexChanged += new System.EventHandler(this.cbx_TabControl_SelectedIndexChanged);
            // 
            // tabRustDesk
            // 
            this.tabRustDesk.Location = new System.Drawing.Point(4, 26);
            this.tabRustDesk.Name = "tabRustDesk";
            this.tabRustDesk.Padding = new System.Windows.Forms.Padding(3);
            this.tabRustDesk.Size = new System.Drawing.Size(526, 0);
            this.tabRustDesk.TabIndex = 1;
            this.tabRustDesk.Text = "RustDesk";
            this.tabRustDesk.UseVisualStyleBackColor = true;
            // 
            // tabUltraVNC
            // 
            this.tabUltraVNC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabUltraVNC.Location = new System.Drawing.Point(4, 26);
            this.tabUltraVNC.Name = "tabUltraVNC";
            this.tabUltraVNC.Padding = new System.Windows.Forms.Padding(3);
            this.tabUltraVNC.Size = new System.Drawing.Size(526, 0);
            this.tabUltraVNC.TabIndex = 0;
            this.tabUltraVNC.Text = "ALDELIASuporte";
            this.tabUltraVNC.UseVisualStyleBackColor = true;
            // 
            // btnAdministrador
            // 
            this.btnAdministrador.BackColor = System.Drawing.Color.Orange;
            this.btnAdministrador.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAdministrador.ForeColor = System.Drawing.Color.White;
            this.btnAdministrador.Image = ((System.Drawing.Image)(resources.GetObject("btnAdministrador.Image")));
            this.btnAdministrador.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAdministrador.Location = new System.Drawing.Point(340, 330);
            this.btnAdministrador.Name = "btnAdministrador";
            this.btnAdministrador.Size = new System.Drawing.Size(150, 40);
            this.btnAdministrador.TabIndex = 1;
            this.btnAdministrador.Text = "Executar como administrador";
            this.btnAdministrador.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnAdministrador.UseVisualStyleBackColor = false;
            this.btnAdministrador.Visible = false;
            this.btnAdministrador.Click += new System.EventHandler(this.btnAdministrador_Click);
            // 
            // tabControlGeral
            // 
            this.tabControlGeral.Controls.Add(this.tabOperador);
            this.tabControlGeral.Controls.Add(this.tabTecnico);
            this.tabControlGeral.Controls.Add(this.tabAvaliacao);
            this.tabControlGeral.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControlGeral.Location = new System.Drawing.Point(0, 32);
            this.tabControlGeral.Name = "tabControlGeral";
            this.tabControlGeral.SelectedIndex = 0;
            this.tabControlGeral.Size = new System.Drawing.Size(538, 569);
            this.tabControlGeral.TabIndex = 1;
            // 
            // tabOperador
            // 
            this.tabOperador.Controls.Add(this.btnAdministrador);
            this.tabOperador.Controls.Add(this.btnTecnico);
            this.tabOperador.Controls.Add(this.labelTecnico);
            this.tabOperador.Controls.Add(this.txb_CodigoTecnico);
            this.tabOperador.Controls.Add(this.lbx_Tecnicos);
            this.tabOperador.Controls.Add(this.lblInstrucoes);
            this.tabOperador.Location = new System.Drawing.Point(4, 26);
            this.tabOperador.Name = "tabOperador";
            this.tabOperador.Padding = new System.Windows.Forms.Padding(3);
            this.tabOperador.Size = new System.Drawing.Size(530, 539);
            this.tabOperador.TabIndex = 0;
            this.tabOperador.Text = "Suporte Remoto";
            this.tabOperador.UseVisualStyleBackColor = true;
            // 
            // btnTecnico
            // 
            this.btnTecnico.BackColor = System.Drawing.Color.SteelBlue;
            this.btnTecnico.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTecnico.ForeColor = System.Drawing.Color.White;
            this.btnTecnico.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTecnico.Location = new System.Drawing.Point(340, 375);
            this.btnTecnico.Name = "btnTecnico";
            this.btnTecnico.Size = new System.Drawing.Size(150, 40);
            this.btnTecnico.TabIndex = 4;
            this.btnTecnico.Text = "Conectar";
            this.toolTip1.SetToolTip(this.btnTecnico, "Inicia a conexão remota com o técnico");
            this.btnTecnico.UseVisualStyleBackColor = false;
            this.btnTecnico.Click += new System.EventHandler(this.BtnTecnico_Click);
            // 
            // labelTecnico
            // 
            this.labelTecnico.AutoSize = true;
            this.labelTecnico.Location = new System.Drawing.Point(332, 460);
            this.labelTecnico.Name = "labelTecnico";
            this.labelTecnico.Size = new System.Drawing.Size(163, 17);
            this.labelTecnico.TabIndex = 2;
            this.labelTecnico.Text = "Código do técnico:";
            // 
            // txb_CodigoTecnico
            // 
            this.txb_CodigoTecnico.Location = new System.Drawing.Point(340, 480);
            this.txb_CodigoTecnico.MaxLength = 6;
            this.txb_CodigoTecnico.Name = "txb_CodigoTecnico";
            this.txb_CodigoTecnico.Size = new System.Drawing.Size(150, 25);
            this.txb_CodigoTecnico.TabIndex = 3;
            this.toolTip1.SetToolTip(this.txb_CodigoTecnico, "Digite o código informado pelo técnico");
            // 
            // lbx_Tecnicos
            // 
            this.lbx_Tecnicos.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbx_Tecnicos.FormattingEnabled = true;
            this.lbx_Tecnicos.ItemHeight = 20;
            this.lbx_Tecnicos.Location = new System.Drawing.Point(6, 282);
            this.lbx_Tecnicos.Name = "lbx_Tecnicos";
            this.lbx_Tecnicos.Size = new System.Drawing.Size(320, 244);
            this.lbx_Tecnicos.TabIndex = 1;
            this.toolTip1.SetToolTip(this.lbx_Tecnicos, "Selecione o técnico responsável pelo atendimento");
            this.lbx_Tecnicos.DoubleClick += new System.EventHandler(this.lbx_Tecnicos_DoubleClick);
            // 
            // lblInstrucoes
            // 
            this.lblInstrucoes.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstrucoes.Location = new System.Drawing.Point(6, 12);
            this.lblInstrucoes.Name = "lblInstrucoes";
            this.lblInstrucoes.Size = new System.Drawing.Size(518, 281);
            this.lblInstrucoes.TabIndex = 0;
            this.lblInstrucoes.Text = resources.GetString("lblInstrucoes.Text");
            // 
            // tabTecnico
            // 
            this.tabTecnico.Controls.Add(this.btnFechar);
            this.tabTecnico.Controls.Add(this.lblAviso);
            this.tabTecnico.Controls.Add(this.lblResumo);
            this.tabTecnico.Controls.Add(this.txb_Resumo);
            this.tabTecnico.Controls.Add(this.cbx_Suporte);
            this.tabTecnico.Controls.Add(this.txb_Descricao);
            this.tabTecnico.Controls.Add(this.btnFinalizar);
            this.tabTecnico.Controls.Add(this.txb_Nome);
            this.tabTecnico.Controls.Add(this.lblTitulo);
            this.tabTecnico.Controls.Add(this.btnBuscar);
            this.tabTecnico.Controls.Add(this.lblDescricao);
            this.tabTecnico.Controls.Add(this.txb_Titulo);
            this.tabTecnico.Controls.Add(this.lblNome);
            this.tabTecnico.Controls.Add(this.lblTecnicoChamado);
            this.tabTecnico.Controls.Add(this.txb_TelefoneRemoto);
            this.tabTecnico.Controls.Add(this.lblTelefone);
            this.tabTecnico.Location = new System.Drawing.Point(4, 26);
            this.tabTecnico.Name = "tabTecnico";
            this.tabTecnico.Padding = new System.Windows.Forms.Padding(3);
            this.tabTecnico.Size = new System.Drawing.Size(530, 539);
            this.tabTecnico.TabIndex = 1;
            this.tabTecnico.Text = "Chamado";
            this.tabTecnico.UseVisualStyleBackColor = true;
            // 
            // btnFechar
            // 
            this.btnFechar.BackColor = System.Drawing.Color.SteelBlue;
            this.btnFechar.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFechar.ForeColor = System.Drawing.Color.White;
            this.btnFechar.Location = new System.Drawing.Point(318, 488);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(200, 34);
            this.btnFechar.TabIndex = 9;
            this.btnFechar.Text = "Fechar Suporte";
            this.toolTip1.SetToolTip(this.btnFechar, "Encerra a conexão remota e fecha o Suporte");
            this.btnFechar.UseVisualStyleBackColor = false;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // lblAviso
            // 
            this.lblAviso.AutoSize = true;
            this.lblAviso.Location = new System.Drawing.Point(86, 461);
            this.lblAviso.Name = "lblAviso";
            this.lblAviso.Size = new System.Drawing.Size(254, 17);
            this.lblAviso.TabIndex = 27;
            this.lblAviso.Text = "Ao término do atendimento, clique abaixo";
            // 
            // lblResumo
            // 
            this.lblResumo.AutoSize = true;
            this.lblResumo.Location = new System.Drawing.Point(16, 88);
            this.lblResumo.Name = "lblResumo";
            this.lblResumo.Size = new System.Drawing.Size(67, 17);
            this.lblResumo.TabIndex = 26;
            this.lblResumo.Text = "Resumo:";
            // 
            // txb_Resumo
            // 
            this.txb_Resumo.Location = new System.Drawing.Point(89, 85);
            this.txb_Resumo.Name = "txb_Resumo";
            this.txb_Resumo.ReadOnly = true;
            this.txb_Resumo.Size = new System.Drawing.Size(431, 25);
            this.txb_Resumo.TabIndex = 5;
            // 
            // cbx_Suporte
            // 
            this.cbx_Suporte.FormattingEnabled = true;
            this.cbx_Suporte.Location = new System.Drawing.Point(232, 23);
            this.cbx_Suporte.Name = "cbx_Suporte";
            this.cbx_Suporte.Size = new System.Drawing.Size(108, 25);
            this.cbx_Suporte.TabIndex = 2;
            this.cbx_Suporte.SelectedValueChanged += new System.EventHandler(this.cbx_Suporte_SelectedValueChanged);
            // 
            // txb_Descricao
            // 
            this.txb_Descricao.Location = new System.Drawing.Point(89, 147);
            this.txb_Descricao.Multiline = true;
            this.txb_Descricao.Name = "txb_Descricao";
            this.txb_Descricao.ReadOnly = true;
            this.txb_Descricao.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txb_Descricao.Size = new System.Drawing.Size(430, 311);
            this.txb_Descricao.TabIndex = 7;
            // 
            // btnFinalizar
            // 
            this.btnFinalizar.BackColor = System.Drawing.Color.SteelBlue;
            this.btnFinalizar.Enabled = false;
            this.btnFinalizar.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFinalizar.ForeColor = System.Drawing.Color.White;
            this.btnFinalizar.Location = new System.Drawing.Point(85, 488);
            this.btnFinalizar.Name = "btnFinalizar";
            this.btnFinalizar.Size = new System.Drawing.Size(224, 34);
            this.btnFinalizar.TabIndex = 8;
            this.btnFinalizar.Text = "Finalizar Atendimento";
            this.toolTip1.SetToolTip(this.btnFinalizar, "Encerra a conexão remota e abre a avaliação do atendimento");
            this.btnFinalizar.UseVisualStyleBackColor = false;
            this.btnFinalizar.Click += new System.EventHandler(this.btnFinalizar_Click);
            // 
            // txb_Nome
            // 
            this.txb_Nome.Location = new System.Drawing.Point(89, 54);
            this.txb_Nome.Name = "txb_Nome";
            this.txb_Nome.ReadOnly = true;
            this.txb_Nome.Size = new System.Drawing.Size(431, 25);
            this.txb_Nome.TabIndex = 4;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Location = new System.Drawing.Point(29, 119);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(54, 17);
            this.lblTitulo.TabIndex = 9;
            this.lblTitulo.Text = "Título:";
            // 
            // btnBuscar
            // 
            this.btnBuscar.BackColor = System.Drawing.Color.SteelBlue;
            this.btnBuscar.ForeColor = System.Drawing.Color.White;
            this.btnBuscar.Location = new System.Drawing.Point(346, 23);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(84, 25);
            this.btnBuscar.TabIndex = 3;
            this.btnBuscar.Text = "Buscar";
            this.toolTip1.SetToolTip(this.btnBuscar, "Busca o chamado pelo telefone e técnico informados");
            this.btnBuscar.UseVisualStyleBackColor = false;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // lblDescricao
            // 
            this.lblDescricao.AutoSize = true;
            this.lblDescricao.Location = new System.Drawing.Point(18, 150);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(65, 17);
            this.lblDescricao.TabIndex = 6;
            this.lblDescricao.Text = "Descrição:";
            // 
            // txb_Titulo
            // 
            this.txb_Titulo.Location = new System.Drawing.Point(89, 116);
            this.txb_Titulo.Name = "txb_Titulo";
            this.txb_Titulo.ReadOnly = true;
            this.txb_Titulo.Size = new System.Drawing.Size(431, 25);
            this.txb_Titulo.TabIndex = 6;
            // 
            // lblNome
            // 
            this.lblNome.AutoSize = true;
            this.lblNome.Location = new System.Drawing.Point(24, 57);
            this.lblNome.Name = "lblNome";
            this.lblNome.Size = new System.Drawing.Size(59, 17);
            this.lblNome.TabIndex = 4;
            this.lblNome.Text = "Nome:";
            // 
            // lblTecnicoChamado
            // 
            this.lblTecnicoChamado.AutoSize = true;
            this.lblTecnicoChamado.Location = new System.Drawing.Point(162, 27);
            this.lblTecnicoChamado.Name = "lblTecnicoChamado";
            this.lblTecnicoChamado.Size = new System.Drawing.Size(64, 17);
            this.lblTecnicoChamado.TabIndex = 1;
            this.lblTecnicoChamado.Text = "Técnico:";
            // 
            // txb_TelefoneRemoto
            // 
            this.txb_TelefoneRemoto.Location = new System.Drawing.Point(89, 24);
            this.txb_TelefoneRemoto.Name = "txb_TelefoneRemoto";
            this.txb_TelefoneRemoto.Size = new System.Drawing.Size(66, 25);
            this.txb_TelefoneRemoto.TabIndex = 0;
            // 
            // lblTelefone
            // 
            this.lblTelefone.AutoSize = true;
            this.lblTelefone.Location = new System.Drawing.Point(2, 31);
            this.lblTelefone.Name = "lblTelefone";
            this.lblTelefone.Size = new System.Drawing.Size(81, 17);
            this.lblTelefone.TabIndex = 0;
            this.lblTelefone.Text = "Telefone:";
            // 
            // tabAvaliacao
            // 
            this.tabAvaliacao.Controls.Add(this.btnSairSemAvaliar);
            this.tabAvaliacao.Controls.Add(this.btnAvaliar);
            this.tabAvaliacao.Controls.Add(this.gbx_Avaliacao);
            this.tabAvaliacao.Controls.Add(this.lblAvaliacaoInfo);
            this.tabAvaliacao.Controls.Add(this.tabControlAvaliacao);
            this.tabAvaliacao.Location = new System.Drawing.Point(4, 26);
            this.tabAvaliacao.Name = "tabAvaliacao";
            this.tabAvaliacao.Padding = new System.Windows.Forms.Padding(3);
            this.tabAvaliacao.Size = new System.Drawing.Size(530, 539);
            this.tabAvaliacao.TabIndex = 2;
            this.tabAvaliacao.Text = "Avaliação";
            this.tabAvaliacao.UseVisualStyleBackColor = true;
            this.tabAvaliacao.Enter += new System.EventHandler(this.tabAvaliacao_Enter);
            // 
            // btnSairSemAvaliar
            // 
            this.btnSairSemAvaliar.BackColor = System.Drawing.Color.Red;
            this.btnSairSemAvaliar.ForeColor = System.Drawing.Color.White;
            this.btnSairSemAvaliar.Location = new System.Drawing.Point(229, 487);
            this.btnSairSemAvaliar.Name = "btnSairSemAvaliar";
            this.btnSairSemAvaliar.Size = new System.Drawing.Size(287, 34);
            this.btnSairSemAvaliar.TabIndex = 21;
            this.btnSairSemAvaliar.Text = "Sair sem avaliar";
            this.toolTip1.SetToolTip(this.btnSairSemAvaliar, "Fecha o Suporte sem registrar a avaliação");
            this.btnSairSemAvaliar.UseVisualStyleBackColor = false;
            this.btnSairSemAvaliar.Click += new System.EventHandler(this.btnSairSemAvaliar_Click);
            // 
            // btnAvaliar
            // 
            this.btnAvaliar.BackColor = System.Drawing.Color.LimeGreen;
            this.btnAvaliar.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAvaliar.ForeColor = System.Drawing.Color.Black;
            this.btnAvaliar.Location = new System.Drawing.Point(17, 487);
            this.btnAvaliar.Name = "btnAvaliar";
            this.btnAvaliar.Size = new System.Drawing.Size(206, 34);
            this.btnAvaliar.TabIndex = 0;
            this.btnAvaliar.Text = "Enviar avaliação";
            this.toolTip1.SetToolTip(this.btnAvaliar, "Registra a avaliação do atendimento");
            this.btnAvaliar.UseVisualStyleBackColor = false;
            this.btnAvaliar.Click += new System.EventHandler(this.Avaliacao_Click);
            // 
            // gbx_Avaliacao
            // 
            this.gbx_Avaliacao.Controls.Add(this.txb_Desc);
            this.gbx_Avaliacao.Controls.Add(this.lblDesc);
            this.gbx_Avaliacao.Controls.Add(this.rbtnNao);
            this.gbx_Avaliacao.Controls.Add(this.rbtnSim);
            this.gbx_Avaliacao.Location = new System.Drawing.Point(21, 152);
            this.gbx_Avaliacao.Name = "gbx_Avaliacao";
            this.gbx_Avaliacao.Size = new System.Drawing.Size(499, 96);
            this.gbx_Avaliacao.TabIndex = 20;
            this.gbx_Avaliacao.TabStop = false;
            this.gbx_Avaliacao.Text = "O problema foi resolvido?";
            // 
            // txb_Desc
            // 
            this.txb_Desc.Location = new System.Drawing.Point(9, 63);
            this.txb_Desc.Name = "txb_Desc";
            this.txb_Desc.Size = new System.Drawing.Size(479, 25);
            this.txb_Desc.TabIndex = 2;
            // 
            // lblDesc
            // 
            this.lblDesc.AutoSize = true;
            this.lblDesc.Location = new System.Drawing.Point(6, 43);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(86, 17);
            this.lblDesc.TabIndex = 23;
            this.lblDesc.Text = "Descrição:";
            // 
            // rbtnNao
            // 
            this.rbtnNao.AutoSize = true;
            this.rbtnNao.Location = new System.Drawing.Point(56, 19);
            this.rbtnNao.Name = "rbtnNao";
            this.rbtnNao.Size = new System.Drawing.Size(51, 21);
            this.rbtnNao.TabIndex = 1;
            this.rbtnNao.Text = "Não";
            this.rbtnNao.UseVisualStyleBackColor = true;
            this.rbtnNao.CheckedChanged += new System.EventHandler(this.TabTecnico_Click);
            // 
            // rbtnSim
            // 
            this.rbtnSim.AutoSize = true;
            this.rbtnSim.Checked = true;
            this.rbtnSim.Location = new System.Drawing.Point(6, 19);
            this.rbtnSim.Name = "rbtnSim";
            this.rbtnSim.Size = new System.Drawing.Size(47, 21);
            this.rbtnSim.TabIndex = 0;
            this.rbtnSim.TabStop = true;
            this.rbtnSim.Text = "Sim";
            this.rbtnSim.UseVisualStyleBackColor = true;
            this.rbtnSim.CheckedChanged += new System.EventHandler(this.TabOperador_Click);
            // 
            // lblAvaliacaoInfo
            // 
            this.lblAvaliacaoInfo.Location = new System.Drawing.Point(18, 14);
            this.lblAvaliacaoInfo.Name = "lblAvaliacaoInfo";
            this.lblAvaliacaoInfo.Size = new System.Drawing.Size(495, 144);
            this.lblAvaliacaoInfo.TabIndex = 17;
            this.lblAvaliacaoInfo.Text = resources.GetString("lblAvaliacaoInfo.Text");
            // 
            // tabControlAvaliacao
            // 
            this.tabControlAvaliacao.Controls.Add(this.abaOperador);
            this.tabControlAvaliacao.Controls.Add(this.abaTecnico);
            this.tabControlAvaliacao.Location = new System.Drawing.Point(17, 254);
            this.tabControlAvaliacao.Name = "tabControlAvaliacao";
            this.tabControlAvaliacao.SelectedIndex = 0;
            this.tabControlAvaliacao.Size = new System.Drawing.Size(503, 276);
            this.tabControlAvaliacao.TabIndex = 15;
            // 
            // abaOperador
            // 
            this.abaOperador.Controls.Add(this.cbxAvalApp);
            this.abaOperador.Controls.Add(this.cbxAvalTel);
            this.abaOperador.Controls.Add(this.txb_Obs);
            this.abaOperador.Controls.Add(this.lblObs);
            this.abaOperador.Controls.Add(this.lblAvalApp);
            this.abaOperador.Controls.Add(this.lblAvalAtendimento);
            this.abaOperador.Location = new System.Drawing.Point(4, 26);
            this.abaOperador.Name = "abaOperador";
            this.abaOperador.Padding = new System.Windows.Forms.Padding(3);
            this.abaOperador.Size = new System.Drawing.Size(495, 246);
            this.abaOperador.TabIndex = 0;
            this.abaOperador.Text = "Sim";
            this.abaOperador.UseVisualStyleBackColor = true;
            // 
            // cbxAvalApp
            // 
            this.cbxAvalApp.BackColor = System.Drawing.Color.White;
            this.cbxAvalApp.BottomMargin = 2;
            this.cbxAvalApp.HoverColor = System.Drawing.Color.Yellow;
            this.cbxAvalApp.LeftMargin = 2;
            this.cbxAvalApp.Location = new System.Drawing.Point(9, 77);
            this.cbxAvalApp.Name = "cbxAvalApp";
            this.cbxAvalApp.OutlineColor = System.Drawing.Color.DarkGray;
            this.cbxAvalApp.OutlineThickness = 1;
            this.cbxAvalApp.RightMargin = 2;
            this.cbxAvalApp.SelectedColor = System.Drawing.Color.Gold;
            this.cbxAvalApp.SelectedStar = 0;
            this.cbxAvalApp.Size = new System.Drawing.Size(120, 18);
            this.cbxAvalApp.StarCount = 5;
            this.cbxAvalApp.StarSpacing = 8;
            this.cbxAvalApp.TabIndex = 1;
            this.cbxAvalApp.Text = "cbxAvalApp";
            this.cbxAvalApp.TopMargin = 2;
            // 
            // cbxAvalTel
            // 
            this.cbxAvalTel.BackColor = System.Drawing.Color.White;
            this.cbxAvalTel.BottomMargin = 2;
            this.cbxAvalTel.HoverColor = System.Drawing.Color.Yellow;
            this.cbxAvalTel.LeftMargin = 2;
            this.cbxAvalTel.Location = new System.Drawing.Point(9, 35);
            this.cbxAvalTel.Name = "cbxAvalTel";
            this.cbxAvalTel.OutlineColor = System.Drawing.Color.DarkGray;
            this.cbxAvalTel.OutlineThickness = 1;
            this.cbxAvalTel.RightMargin = 2;
            this.cbxAvalTel.SelectedColor = System.Drawing.Color.Gold;
            this.cbxAvalTel.SelectedStar = 0;
            this.cbxAvalTel.Size = new System.Drawing.Size(120, 18);
            this.cbxAvalTel.StarCount = 5;
            this.cbxAvalTel.StarSpacing = 8;
            this.cbxAvalTel.TabIndex = 0;
            this.cbxAvalTel.Text = "cbxAvalTel";
            this.cbxAvalTel.TopMargin = 2;
            // 
            // txb_Obs
            // 
            this.txb_Obs.Location = new System.Drawing.Point(9, 119);
            this.txb_Obs.Multiline = true;
            this.txb_Obs.Name = "txb_Obs";
            this.txb_Obs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txb_Obs.Size = new System.Drawing.Size(479, 80);
            this.txb_Obs.TabIndex = 2;
            // 
            // lblObs
            // 
            this.lblObs.AutoSize = true;
            this.lblObs.Location = new System.Drawing.Point(6, 99);
            this.lblObs.Name = "lblObs";
            this.lblObs.Size = new System.Drawing.Size(250, 17);
            this.lblObs.TabIndex = 19;
            this.lblObs.Text = "Observações:";
            // 
            // lblAvalApp
            // 
            this.lblAvalApp.AutoSize = true;
            this.lblAvalApp.Location = new System.Drawing.Point(6, 56);
            this.lblAvalApp.Name = "lblAvalApp";
            this.lblAvalApp.Size = new System.Drawing.Size(267, 17);
            this.lblAvalApp.TabIndex = 17;
            this.lblAvalApp.Text = "Avalie o aplicativo de suporte:";
            // 
            // lblAvalAtendimento
            // 
            this.lblAvalAtendimento.AutoSize = true;
            this.lblAvalAtendimento.Location = new System.Drawing.Point(6, 13);
            this.lblAvalAtendimento.Name = "lblAvalAtendimento";
            this.lblAvalAtendimento.Size = new System.Drawing.Size(333, 17);
            this.lblAvalAtendimento.TabIndex = 15;
            this.lblAvalAtendimento.Text = "Avalie o atendimento do técnico:";
            // 
            // abaTecnico
            // 
            this.abaTecnico.Controls.Add(this.txb_MotivoNao);
            this.abaTecnico.Controls.Add(this.lblMotivoNao);
            this.abaTecnico.Location = new System.Drawing.Point(4, 26);
            this.abaTecnico.Name = "abaTecnico";
            this.abaTecnico.Padding = new System.Windows.Forms.Padding(3);
            this.abaTecnico.Size = new System.Drawing.Size(495, 246);
            this.abaTecnico.TabIndex = 1;
            this.abaTecnico.Text = "Não";
            this.abaTecnico.UseVisualStyleBackColor = true;
            // 
            // txb_MotivoNao
            // 
            this.txb_MotivoNao.Location = new System.Drawing.Point(9, 23);
            this.txb_MotivoNao.Multiline = true;
            this.txb_MotivoNao.Name = "txb_MotivoNao";
            this.txb_MotivoNao.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txb_MotivoNao.Size = new System.Drawing.Size(480, 217);
            this.txb_MotivoNao.TabIndex = 22;
            // 
            // lblMotivoNao
            // 
            this.lblMotivoNao.AutoSize = true;
            this.lblMotivoNao.Location = new System.Drawing.Point(6, 3);
            this.lblMotivoNao.Name = "lblMotivoNao";
            this.lblMotivoNao.Size = new System.Drawing.Size(480, 34);
            this.lblMotivoNao.TabIndex = 21;
            this.lblMotivoNao.Text = "Descreva o motivo pelo qual o problema não foi resolvido:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.barraProgresso,
            this.lblstatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 604);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(536, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            this.statusStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.statusStrip1_ItemClicked);
            // 
            // barraProgresso
            // 
            this.barraProgresso.Name = "barraProgresso";
            this.barraProgresso.Size = new System.Drawing.Size(100, 16);
            this.barraProgresso.Visible = false;
            // 
            // lblstatus
            // 
            this.lblstatus.Name = "lblstatus";
            this.lblstatus.Size = new System.Drawing.Size(330, 17);
            this.lblstatus.Text = "Pronto";
            // 
            // Suporte
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(536, 626);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.cbx_TabControl);
            this.Controls.Add(this.tabControlGeral);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Suporte";
            this.Text = "Suporte Valmelor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSuporte_FormClosing);
            this.Load += new System.EventHandler(this.FormSuporte_Load);
            this.Shown += new System.EventHandler(this.FormSuporte_Shown);
            this.Enter += new System.EventHandler(this.FormSuporte_Enter);
            this.cbx_TabControl.ResumeLayout(false);
            this.tabControlGeral.ResumeLayout(false);
            this.tabOperador.ResumeLayout(false);
            this.tabOperador.PerformLayout();
            this.tabTecnico.ResumeLayout(false);
            this.tabTecnico.PerformLayout();
            this.tabAvaliacao.ResumeLayout(false);
            this.gbx_Avaliacao.ResumeLayout(false);
            this.gbx_Avaliacao.PerformLayout();
            this.tabControlAvaliacao.ResumeLayout(false);
            this.abaOperador.ResumeLayout(false);
            this.abaOperador.PerformLayout();
            this.abaTecnico.ResumeLayout(false);
            this.abaTecnico.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
